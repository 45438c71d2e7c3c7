/*
 * Shows the end-of-level dialog for the grid mode. GM_TELREVAN creates it and calls displayInfo, which
 * fills the level label and poem text, rewards a first clear, and scrolls the poem to the top
 * after a short delay. The buttons then reload the game scene, which builds its puzzle from
 * UserData.g_currPassInfo.passNum, or go to the start scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;


public class TELREVAN_FinishDLG : MonoBehaviour {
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
    // The poem id is read from GM_TELREVAN on the object named Canvas, so this only works while that
    // game scene is loaded.
    m_poemData = DBHandler.getPoem(GameObject.Find("Canvas").GetComponent<GM_TELREVAN>().m_timuData.poemid.ToString());
    infoTxt += m_poemData.name + "\r\n";
    infoTxt += string.Format("{0}[{1}]", m_poemData.author, m_poemData.age) + "\r\n\r\n";
    infoTxt += m_poemData.content;

    gameObject.transform.Find("BG/Panel2/content").GetComponent<Text>().text = infoTxt;

    StartCoroutine(locateFirstForScrollRect());

    // 设置下一关
    if (UserData.g_currPassInfo.passNum == UserData.g_telrevanEnableNum) {
      if(UserData.g_telrevanEnableNum < 200) {
        UserData.g_telrevanEnableNum++;
      } else {
        UserData.g_telrevanEnableNum++;   // 记为 201：200 关都已通过，重玩第 200 关不再算首次通关
        CommonUI.showMessageBoxSure("偶得佳句 200关全部完成", Global.noHandle);
      }

      // money
      UserData.g_money += 5;
      gameObject.transform.Find("BG/Panel1/coinTxt").GetComponent<Text>().text = string.Format("获得金币：{0}", 5);      
      UserData.saveMoney();

      // 保存
      PlayerPrefs.SetInt("telrevanEnableNum", UserData.g_telrevanEnableNum);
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
    // Waits 0.1 s so the content can resize to the new text; 1 is the top of the scroll range.
    yield return new WaitForSeconds(0.1f);
    gameObject.transform.Find("BG/Panel2").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
  }

  public void onNextClick() {
    // Advances the level, capped at 200, before reloading the scene that reads it.
    UserData.g_currPassInfo.passNum++;
    if (UserData.g_currPassInfo.passNum > 200) {
      UserData.g_currPassInfo.passNum = 200;
    }

    Global.g_playSound("btn_click");
    SceneManager.LoadScene("gm_telrevan");
  }

  public void reStart() {
    Global.g_playSound("btn_click");
    SceneManager.LoadScene("gm_telrevan");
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
