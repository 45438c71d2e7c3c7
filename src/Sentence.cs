/*
 * Builds and checks the rows of one sentence of a poem task, and parses a task record into
 * sentences. Shici.parseFromDB splits the content into lines and groups them into RawSentenceStru
 * entries, closing an entry at each line that ends in 。, ！ or ？. It also records the longest line
 * length. Sentence.init instantiates one Line per text line, places it on a row counted across the
 * whole poem, and adds each line to the grandparent Timu's m_lineList as well as to its own.
 */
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
        // Only the list is cleared here; the line objects are added under this transform below.
        m_lineList.Clear();
        m_startLineIndex = startLineIndex;
        m_lineTxtArr = lineTxtArr;
        m_explain = explainTxt;
        int startPosY = gameObject.transform.parent.parent.GetComponent<Timu>().getStartPosY();
        GameObject linePrefab = Resources.Load("prefabs/scpp/Line") as GameObject;
        int lineHeight = (int)linePrefab.GetComponent<RectTransform>().rect.height;
        for (int i = 0; i < lineTxtArr.Count; i++)
        {
            GameObject lineObj = GameObject.Instantiate(linePrefab);
            lineObj.transform.parent = gameObject.transform;
            lineObj.transform.localScale = Vector3.one;
            lineObj.name = string.Format("line{0}", i);
            lineObj.transform.localPosition = new Vector3(0, startPosY-lineHeight*(startLineIndex+i));
            lineObj.transform.GetComponent<Line>().initByTxt(startLineIndex + i, lineTxtArr[i], maxLineStrLen);
            gameObject.transform.parent.parent.GetComponent<Timu>().m_lineList.Add(lineObj);
            m_lineList.Add(lineObj);
        }
        // Places the tip button at x = 324, on the row of this sentence's last line.
        int tipY = startPosY - lineHeight * (startLineIndex + lineTxtArr.Count - 1);
        int tipX = 324;
        GameObject tipBtnObj = GameObject.Instantiate(Resources.Load("prefabs/scpp/tipBtn") as GameObject);
        tipBtnObj.transform.parent = gameObject.transform;
        tipBtnObj.transform.localScale = Vector3.one;
        tipBtnObj.name = "tipBtn";
        tipBtnObj.transform.localPosition = new Vector3(tipX, tipY, 0);
    }
    public string getExplainTxt()
    {
        return m_explain;
    }
    /// <summary>
    /// Finished only when every Line reports finished; a sentence with no lines counts as finished.
    /// </summary>
    public bool checkFinish()
    {
        for (int i = 0; i < m_lineList.Count; i++)
        {
            if (!m_lineList[i].GetComponent<Line>().checkFinish())
                return false;
        }
        return true;
    }
    /// <summary>
    /// Every line is followed by "\n", including the last one; an empty sentence gives an empty
    /// string.
    /// </summary>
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
/// <summary>
/// One sentence as parsed: the poem-wide index of its first line and its line texts.
/// </summary>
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
    /// <summary>
    /// Resets all parsed state, then loads the task and its poem by poemid, stamping the task ID
    /// onto the poem info.
    /// </summary>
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
        // The flag value "1" appends the excerpt suffix to the displayed title.
        if(currTimu.jiexuan_flag=="1")
        {
            m_title += "（节选）";
        }
        m_author = m_poemInfo.author;
        m_dynasty = m_poemInfo.age;


        string rawSentenceTxt = currTimu.content;
        string rawExplainTxt = currTimu.explain;
        List<string> lineTxtList = new List<string>(rawSentenceTxt.Split('|'));
        // The explanation text is split on '|' independently of the content lines, giving one
        // entry per segment.
        string[] explainarr = rawExplainTxt.Split('|');
        m_explainSentenceList = new List<string>(explainarr);
        int currLineNum = 0;
        int currSentenceLineNum = 0;
        for (int i = 0; i < lineTxtList.Count; i++)
        {
            currSentenceLineNum += 1;
            //检测当前行是否以标点符号结尾
            string checkLastChar = lineTxtList[i].Substring(lineTxtList[i].Length - 1, 1);
            // A sentence is closed when a line ends in terminal punctuation. For example, lines
            // "A，", "B。", "C？" give a sentence starting at 0 with A and B, and one starting at 2
            // with C. Lines after the last such punctuation are not added to any sentence.
            if (checkLastChar == "。"|| checkLastChar == "！"|| checkLastChar == "？")
            {
                //结束当前行
                RawSentenceStru item = new RawSentenceStru();
                item.startLineIndex = currLineNum;
                for (int j = 0; j < currSentenceLineNum; j++)
                {
                    item.lineArr.Add(lineTxtList[currLineNum + j]);
                }
                m_rawSentenceList.Add(item);
                currLineNum += currSentenceLineNum;
                currSentenceLineNum = 0;
            }
            // Tracks the longest line across all lines, sentence-closing or not.
            if(lineTxtList[i].Length>m_maxLineStrLen)
            {
                m_maxLineStrLen = lineTxtList[i].Length;
            }
        }
    }
}
