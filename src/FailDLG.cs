/*
 * Reads the current puzzle and mode from UserData statics. displayInfo fills the difficulty label,
 * and the button handlers destroy the dialog, restart the puzzle, or load a scene chosen by mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FailDLG : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void displayInfo()
    {
        // A difficulty that matches none of the three cases leaves the label empty.
        string diffStr = "";
        if (UserData.g_currTimu.m_timuDiff == TIMU_DIFF.DIFF_EASY)
            diffStr = "容易";
        else if (UserData.g_currTimu.m_timuDiff == TIMU_DIFF.DIFF_MEDIUM)
            diffStr = "一般";
        else if (UserData.g_currTimu.m_timuDiff == TIMU_DIFF.DIFF_HARD)
            diffStr = "困难";

        gameObject.transform.Find("Panel/diffLevel/v").GetComponent<Text>().text = diffStr;
    }

    public void reStartClick()
    {
        // Destroy only takes effect at the end of the frame, so reStart still runs in this call.
        onCloseClick();
        UserData.g_currTimu.reStart();
	}

    public void onCloseClick()
	{
        Destroy(gameObject);
	}

    public void onBackClick()
	{
        if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHSB)
            SceneManager.LoadScene("SelectKeyword");
        else if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA)
            SceneManager.LoadScene("SelectLing");
        else
            SceneManager.LoadScene("StartScene");
	}
}
