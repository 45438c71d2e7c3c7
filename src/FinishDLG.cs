/*
 * Runs the end-of-question dialog. On start it plays its music, picks the return or next button by
 * mode, and in test mode presses next after two seconds. displayInfo fills the result panels from
 * UserData.g_currTimu and pays money. Outside MODE_SHANGXI it also saves the finished question and
 * any prize. It then grants K coins and may announce a finished SHSB gather or unlock the next
 * ling in FEIHUA mode. The button handlers load a scene chosen by the same mode, restart the
 * question or close the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FinishDLG : MonoBehaviour {
        void Start() {
                Global.g_playBGMusic ("finishDlg", 1);
				// Test runs leave through onNextClick without input, two seconds after the dialog
				// starts.
				if (Global.g_bTestMode) {
						Invoke ("AutoTest", 2);
				}

                // onNextClick does nothing for MODE_SHANGXI, so that mode shows only the return
                // button, which loads StartScene; every other mode shows next.
                if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHANGXI)
                {
                    gameObject.transform.Find("returnBtn").gameObject.SetActive( true );
                    gameObject.transform.Find("nextBtn").gameObject.SetActive(false);
                }
                else
                {
                    gameObject.transform.Find("returnBtn").gameObject.SetActive(false);
                    gameObject.transform.Find("nextBtn").gameObject.SetActive(true);
                }
        }

		void AutoTest(){
				onNextClick ();
		}
		
		// Update is called once per frame
		void Update () {
		
		}

		/// <summary>
		/// True when DBHandler's item count for the current gather equals the count UserDBHandler
		/// has as finished, so it is checked after this question is saved.
		/// </summary>
		bool bCheckGatherFinishForSHSB(){
				int numAll =  DBHandler.getSHSBGatherNum (UserData.g_shsbcurrGather);
				int numFinished = UserDBHandler.getFinishedSHSBGatherNum (UserData.g_shsbcurrGather);
				if (numAll == numFinished) {
						return true;
				}
				return false;
		}

		public void displayInfo(){
				// Reward is a base by difficulty plus m_currBushu: a medium question with
				// m_currBushu 12 pays 10 + 12 = 22. An unmatched difficulty leaves base 0 and an
				// empty label.
				int diffMoney = 0;
				string diffTxt = "";
				if (UserData.g_currTimu.m_timuDiff == TIMU_DIFF.DIFF_EASY) {
						diffMoney = 5;
						diffTxt = "容易";
				} else if (UserData.g_currTimu.m_timuDiff == TIMU_DIFF.DIFF_MEDIUM) {
						diffMoney = 10;
						diffTxt = "一般";
				} else if (UserData.g_currTimu.m_timuDiff == TIMU_DIFF.DIFF_HARD) {
						diffMoney = 15;
						diffTxt = "困难";
				} 

				int totalMoney = diffMoney + UserData.g_currTimu.m_currBushu;

				string strBushu = string.Format ("{0}/{1}",UserData.g_currTimu.m_currBushu,UserData.g_currTimu.m_bushu);
				string strMoney = string.Format ("+{0}",totalMoney);
				
				//============贴图====================
				string prizeStr = "";
				string strCardType = "1";
				// The prize code's substring picks the card picture and the card type saved with
				// the prize: book 1, people 2, culture 3. A code matching none hides the prize
				// panel and keeps type 1.
				if (UserData.g_currTimu.m_tmpGotPrizeCode.Contains ("book")) {
						prizeStr = "pic/ui/book_card";
						strCardType = "1";
				} else if (UserData.g_currTimu.m_tmpGotPrizeCode.Contains ("people")) {
						prizeStr = "pic/ui/people_card";
						strCardType = "2";
				} else if (UserData.g_currTimu.m_tmpGotPrizeCode.Contains ("culture")) {
						prizeStr = "pic/ui/culture_card";
						strCardType = "3";
				}
				gameObject.transform.Find ("Panel2/diffLevel/v").GetComponent<Text>().text = diffTxt;
				gameObject.transform.Find ("Panel2/bushu/v").GetComponent<Text> ().text = strBushu;
                gameObject.transform.Find("Panel2/money/v").GetComponent<Text>().text = strMoney;
                if (prizeStr == "") {
						gameObject.transform.Find ("Panel1/gongxiPrize").gameObject.SetActive (false);
				} else {
						gameObject.transform.Find ("Panel1/gongxiPrize").gameObject.SetActive (true);
                        gameObject.transform.Find("Panel1/gongxiPrize/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>(prizeStr); 
				}

                // Both flags stay false in MODE_SHANGXI, so that mode earns money but no K coins.
                bool bSavedTimu = false;
                bool bSavedPrize = false;
                if (UserData.g_currTimuPara.mode != TIMU_MODE.MODE_SHANGXI) // 中文杯模式不存储数据库
                {
                    if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHSB)
                    {
                        bSavedTimu = UserDBHandler.saveFinishTimuSHSB();
                    }
                    else if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA)
                    {
                        bSavedTimu = UserDBHandler.saveFinishTimuFEIHUA();
                    }

                    if (UserData.g_currTimu.m_tmpGotPrizeCode != "")
                    {
                        string prizeCode = UserData.g_currTimu.m_tmpGotPrizeCode;
                        string prizeName = DBHandler.queryPrizeName(prizeCode);
                        UserDBHandler.savePrize(prizeCode, prizeName, strCardType);
                        bSavedPrize = true;
                    }

                }
                
	         
                // 增加金钱 
                UserData.g_money += totalMoney;
                // Money is added in every mode, then passed to saveMoney.
                UserData.saveMoney();

                //增加K币
                int totalKNum = 0;
                if (bSavedTimu)
                {
                    totalKNum++;
                }
                if (bSavedPrize)
                {
                    totalKNum++;
                }
                if (totalKNum > 0)
                {
                    UserData.addKNum(totalKNum);
                }
                gameObject.transform.Find("Panel2/knum/v").GetComponent<Text>().text = "+" + totalKNum.ToString();

                // A completed gather cancels the pending AutoTest, so test mode does not leave
                // this dialog on its own; okHandler does nothing.
                if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHSB && bCheckGatherFinishForSHSB())
                {
                    CommonUI.showMessageBoxSure("恭喜你，这一幕已经全部完成！", okHandler);

                    // 关掉自动测试
                    if (Global.g_bTestMode){
                            CancelInvoke("AutoTest");
                    }
                }

                // 判断凌相应凌几是否通过了
				if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA && 
						bCheckAllFinishedForLing(UserData.g_runningData.ling) && getIndexOfLing(UserData.g_runningData.ling)+1 == UserData.g_lingPaiEnableNum) {
						// Unlocks the next ling only when every item of the current ling is
						// finished and it is the newest enabled ling. With g_lingPaiEnableNum 3,
						// finishing the ling at index 2 raises it to 4, and replaying an earlier
						// ling changes nothing. The new count is stored in PlayerPrefs.
						UserData.g_lingPaiEnableNum ++;
						PlayerPrefs.SetInt("lingPaiEnableNum",UserData.g_lingPaiEnableNum);
				}
				
                // 市场评分
				if (UserData.g_bMarket == 0) {
						Global.checkMarketComment();
				}
		}

		/// <summary>
		/// Position of the ling in DBHandler's full list; a ling not in the list gives 0, the same
		/// as the first entry.
		/// </summary>
		int getIndexOfLing(string ling){
				List<string> list = DBHandler.getAllLingPai ();
				for (int i = 0; i < list.Count; i++) {
						if (list [i] == ling) {
								return i;
						}
				}

				return 0;
		}

		/// <summary>
		/// True when every feihuaID of the ling is among the finished IDs; a ling with no items
		/// counts as finished.
		/// </summary>
		bool bCheckAllFinishedForLing(string ling){
				List<Ling_ITEM> lingList = DBHandler.getLingList (ling);
				List<string> feihuaList = UserDBHandler.readFinishedFeiHuaID ();
				//见刚才的数据的已完成的里面查找
				for (int i = 0; i < lingList.Count; i++) {
						if (!feihuaList.Contains(lingList[i].feihuaID)) {
								return false;
				    	}
				}

				return true;
		}

		void okHandler(){
	  			
		}

		public void OnLookShiciClick(){
				GameObject winObj = Global.g_createPrefabWnd ("poemDetailWin");
				winObj.GetComponent<PoemDetailWin>().showPoem(UserData.g_currTimu.m_shichi.m_poemInfo,false);
		}

		public void OnLookPrizeClick(){
				GameObject winObj = Global.g_createPrefabWnd ("prizeDetail");
				// Only the code is set; every other RAW_PRIZE field keeps its default.
				RAW_PRIZE prize = new RAW_PRIZE();
				prize.code = UserData.g_currTimu.m_tmpGotPrizeCode;
				winObj.GetComponent<prizeDetail>().showDetail(prize);
		}

		/// <summary>
		/// Before loading the selection scene the dialog is moved behind its siblings and to
		/// Global.FAR_AWAY; other modes do nothing here.
		/// </summary>
		public void onNextClick(){
                if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHSB)
                {
                    gameObject.transform.SetAsFirstSibling();
                    gameObject.transform.localPosition = Global.FAR_AWAY;

                    SceneManager.LoadScene("SelectKeyword");
                }
                else if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA)
                {
                    gameObject.transform.SetAsFirstSibling();
                    gameObject.transform.localPosition = Global.FAR_AWAY;

                    SceneManager.LoadScene("SelectLing");
                }
        }

        public void reStartMoreDiffClick()
        {
            // Destroy takes effect at the end of the frame, so reStartMoreDiff still runs after
            // this call.
            onCloseClick();
            UserData.g_currTimu.reStartMoreDiff();
        }

        public void onCloseClick(){
                Destroy (gameObject);
        }

        public void OnReturnClick()
        {
            SceneManager.LoadScene("StartScene");
        }




}
