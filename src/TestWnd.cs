/*
 * Developer panel that flips Global.g_bTestMode and shows its value on a button, or wipes saved
 * user data and reloads the start scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestWnd : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        updateAutoTestFlagDisplay();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    private void updateAutoTestFlagDisplay()
    {
        if(Global.g_bTestMode)
        {
            gameObject.transform.Find("rect/top_Panel/autoTestBtn/Text").GetComponent<Text>().text = "Global.g_bTestMode = true";
        }
        else
        {
            gameObject.transform.Find("rect/top_Panel/autoTestBtn/Text").GetComponent<Text>().text = "Global.g_bTestMode = false";
        }
    }
    public void changeAutoTestFlag()
    {
        // The flag lives only in Global; nothing here saves it.
        Global.g_bTestMode = !Global.g_bTestMode;

        updateAutoTestFlagDisplay();
    }

    public void cleanUserDB()
    {
        UserDBHandler.cleanUserData();                                                  // 清空用户数据库的数据

        // UserData is read again after the wipe so its in-memory values match the emptied database
        // before the start scene loads.
        UserData.readData();

        SceneManager.LoadScene("StartScene");
    }

    public void OnBackBtn()
    {
        Destroy(this.gameObject);
    }
}
