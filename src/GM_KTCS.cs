/*
 * Builds and runs one picture-to-poem level: it loads the level's answer and picture, lays out one
 * KTCS_Blank per answer character plus a grid of KTCS_Block choices, and judges the filled answer.
 * Start calls createTimu, which fills m_blankList with the non-punctuation blanks and m_blockList
 * with the choice tiles, then focuses the first empty blank. Blanks call setFocusBlank when tapped
 * and checkFillResult after a tile is bound, so the blank list and m_currFocusBlank are the state
 * shared with them. A correct fill runs showFinishDLG, which animates every blank and then opens
 * the finish dialog; restart and OnTip work on the same lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GM_KTCS : MonoBehaviour
{
    /// <summary>
    /// Holds only the TXT-type blanks, in answer order (row by row, left to right); punctuation
    /// blanks are created but never added, so revealing, focusing and checking all skip them.
    /// </summary>
    private List<GameObject> m_blankList = new List<GameObject>();
    private List<GameObject> m_blockList = new List<GameObject>();
    /// <summary>
    /// The blank that receives the next tapped tile; setFocusBlank keeps a single blank showing its
    /// focus marker.
    /// </summary>
    public KTCS_Blank m_currFocusBlank;
    public RAW_KTCS_TIMU_DATA m_timuData;
    // Start is called before the first frame update
    void Start()
    {
        createTimu();
        updateInfoDisplay();
        //看图猜诗开始音效
        Global.g_playSound2("telrevan_start");
        //背景音乐
        Global.g_playBGMusic("niaojiao");
    }

    // Update is called once per frame
    void Update()
    {
    }

    //创建题目
    private void createTimu() {        
        // The level number picks both the database question and the picture resource below, so the
        // two stay in step only through passNum.
        m_timuData = DBHandler.getKTCSTimu(UserData.g_currPassInfo.passNum);

        //关卡图片
        string strImg = string.Format("{0}", UserData.g_currPassInfo.passNum);
        GameObject.Find("Canvas/BG/timuPanel/picRect/pic").GetComponent<Image>().sprite = 
            Resources.Load<Sprite>("pic/ktcs/data/" + strImg);
        // Remembers the laid-out position, shifts the picture 1000 units left, then tweens it back
        // over one second so it slides in.
        Vector3 pos = GameObject.Find("Canvas/BG/timuPanel/picRect").transform.localPosition;
        GameObject.Find("Canvas/BG/timuPanel/picRect").transform.localPosition += new Vector3(-1000, 0, 0);
        GameObject.Find("Canvas/BG/timuPanel/picRect").transform.DOLocalMove(pos, 1);

        //解析答案
        string[] lst = m_timuData.answer.Split(new char[]{'|'});
        // Each '|'-separated answer line becomes one row of blanks; spacing len is the prefab
        // width plus a 10-unit gap.
        GameObject prefab = Resources.Load("prefabs/ktcs/ktcs_blank") as GameObject;
        int len = (int)prefab.transform.GetComponent<RectTransform>().rect.width + 10;
        // The row start comes from the first line's length only, so later rows share its left
        // edge; e.g. with len 110 and a 7-character first line, (7-1)/2 - 0.5 = 2.5 and startPosX
        // = -275.
        int startPosX = (int)(-len * ((lst[0].Length - 1) / 2.0f - 0.5f));
        int blankPosY = 90;
        for(int i = 0; i < lst.Length; ++i) {
            if(lst.Length != 0) {
                for(int j = 0; j < lst[i].Length; ++j) {
                    char tempChar = lst[i][j];
                    string txt = tempChar.ToString();
                    GameObject blankObj = GameObject.Instantiate(prefab);
                    blankObj.transform.parent = GameObject.Find("Canvas/BG/timuPanel/blankRect").transform;
                    blankObj.transform.localScale = Vector3.one;
                    blankObj.name = string.Format("blank{0}{1}", i, j);
                    // Row i sits i*len below y 90, and character j sits j*len right of the row
                    // start.
                    blankObj.transform.localPosition = new Vector3(startPosX + len * j, blankPosY -  i * len, 0);
                    blankObj.transform.GetComponent<KTCS_Blank>().init(txt);

                    // init has already marked punctuation as finished and shown it, so only
                    // letters are tracked here.
                    if(blankObj.GetComponent<KTCS_Blank>().m_type != KTCS_Blank.BLANK_TYPE.SYMBOL) {
                        m_blankList.Add(blankObj);
                    }
                }
            }
        }
        //随机抽取2-4个汉字当做已经完成的
        int rannum = UnityEngine.Random.Range(2, 5);
        int[] ranindexlist = new int[m_blankList.Count];
        for(int i = 0; i < m_blankList.Count; ++i) {
            ranindexlist[i] = i;
        }
        // The identity index array is shuffled and its first rannum entries choose the blanks to
        // reveal, so no blank is picked twice.
        Global.g_randomArr(ref ranindexlist, m_blankList.Count);

        for(int i = 0; i < rannum; ++i) {
            m_blankList[ranindexlist[i]].GetComponent<KTCS_Blank>().setOK();
        }

        //底部的
        string blockStr = "";
        // The still-hidden answer characters become the correct tiles; a character repeated in the
        // answer yields repeated tiles.
        for(int i = 0; i < m_blankList.Count; ++i) {
            if(!m_blankList[i].GetComponent<KTCS_Blank>().m_bOK) {
                blockStr += m_blankList[i].GetComponent<KTCS_Blank>().m_txt;
            }
        }

        //干扰字
        int opBlockNum = 7;
        // Between 3 and 6 decoy characters (the integer Range excludes 7) are taken in order from
        // one randomly chosen question row, skipping punctuation; a shorter row yields fewer.
        int needCount = UnityEngine.Random.Range(3, 7);
        string randomContent = DBHandler.getContentFromTimuByRowID(UnityEngine.Random.Range(0, 529));
        int curCount = 0;
        foreach(char tempChar in randomContent) {
            string txt = tempChar.ToString();
            if(!bIsSymobl(txt)) {
                blockStr += txt;
                curCount++;
            }

            if(curCount >= needCount) {
                break;
            }
        }

        
       
        int len2 = blockStr.Length; 
        int[] ranindexlist2 = new int[len2]; //打乱的数组
        for(int i = 0; i < len2; ++i) {
            ranindexlist2[i] = i;
        }
        // Tiles are placed in slot order i, but slot i shows character ranindexlist2[i], which
        // mixes correct and decoy characters across the grid.
        Global.g_randomArr(ref ranindexlist2, len2);
        // Seven tiles per row centred on zero: opStartPosX = -len*3, so columns run from -3len to
        // +3len; e.g. tile 8 is column 1, row 1, at x = -2len, y = 100 - len.
        int opStartPosX = (int)(-len * (opBlockNum / 2.0f - 0.5f));
        int opBlockPosY = 100;
        for(int i = 0; i < blockStr.Length; ++i) { 
            GameObject block = GameObject.Instantiate(Resources.Load("prefabs/ktcs/ktcs_block") as GameObject);
            block.transform.parent = GameObject.Find("Canvas/BG/timuPanel/optRect").transform;
            block.transform.localScale = Vector3.one;
            block.name = string.Format("block{0}", i);
            block.transform.localPosition = new Vector3(opStartPosX + i % opBlockNum * len, opBlockPosY - i/opBlockNum * len, 0);
            KTCS_Block scriptBlock = block.transform.GetComponent<KTCS_Block>();
            char tempChar = blockStr[ranindexlist2[i]];
            scriptBlock.initByTxt(tempChar.ToString());
            m_blockList.Add(block);
        }
        // Focus is set last, after the revealed blanks show their text, so it lands on the first
        // blank still empty.
        setCurrFocusBlank();
    }

     public void OnMoneyBtn()
    {
        Global.g_createPrefabWnd("moneyWindow");
    }


    /// <summary>
    /// Unlike the check in KTCS_Blank, this also counts '|' as a symbol, so the line separator
    /// never becomes a decoy tile.
    /// </summary>
    private bool bIsSymobl(string txt)
    {
        if ((txt == "。") || (txt == "！") || (txt == "？")
            || (txt == "，") || (txt == "；") || (txt == "|"))
        {
            return true;
        }
        return false;
    }


    // 设置当前焦点位置
    public void setFocusBlank(KTCS_Blank blank) {
        // Clears the previous marker first so only one blank shows focus; a null previous focus
        // (nothing chosen yet) is allowed.
        if(m_currFocusBlank != null) { 
            m_currFocusBlank.setSelectStatus(false);
        }
        m_currFocusBlank = blank;
        m_currFocusBlank.setSelectStatus(true);
    }

      // 获得当前焦点
    public KTCS_Blank getCurrFocusBlank() {
        return m_currFocusBlank;
    }

    /// <summary>
    /// Picks the first blank in answer order whose Text is empty; revealed blanks and blanks
    /// holding a tile have text and are skipped. If none is empty, focus stays as it was.
    /// </summary>
    public void setCurrFocusBlank() {
        for(int i = 0; i < m_blankList.Count; ++i) {
            if(m_blankList[i].transform.Find("Text").GetComponent<Text>().text == "") {
                setFocusBlank(m_blankList[i].GetComponent<KTCS_Blank>());
                break;
            }
        }
    }

    // 挨个检查，填写是否完成正确
    public bool checkFillResult() {
        // First pass: if any unfinished blank has no tile bound, the answer is incomplete and
        // nothing is judged or shaken.
        for(int i = 0; i < m_blankList.Count; ++i) {
            if(!m_blankList[i].GetComponent<KTCS_Blank>().m_bOK && m_blankList[i].GetComponent<KTCS_Blank>().m_block == null) {
                return false;
            }
        }

        bool bOk = true;
        // Second pass compares each blank's shown text with its answer character; at the first
        // mismatch every blank shakes once and the loop stops.
        for(int i = 0; i < m_blankList.Count; ++i) {
            if(!m_blankList[i].GetComponent<KTCS_Blank>().checkFill()) {
                for(int j = 0; j < m_blankList.Count; ++j) {
                    // Passing true jumps running tweens to their end first, so the shake starts
                    // from the settled scale.
                    m_blankList[j].transform.DOKill(true); //点击的时候会改变位置，这里先杀掉tween动画
                    m_blankList[j].transform.DOShakeScale(1, 0.5f);
                }
                bOk = false;
                break;
            }
        }
        if(bOk) {
            Global.g_playSound2("cross");
            // Success returns true at once; the finish sequence runs afterwards as a coroutine.
            StartCoroutine(showFinishDLG());
            return true;
        }

        return false;
    }

     /// <summary>
     /// Plays one cross effect at the first blank, waits 0.2 seconds, then marks every blank
     /// finished, rewinds its tweens and shakes it; needs at least one blank in the list.
     /// </summary>
     public IEnumerator setFinishState() {
        Effect.createHSJL_Cross_Ef(m_blankList[0].transform.position, 0);
        Global.g_playSound("bomb");
        yield return new WaitForSeconds(0.2f);
        for(int i = 0; i < m_blankList.Count; ++i) { 
            //添加仙女棒特效
            Effect.createBoxSuccess_Ef(m_blankList[i].transform.position);
            //设置完成
            m_blankList[i].GetComponent<KTCS_Blank>().setOK();
            m_blankList[i].transform.DORewind(true);
            m_blankList[i].transform.DOShakeScale(0.3f, 1.0f);
        }

    }

    private IEnumerator showFinishDLG() {
        // setFinishState runs alongside; the 3-second wait lets its effects play before the dialog
        // appears.
        StartCoroutine(setFinishState());
        yield return new WaitForSeconds(3.0f);
        GameObject win = Global.g_createPrefabWnd("ktcs/FINISH_DLG");
        win.GetComponent<KTCS_FinishDLG>().displayInfo();

        // The dialog starts at zero scale and grows to full size over 0.3 seconds.
        win.transform.localScale = Vector3.zero;
        win.transform.DOScale(Vector3.one, 0.3f);
    }

    public void onReturn() {
        Global.g_playSound("btn_click");
        SceneManager.LoadScene("SelectLevel");
    }

    public void restart() {
        // Returns every bound tile to the option grid; revealed blanks have no tile and keep their
        // text.
        for(int i = 0; i < m_blankList.Count; ++i) {
            if (m_blankList[i].GetComponent<KTCS_Blank>().m_block != null)
            {
                m_blankList[i].GetComponent<KTCS_Blank>().unbindBlock();
            }
        }
        setCurrFocusBlank();

        Global.g_playSound("click");
    }

    public void OnTip() {
        int costMoneyNum = 5; 
        // At least 5 coins are needed: with 4, 4 - 5 = -1 and the message box shows instead.
        if(UserData.g_money - costMoneyNum < 0) {
            Global.g_playSound("alert");
            CommonUI.showMessageBoxSure("金钱不够了~", Global.noHandle);
            return;
        }
        // 自动填充最后一个焦点的字
        string txt = m_currFocusBlank.m_txt;
        // Clicks the first visible tile whose character matches the focused blank's answer,
        // reusing the tile's own click path; inactive tiles are skipped.
        for(int j = 0; j < m_blockList.Count; ++j) {
            if(m_blockList[j].activeSelf && m_blockList[j].GetComponent<KTCS_Block>().m_str == txt) {
                m_blockList[j].GetComponent<KTCS_Block>().OnClick(); 
                break;
            }
        }
        // The fee is taken after the search, whether or not a matching tile was found.
        costMoney(costMoneyNum);
    }

    /// <summary>
    /// Deducts, saves the new balance to PlayerPrefs and refreshes the coin label in one step.
    /// </summary>
    private void costMoney(int money) {
        Global.g_playSound("money");
        UserData.g_money -= money;
        UserData.saveMoney();
        updateInfoDisplay();
    }

    /// <summary>
    /// Refreshes the level title and the coin count shown in the top panel from UserData.
    /// </summary>
    public void updateInfoDisplay() {
        GameObject.Find("Canvas/BG/topPanel/userInfoRect/passNum").GetComponent<Text>().text = string.Format("看图猜诗   第{0}关",
            UserData.g_currPassInfo.passNum);
        GameObject.Find("Canvas/BG/topPanel/userInfoRect/jinbi/Text").GetComponent<Text>().text = UserData.g_money.ToString(); //钱
    }

}
