/*
 * Shows the end-of-level dialog for the picture-guess mode. displayInfo fills the level label and
 * poem text, rewards a first clear, and starts a short coroutine that scrolls the poem back to the
 * top. The buttons then reload the game scene, which builds its puzzle from
 * UserData.g_currPassInfo.passNum, or go to the start scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;


public class KTCS_FinishDLG : MonoBehaviour {
  private RAW_POEM m_poemData;

  void Start() {
    Global.g_playBGMusic("finishDlg");
  }

  void AutoTest() {
    onNextClick();
  }

	// Update is called once per frame
	void Update () {
		
	}

  public void displayInfo() {
    gameObject.transform.Find("BG/Panel1/Text").GetComponent<Text>().text = string.Format("关卡：{0}", UserData.g_currPassInfo.passNum);

    string infoTxt = "\r\n\r\n";
    // The poem id is read from GM_KTCS on the object named Canvas, so this only works while that
    // game scene is loaded.
    m_poemData = DBHandler.getPoem(GameObject.Find("Canvas").GetComponent<GM_KTCS>().m_timuData.poemid.ToString());
    infoTxt += m_poemData.name + "\r\n";
    infoTxt += string.Format("{0}[{1}]", m_poemData.author, m_poemData.age) + "\r\n\r\n";
    infoTxt += m_poemData.content;

    gameObject.transform.Find("BG/Panel2/content").GetComponent<Text>().text = infoTxt;

    StartCoroutine(locateFirstForScrollRect());

    // 设置下一关
    if (UserData.g_currPassInfo.passNum == UserData.g_ktcsEnableNum) {
      if(UserData.g_ktcsEnableNum < 123) {
        UserData.g_ktcsEnableNum++;
      } else {
        UserData.g_ktcsEnableNum++;   // 记为 124：123 关都已通过，重玩第 123 关不再算首次通关
        CommonUI.showMessageBoxSure("看图猜诗 123关全部完成", Global.noHandle);
      }

      // money
      UserData.g_money += 5;
      gameObject.transform.Find("BG/Panel1/coinTxt").GetComponent<Text>().text = string.Format("获得金币：{0}", 5);      
      UserData.saveMoney();

      // 保存
      PlayerPrefs.SetInt("ktcsEnableNum", UserData.g_ktcsEnableNum);
    } else {
      gameObject.transform.Find("BG/Panel1/coinTxt").GetComponent<Text>().text = string.Format("获得金币：{0}", 0);
    }
    
    // 点击评价
    if(UserData.g_bMarket == 0) {
      Global.checkMarketComment();
    }
  }

  /// scrollRect滚动至第一行
  IEnumerator locateFirstForScrollRect() {
    // Waits 0.1 s so the content can resize to the new text before scrolling; 1 is the top of the
    // scroll range.
    yield return new WaitForSeconds(0.1f);
    gameObject.transform.Find("BG/Panel2").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
  }

  public void onNextClick() {
    // Advances the level, capped at 123, then reloads the scene, which reads this value to build
    // the next puzzle.
    UserData.g_currPassInfo.passNum++;
    if (UserData.g_currPassInfo.passNum > 123) {
      UserData.g_currPassInfo.passNum = 123;
    }

    Global.g_playSound("btn_click");
    SceneManager.LoadScene("gm_ktcs");
  }

  public void reStart() {
    Global.g_playSound("btn_click");
    SceneManager.LoadScene("gm_ktcs");
  }

  public void OnReturnClick() {
    SceneManager.LoadScene("StartScene");
  }

  public void OnShowDetail()
  {
    GameObject poemDetailWin = Global.g_createPrefabWnd("poemDetailWin");
    poemDetailWin.GetComponent<PoemDetailWin>().showPoem(m_poemData, false);
  }
}
