/*
 * Back-button routing and the money window: back returns to the matching selection scene for
 * MODE_SHSB or MODE_FEIHUA and to StartScene for any other mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainGM : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}



    public void OnBackClick()
    {
        Global.g_playSound("btn_click");
        if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_SHSB)
        {
            SceneManager.LoadScene("SelectKeyword");
        }
        else if (UserData.g_currTimuPara.mode == TIMU_MODE.MODE_FEIHUA)
        {
            SceneManager.LoadScene("SelectLing");
        }
        else
        {
            SceneManager.LoadScene("StartScene");
        }    
    }


    public void showMoneyDLG()
    {
        Global.g_createPrefabWnd("moneyWindow");
    }
}
