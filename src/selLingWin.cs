/*
 * Shows a grid of lingPatch tiles cloned from a template, one per name returned by
 * DBHandler.getAllLingPai. Only the first g_lingPaiEnableNum tiles are enabled. Outside test mode,
 * Start re-selects the tile matching the saved running ling without playing a sound. In test mode,
 * it opens the last enabled tile after one second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class selLingWin : MonoBehaviour
{

    List<Ling_Pai> m_lingPaiList = new List<Ling_Pai>();

    List<GameObject> m_lingObjList = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {
        showAllLing();
        if(UserData.g_runningData.ling!=""&& !Global.g_bTestMode)
        {
            for(int i=0;i< m_lingObjList.Count;i++)
            {
                // Matches by ling name and stops at the first matching tile.
                if(UserData.g_runningData.ling== m_lingObjList[i].transform.GetComponent<lingPatch>().m_lingpai.ling)
                {
                    m_lingObjList[i].transform.GetComponent<lingPatch>().onClickNoSound();
                    break;
                }
            }
        }
        if(Global.g_bTestMode)
            Invoke("AutoTestOpenList", 1);
    }
    void AutoTestOpenList()
    {
        // Index of the last enabled tile; the tiles are in the same order as m_lingObjList.
        int i = UserData.g_lingPaiEnableNum - 1;
        m_lingObjList[i].transform.GetComponent<lingPatch>().onClick(true);
    }
    // Update is called once per frame
    void Update()
    {
    
    }
    public void showAllLing()
    {
        m_lingPaiList.Clear();

        List<string> lingNames = DBHandler.getAllLingPai();
        Ling_Pai lingPai = new Ling_Pai();
        for (int i = 0; i < lingNames.Count; ++i)
        {
            lingPai.ling = lingNames[i];
            if (i < UserData.g_lingPaiEnableNum)
                lingPai.enable = true;
            else
                lingPai.enable = false;
            m_lingPaiList.Add(lingPai );
        }
        int lingPatchWid = 250;
        int lingPatchHeight = 250;
        // Content height is one row per full group of three plus one extra row. For example, 7
        // tiles give 2 * 250 + 250 = 750, which fits their three rows.
        gameObject.transform.Find("bottom_Panel/ScrollViewVertical/Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(702, (m_lingPaiList.Count / 3) * lingPatchHeight + lingPatchHeight);
        Vector3 lingStartPos = new Vector3(-600, 0, 0);
        GameObject lingPatchTemplate = gameObject.transform.Find("bottom_Panel/ScrollViewVertical/Viewport/Content/lingPatch").gameObject;
        for (int i = 0; i < m_lingPaiList.Count; i++)
        {
            GameObject lingObj=Instantiate(lingPatchTemplate, lingPatchTemplate.transform.position, Quaternion.Euler(new Vector3(0, 0, 0)), lingPatchTemplate.transform.parent);
            lingObj.transform.GetComponent<RectTransform>().localPosition = lingStartPos;
            // Lays tiles out three per row from (-600, 0), 250 apart: tile 4 lands at column 1,
            // row 1, giving (-350, -250).
            lingObj.transform.GetComponent<RectTransform>().localPosition += new Vector3(lingPatchWid * (i % 3), (0- lingPatchHeight) * (i/3), 0);
            lingObj.transform.GetComponent<lingPatch>().bindLingItem(m_lingPaiList[i]);
            m_lingObjList.Add(lingObj);
        }
    }
    public void rtnClick()
    {
        SceneManager.LoadScene("StartScene");
        Global.g_playSound("btn_click");
    }
}
