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

        List<string> rows = DBHandler.getAllLingPai();
        Ling_Pai ling1 = new Ling_Pai();
        for (int i = 0; i < rows.Count; ++i)
        {
            ling1.ling = rows[i];
            if (i < UserData.g_lingPaiEnableNum)
                ling1.enable = true;
            else
                ling1.enable = false;
            m_lingPaiList.Add(ling1 );
        }
        int linePatchWid = 250;
        int linePatchHit = 250;
        gameObject.transform.Find("bottom_Panel/ScrollViewVertical/Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(702, (m_lingPaiList.Count / 3) * linePatchHit + linePatchHit);
        Vector3 lineStartPos = new Vector3(-600, 0, 0);
        GameObject lingPatch = gameObject.transform.Find("bottom_Panel/ScrollViewVertical/Viewport/Content/lingPatch").gameObject;
        for (int i = 0; i < m_lingPaiList.Count; i++)
        {
            GameObject lineObj=Instantiate(lingPatch, lingPatch.transform.position, Quaternion.Euler(new Vector3(0, 0, 0)), lingPatch.transform.parent);
            lineObj.transform.GetComponent<RectTransform>().localPosition = lineStartPos;
            lineObj.transform.GetComponent<RectTransform>().localPosition += new Vector3(linePatchWid * (i % 3), (0- linePatchHit) * (i/3), 0);
            lineObj.transform.GetComponent<lingPatch>().bindLingItem(m_lingPaiList[i]);
            m_lingObjList.Add(lineObj);
        }
    }
    public void rtnClick()
    {
        SceneManager.LoadScene("StartScene");
        Global.g_playSound("btn_click");
    }
}
