using System.Collections.Generic;
using UnityEngine;

public class Sentence : MonoBehaviour
{
    public List<GameObject> m_lineList = new List<GameObject>();
    public List<string> m_lineTxtArr = new List<string>();
    int m_startLineIndex;
    string m_explain;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void init(int startLineIndex, List<string> lineTxtArr, string explainTxt, int maxLineStrLen)
    {
        m_lineList.Clear();
        m_startLineIndex = startLineIndex;
        m_lineTxtArr = lineTxtArr;
        m_explain = explainTxt;
        int startPosY = gameObject.transform.parent.parent.GetComponent<Timu>().getStartPosY();
        GameObject obj_linePrepab = Resources.Load("prefabs/scpp/Line") as GameObject;
        int lineHit = (int)obj_linePrepab.GetComponent<RectTransform>().rect.height;
        for (int i = 0; i < lineTxtArr.Count; i++)
        {
            GameObject lineObj = GameObject.Instantiate(obj_linePrepab);
            lineObj.transform.parent = gameObject.transform;
            lineObj.transform.localScale = Vector3.one;
            lineObj.name = string.Format("line{0}", i);
            lineObj.transform.localPosition = new Vector3(0, startPosY-lineHit*(startLineIndex+i));
            lineObj.transform.GetComponent<Line>().initByTxt(startLineIndex + i, lineTxtArr[i], maxLineStrLen);
            gameObject.transform.parent.parent.GetComponent<Timu>().m_lineList.Add(lineObj);
            m_lineList.Add(lineObj);
        }
        int tipY = startPosY - lineHit * (startLineIndex + lineTxtArr.Count - 1);
        int tipX = 324;
        GameObject fuhaoObj = GameObject.Instantiate((Resources.Load("prefabs/scpp/tipBtn") as GameObject));
        fuhaoObj.transform.parent = gameObject.transform;
        fuhaoObj.transform.localScale = Vector3.one;
        fuhaoObj.name = string.Format("tipBtn");
        fuhaoObj.transform.localPosition = new Vector3(tipX, tipY, 0);
    }
    public string getExplainTxt()
    {
        return m_explain;
    }
    public bool checkFinish()
    {
        for (int i = 0; i < m_lineList.Count; i++)
        {
            if (!m_lineList[i].GetComponent<Line>().checkFinish())
                return false;
        }
        return true;
    }
    public string getText()
    {
        string allStr = "";
        for (int i = 0; i < m_lineTxtArr.Count; ++i)
        {
            allStr += m_lineTxtArr[i];
            allStr += "\n";
        }
        return allStr;
    }

}
public class RawSentenceStru
{
    public int startLineIndex;
    public List<string> lineArr = new List<string>();
}
public class Shici
{
    public bool m_bjiexuan;
    public string m_title;
    public string m_author;
    public string m_dynasty;
    public RAW_POEM m_poemInfo;

    public int m_maxLineStrLen;
    public List<RawSentenceStru> m_rawSentenceList = new List<RawSentenceStru>();
    public List<string> m_explainSentenceList = new List<string>();
    public  void parseFromDB(string timuID)
    {
        m_rawSentenceList.Clear();
        m_explainSentenceList.Clear();
        m_maxLineStrLen = 0;
        RAW_TIMU currTimu = DBHandler.getTimu(timuID);
        m_poemInfo = DBHandler.getPoem(currTimu.poemid.ToString());
        m_poemInfo.timuID = timuID;
        m_bjiexuan = true;
        m_title = currTimu.title;
        if(currTimu.jiexuan_flag=="1")
        {
            m_title += "（节选）";
        }
        m_author = m_poemInfo.author;
        m_dynasty = m_poemInfo.age;


        string rawSentenceTxt = currTimu.content;
        string rawExplainTxt = currTimu.explain;
        List<string> temp1 = new List<string>(rawSentenceTxt.Split('|'));
        string[] explainarr = rawExplainTxt.Split('|');
        m_explainSentenceList = new List<string>(explainarr);
        int currLineNum = 0;
        int currSentenceLineNum = 0;
        for (int i = 0; i < temp1.Count; i++)
        {
            currSentenceLineNum += 1;
            //检测当前行是否以标点符号结尾
            string checkLastChar = temp1[i].Substring(temp1[i].Length - 1, 1);
            if (checkLastChar == "。"|| checkLastChar == "！"|| checkLastChar == "？")
            {
                //结束当前行
                RawSentenceStru item = new RawSentenceStru();
                item.startLineIndex = currLineNum;
                for (int j = 0; j < currSentenceLineNum; j++)
                {
                    item.lineArr.Add(temp1[currLineNum + j]);
                }
                m_rawSentenceList.Add(item);
                currLineNum += currSentenceLineNum;
                currSentenceLineNum = 0;
            }
            if(temp1[i].Length>m_maxLineStrLen)
            {
                m_maxLineStrLen = temp1[i].Length;
            }
        }
    }
}
