/*
 * Settings panel that shows and toggles music and sound, saves each choice in PlayerPrefs as 1 or
 * 0, opens the agreement, privacy, feedback and about windows through Global.g_createPrefabWnd,
 * and destroys itself on back. Each toggle flips the shared UserData flag first and then redraws
 * through updateSetting, so the buttons always follow the current flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class SettingWindow : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        updateSetting();
    }

    // Update is called once per frame
    void Update ()
    {

	}

    /// <summary>
    /// Each flag sets both the sprite and the label of its button: true shows the enable sprite
    /// with 开启, and false shows the disable sprite with 关闭.
    /// </summary>
    public void updateSetting()
    {
        if(UserData.g_music)
        {
            gameObject.transform.Find("rect/bottom_Panel/musicBtn/btnImg").GetComponent<Image>().sprite=Resources.Load<Sprite>("pic/ui/enable");
            gameObject.transform.Find("rect/bottom_Panel/musicBtn/btnImg/Text").GetComponent<Text>().text= "开启";
        }
        else
        {
            gameObject.transform.Find("rect/bottom_Panel/musicBtn/btnImg").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/disable");
            gameObject.transform.Find("rect/bottom_Panel/musicBtn/btnImg/Text").GetComponent<Text>().text = "关闭";
        }
    
        if (UserData.g_sound)
        {
            gameObject.transform.Find("rect/bottom_Panel/soundBtn/btnImg").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/enable");
            gameObject.transform.Find("rect/bottom_Panel/soundBtn/btnImg/Text").GetComponent<Text>().text = "开启";
        }
        else
        {
            gameObject.transform.Find("rect/bottom_Panel/soundBtn/btnImg").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ui/disable");
            gameObject.transform.Find("rect/bottom_Panel/soundBtn/btnImg/Text").GetComponent<Text>().text = "关闭";
        }
    }

    public void onSoundClick()
    {
        Global.g_playSound("btn_click");

        UserData.g_sound = !UserData.g_sound;

        updateSetting();

        // PlayerPrefs keeps the new value under key sound so it can be read back later; only 1 and
        // 0 are ever written.
        if(UserData.g_sound)
        {
            PlayerPrefs.SetInt("sound", 1);
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
        }
    }

    public void onMusicClick()
    {
        Global.g_playSound("btn_click");

        UserData.g_music = !UserData.g_music;

        updateSetting();

        // Turning music on plays the start track again, and turning it off stops the background
        // music; the choice is saved under key music.
        if(UserData.g_music)
        {
            Global.g_playBGMusic("start", 1.0f);
            PlayerPrefs.SetInt("music", 1);
        }
        else
        {
            Global.g_stopBGMusic();
            PlayerPrefs.SetInt("music", 0);
        }
    }

    public void OnBackBtn()
    {
        // Back removes the whole panel, and the flags and prefs set while it was open stay as they
        // are.
        Destroy(this.gameObject);
    }

    // 用户协议
    public void OnAgreement()
    {
        GameObject wnd = Global.g_createPrefabWnd("AgreementWnd");
        wnd.GetComponent<AgreementWnd>().showAgreementWeb();
    }

    //隐私协议
    public void OnPrivacy()
    {
        GameObject wnd = Global.g_createPrefabWnd("PrivacyWnd");
        // The privacy window is driven through the AgreementWnd component, so the PrivacyWnd
        // prefab must carry that component.
        wnd.GetComponent<AgreementWnd>().showPrivacyWeb();

    }

    // 反馈问题
    public void OnFeedback()
    {
        Global.g_createPrefabWnd("FeedbackWnd");
    }

    // 关于
    public void OnAbout()
    {
        Global.g_createPrefabWnd("AboutWnd");
    }
}
