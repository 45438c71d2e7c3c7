/*
 * Shows the end-of-level dialog for the idiom-and-poem levels and routes the player to the next
 * step. Start plays the dialog music, and displayInfo fills in the level number and the poem. The
 * poem is looked up through DBHandler, using the poem id from the question data held by the WT_GM
 * component on Canvas. Coins are paid and the unlock counter is saved only on a first clear. The
 * buttons then reload the game scene, go back to the start scene, or open the poem detail window.
 * displayInfo must run before OnShowDetail, because it is the only place that sets m_poemData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ODJJWT_FinishDLG : MonoBehaviour
{
    /// <summary>
    /// Stays null until displayInfo runs.
    /// </summary>
    RAW_POEM m_poemData;

    // Use this for initialization
    void Start ()
    {
        Global.g_playBGMusic("finishDlg", 1);
    }

    void AutoTest()
    {
        onNextClick();
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void displayInfo()
    {
        GameObject passLabel = gameObject.transform.Find("BG/Panel1/Text").gameObject;
        passLabel.GetComponent<Text>().text = string.Format("关卡：{0}", UserData.g_currPassInfo.passNum);

        // The two leading line breaks put blank space above the poem title in the content label.
        string str = "\r\n\r\n";

        m_poemData = DBHandler.getPoem(GameObject.Find("Canvas").GetComponent<WT_GM>().getTimuData().poemid.ToString());
        str += m_poemData.name + "\r\n";
        str += string.Format("{0}[{1}]", m_poemData.author, m_poemData.age)+"\r\n\r\n";
        str += m_poemData.content;

        GameObject contentLabel = gameObject.transform.Find("BG/Panel2/content").gameObject;
        contentLabel.GetComponent<Text>().text = str;

        //金币处理
        if (UserData.g_currPassInfo.passNum == UserData.g_cyscEnableNum)
        {
            // This branch runs only when the finished level equals the unlock counter, which means
            // a first clear. With the counter at 7, finishing level 7 raises it to 8 and pays 5
            // coins. Replaying level 3 pays nothing.
            if(UserData.g_cyscEnableNum < 100)
            {
                UserData.g_cyscEnableNum++;
            }
            else
            {
                UserData.g_cyscEnableNum++;   // 记为 101：100 关都已通过，重玩第 100 关不再算首次通关
                CommonUI.showMessageBoxSure("成语与诗词 100关全部完成", Global.noHandle);
            }

            // Money is saved through saveMoney, and the counter is saved under the "cyscEnableNum"
            // PlayerPrefs key.
            UserData.g_money += 5;
            GameObject coinTxt = gameObject.transform.Find("BG/Panel1/coinTxt").gameObject;
            coinTxt.GetComponent<Text>().text = string.Format("获得金币：{0}", 5);

            UserData.saveMoney();

            PlayerPrefs.SetInt("cyscEnableNum", UserData.g_cyscEnableNum);
        }
        else
        {
            GameObject coinTxt = gameObject.transform.Find("BG/Panel1/coinTxt").gameObject;
            coinTxt.GetComponent<Text>().text = string.Format("获得金币：{0}", 0);
        }

        if (UserData.g_bMarket == 0)
        {
            Global.checkMarketComment();
        }

    }

    public void onNextClick()
    {
        // passNum is static, so the new value is still there after the scene load below.
        UserData.g_currPassInfo.passNum++;

        // Pressing next on level 100 moves to 101, which this clamps back to 100, so level 100
        // reloads.
        if (UserData.g_currPassInfo.passNum > 100)
        {
            UserData.g_currPassInfo.passNum = 100;
        }

        Global.g_playSound("btn_click");
        SceneManager.LoadScene("gm_wt");
    }

    /// <summary>
    /// passNum is left unchanged, so the same level is played again.
    /// </summary>
    public void reStart()
    {
        Global.g_playSound("btn_click");
        SceneManager.LoadScene("gm_wt");
    }

    public void OnReturnClick()
    {
        SceneManager.LoadScene("StartScene");
    }

    public void OnShowDetail()
    {
        GameObject detailWin = Global.g_createPrefabWnd("poemDetailWin");
        detailWin.GetComponent<PoemDetailWin>().showPoem(m_poemData,false);

    }

}
