/*
 * Button for one KEYWORD: init stores it and shows its text and sprite. A click copies the
 * keyword's shsbID, gather_index, timuID and poemid into g_currTimuPara, sets MODE_SHSB and loads
 * GameScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class KeywordBtn : MonoBehaviour {

    KEYWORD m_keyword;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Must run before OnClick, which reads m_keyword.
    /// </summary>
    public void init(KEYWORD keyword, Sprite sp)
    {
        m_keyword = keyword;
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_keyword.keyword;
        gameObject.transform.Find("Image").GetComponent<Image>().sprite = sp;
    }

    public void OnClick()
    {
        // 选择了一个关键词

        UserData.g_currTimuPara.shsbID = m_keyword.shsbID ;
        UserData.g_currTimuPara.gather_index = m_keyword.gather_index;
        UserData.g_currTimuPara.timuID = m_keyword.timuID;
        UserData.g_currTimuPara.poemid = m_keyword.poemid;
        UserData.g_currTimuPara.mode = TIMU_MODE.MODE_SHSB;
        // 开始游戏场景
        SceneManager.LoadScene("GameScene");

        Global.g_playSound("btn_click");
    }

}
