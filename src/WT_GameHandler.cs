/*
 * Runs one round of the tile puzzle. Two to four entries from DBHandler.getRandomCYStr plus the
 * level's answer lines become TERM objects, and their tiles are stacked into an 8x8 grid from the
 * bottom up. The player drags along a row or column to spell a term starting from its first tile.
 * m_grid, indexed [row, column] with row 0 at the bottom, is the shared state: placement fills it,
 * optimizeGrid packs it, showPlacedTiles turns it into positions and OnGUI hit-tests drags against
 * the placed tiles. m_bforbidAction gates input while the board is built, settling or finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class WT_GameHandler : MonoBehaviour
{
    public const int GRID_LEN = 8;

    private List<TERM> m_terms = new List<TERM>();

    public RAW_TELREVAN_TIMU_DATA m_timuData;
    private GameObject[,] m_grid = new GameObject[GRID_LEN, GRID_LEN];  //0,0 为左下角，先行后列
    /// <summary>
    /// Tiles in the order the drag reached them; checkTerm concatenates their texts in this order.
    /// </summary>
    List<GameObject> m_selectdTileList = new List<GameObject>();

    /// <summary>
    /// Half of each value pads a tile's screen centre to form its hit box in OnGUI, so these are
    /// screen pixels.
    /// </summary>
    float cardWidth = 80.0f;
    float cardHeight = 80.0f;
    private Vector2 touchFirst = Vector2.zero;
    private Vector2 touchSecond = Vector2.zero;
    public float offsetTime = 0.05f;

    /// <summary>
    /// Four scan orders of the same tiles, rebuilt on each mouse-down, so tiles join the selection
    /// in the direction the finger moves.
    /// </summary>
    private List<GameObject> m_allTileList_left2right = new List<GameObject>();
    private List<GameObject> m_allTileList_right2left = new List<GameObject>();
    private List<GameObject> m_allTileList_bottom2top = new List<GameObject>();
    private List<GameObject> m_allTileList_top2bottom = new List<GameObject>();

    private int m_selectTileNum = 0;

    /// <summary>
    /// Row lists walk rows bottom to top and column lists walk columns left to right; inside each,
    /// order follows the list's name. For example, right2left takes row 0 from column 7 down to 0
    /// before row 1. Empty cells are skipped.
    /// </summary>
    private void initAllTileList()
    {
        m_allTileList_left2right.Clear();
        m_allTileList_right2left.Clear();
        m_allTileList_bottom2top.Clear();
        m_allTileList_top2bottom.Clear();

        for (int y = 0; y < GRID_LEN; y++)
        {
            for (int x = (GRID_LEN - 1); x >= 0; x--)
            {
                if (m_grid[y, x] != null)
                {
                    m_allTileList_right2left.Add(m_grid[y, x]);
                }
            }
        }

        for (int y = 0; y < GRID_LEN; y++)
        {
            for (int x = 0; x < GRID_LEN; x++)
            {
                if (m_grid[y, x] != null)
                {
                    m_allTileList_left2right.Add(m_grid[y, x]);
                }
            }
        }

        for (int x = 0; x < GRID_LEN; x++)
        {
            for (int y = (GRID_LEN - 1); y >= 0; y--)
            {
                if (m_grid[y, x] != null)
                {
                    m_allTileList_top2bottom.Add(m_grid[y, x]);
                }
            }
        }

        for (int x = 0; x < GRID_LEN; x++)
        {
            for (int y = 0; y < GRID_LEN; y++)
            {
                if (m_grid[y, x] != null)
                {
                    m_allTileList_bottom2top.Add(m_grid[y, x]);
                }
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        createTiMu();
        // Level 1 also shows the help picture 1.5 s later.
        if(UserData.g_currPassInfo.passNum == 1)
        {
            Invoke("showHelp",1.5f);
        }
    }

    private void showHelp()
    {
        CommonUI.showMessageBoxPic("pic/WordTiles/help_wt", Global.noHandle);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void createTerms()
    {
        // m_terms is only appended to here, so renew clears it before building a new puzzle.
        string[] termStrList = getTiMuData().Split(',');
        for(int i=0;i< termStrList.Length;i++)
        {
            m_terms.Add(new TERM(termStrList[i]));
        }
    }

    /// <summary>
    /// Rebuilds the grid from scratch for every unfinished term, trying up to 20 random column and
    /// direction choices per term. It stops at the first term that cannot be placed and returns
    /// false, leaving the grid partly filled for tryToPlaceTerms to retry.
    /// </summary>
    private bool placeTerms(bool bAllHorPlace = false)
    {
        bool bAllPlaced = true;
        //grid 清空
        for (int y = 0; y < GRID_LEN; y++)
        {
            for (int x = 0; x < GRID_LEN; x++)
            {
                m_grid[y, x] = null;
            }
        }

        //放置
        for (int i = 0; i < m_terms.Count; i++)
        {
            if (m_terms[i].m_bfinish)
            {
                continue;
            }
            bool bPlaced = false;
            for (int time = 0; time < 20; time++)
            {
                // Of the values 0..99, 34 give 0 mod 3, so about one term in three is tried
                // vertically unless bAllHorPlace forces horizontal.
                int dir = Random.Range(0, 100) % 3;
                int hor = 0;
                if (dir > 0)
                {
                    hor = 1;
                }
                if(bAllHorPlace == true)
                {
                    hor = 1;
                }

                int startX = 0;
                if (hor == 1)
                {
                    // Keeps the whole word inside the grid: a 4-tile term gives % 5, so startX is
                    // 0..4 and its last tile lands in column 7 at most.
                    startX = Random.Range(0, 100) % (GRID_LEN - m_terms[i].m_tileList.Count + 1);
                }
                else
                {
                    startX = Random.Range(0, 100) % GRID_LEN;
                }
                bPlaced = placeOneTerm(m_terms[i], startX, hor);
                if (bPlaced)
                {
                    break;
                }
            }

            if (bPlaced == false)
            {
                bAllPlaced = false;
                break;
            }
        }
        return bAllPlaced;
    }

    /// <summary>
    /// Drops each tile into the lowest free cell of its column, so tiles stack upward from row 0. A
    /// horizontal term uses columns startX, startX+1 and so on, while a vertical one stacks in
    /// startX alone. If a column is full, every cell this call filled is cleared and false is
    /// returned, so a failed attempt leaves the grid as it was.
    /// </summary>
    bool placeOneTerm(TERM te, int startX, int hor)
    {
        List<GameObject> temTileList = new List<GameObject>();
        // Range(1, 10) yields 1..9: the four even values keep the tile order and the five odd ones
        // reverse it, so a word may read either way.
        if (Random.Range(1, 10) % 2 == 0)
        {
            for (int i = 0; i < te.m_tileList.Count; i++)
            {
                temTileList.Add(te.m_tileList[i]);
            }
        }
        else
        {
            for (int i = te.m_tileList.Count - 1; i >= 0; i--)
            {
                temTileList.Add(te.m_tileList[i]);
            }
        }
        
        List<Vector2Int> placedCells = new List<Vector2Int>();
        for (int i = 0; i < temTileList.Count; i++)
        {
            int x = startX;
            if (hor == 1)
            {
                x = startX + i;
            }

            int y = 0;
            for (; y < GRID_LEN; y++)
            {
                if (m_grid[y, x] == null)
                {
                    m_grid[y, x] = temTileList[i];
                    placedCells.Add(new Vector2Int(x, y));
                    break;
                }
            }
            if (y >= GRID_LEN)
            {
                for (int j = 0; j < placedCells.Count; j++)
                {
                    m_grid[placedCells[j].y, placedCells[j].x] = null;
                }
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Occupied columns are counted from row 0 alone, and the block is shifted by half the unused
    /// columns so it sits centred whatever grid column it starts in. Each tile's m_gridPos is
    /// synced to its cell.
    /// </summary>
    public void showPlacedTiles()
    {
        int validHorNum = 0;
        bool bFirstHor = true;
        int firstHor = 0;
        for(int i=0;i< GRID_LEN;i++)
        {
            if(m_grid[0, i] != null)
            {
                if(bFirstHor)
                {
                    firstHor = i;
                    bFirstHor = false;
                }
                validHorNum++;
            }
        }
        int tileW = Tile.TILE_W;
        // With 6 occupied columns, for example, the block moves right by (8 - 6) / 2 = one tile
        // width.
        int deta = (int)(tileW * ((GRID_LEN - validHorNum) / 2.0f));
        
        Vector2 startPos = new Vector2(-320 + deta, -340);
        Vector2 offset = new Vector2(tileW / 2, tileW / 2);

        for (int y=0;y< GRID_LEN;y++)
        {
            for(int x=0;x< GRID_LEN; x++)
            {
                if(m_grid[y,x] != null)
                {
                    // (x - firstHor) starts the first occupied column at startPos, and offset
                    // moves the tile's centre half a tile inward.
                    m_grid[y, x].transform.localPosition = new Vector2((x - firstHor) * tileW, y * tileW) + offset + startPos;
                    m_grid[y, x].GetComponent<Tile>().m_gridPos = new Vector2Int(x, y);
                }
            }
        }
    }

    /// <summary>
    /// Only the newest tile is enlarged to 1.2 and raised above its siblings; earlier ones return
    /// to normal scale. The running text goes to combText.
    /// </summary>
    public void addToSelectedList(GameObject obj)
    {
        m_selectdTileList.Add(obj);

        for (int i=0;i< m_selectdTileList.Count-1;i++)
        {
            m_selectdTileList[i].transform.localScale = Vector3.one;
        }
        m_selectdTileList[m_selectdTileList.Count - 1].transform.SetAsLastSibling();
        m_selectdTileList[m_selectdTileList.Count - 1].transform.localScale = new Vector3(1.2f,1.2f, 1.2f);

        updateSelectTilesText();
    }

    private void updateSelectTilesText()
    {
        string strText = "";
        for (int i = 0; i < m_selectdTileList.Count; i++)
        {
            strText += m_selectdTileList[i].transform.Find("Text").GetComponent<Text>().text;
        }
        GameObject.Find("Canvas/BG/timuPanel/combText").GetComponent<Text>().text = strText;
    }

    public void removeFromSelectedList(GameObject obj)
    {
        m_selectdTileList.Remove(obj);
    }

    public void clearSelectedList()
    {
        for (int i = 0; i < m_selectdTileList.Count; i++)
        {
            m_selectdTileList[i].GetComponent<Tile>().unSelected();
        }
        m_selectdTileList.Clear();
    }

    public GameObject createSuccess_Ef(Vector3 pos)
    {
        GameObject go = ObjectPool.GetInstance().GetObj("ef_success");
        go.transform.parent = GameObject.Find("Canvas/ef_container").transform;
        ParticleSystem ps = go.GetComponent<ParticleSystem>();
        go.transform.position = new Vector3(pos.x, pos.y, 0);
        ps.Play();
        return go;
    }

    /// <summary>
    /// Covers a term's row of 40-wide blanks with one BlankTerm box of the same total width that
    /// shows the term's text. With the first blank at x = 100 and 4 blanks, x = 100 - 20 + 160 / 2
    /// = 160, the centre of blanks at 100, 140, 180 and 220.
    /// </summary>
    public void createBlankTerm(TERM tm)
    {
        float width = 40;
        GameObject blankTerm = Instantiate(Resources.Load("prefabs/WordTiles/BlankTerm") as GameObject);
        blankTerm.transform.SetParent(GameObject.Find("Canvas/BG/timuPanel/blankPanel").transform);
        blankTerm.transform.localScale = Vector3.one;
        blankTerm.transform.localPosition = Vector3.zero;
        blankTerm.GetComponent<RectTransform>().sizeDelta = new Vector2(tm.m_blankList.Count * width, blankTerm.GetComponent<RectTransform>().sizeDelta.y);
        Vector3 pos = blankTerm.transform.TransformPoint(new Vector3(tm.m_blankList[0].transform.localPosition.x - (width / 2) + ((tm.m_blankList.Count * width) / 2), tm.m_blankList[0].transform.localPosition.y, 0));
        blankTerm.transform.position = pos;
        blankTerm.transform.Find("Text").GetComponent<Text>().text = tm.m_str;

        blankTerm.GetComponent<BlankTerm>().bindTerm(tm);
    }

    public void removeBlanks(TERM tm)
    {
        for(int i=0;i< tm.m_blankList.Count;i++)
        {
            tm.m_blankList[i].SetActive(false);
        }
    }

    public void checkTerm()
    {
        if(m_selectdTileList.Count == 0)
        {
            return;
        }

        string str = "";
        for(int i=0;i< m_selectdTileList.Count;i++)
        {
            str += m_selectdTileList[i].transform.Find("Text").GetComponent<Text>().text;
        }

        bool success = false;
        for(int i=0;i< m_terms.Count;i++)
        {
            // Requiring the term's own first tile object, not just equal text, means the same
            // characters spelled from other terms' tiles do not count.
            if(m_terms[i].m_str == str && m_terms[i].m_tileList[0] == m_selectdTileList[0])
            {
                //success 
                Global.g_playSound("find");

                checkTreasureGet(m_terms[i]);
                StartCoroutine(m_terms[i].setSuccess(m_grid));
                success = true;

                break;
            }
        }

        // This runs on a match and a miss alike. The selection is dropped and refreshAction tweens
        // down any tiles that now sit above an empty cell. Only a match schedules refreshGridData
        // to move the same tiles in m_grid 0.8 s later.
        clearSelectedList();
        debugInfoForGrid();
        refreshAction();
        if(success)
        {
            StartCoroutine(refreshGridData(0.8f));
        }
    }

    private void updateTitle()
    {
    }

    public void updateMoneyDisplay()
    {
        GameObject.Find("Canvas/BG/TitlePanel/jinbi/Text").GetComponent<Text>().text = string.Format("{0}", UserData.g_money);
        GameObject.Find("Canvas/BG/TitlePanel/titleText").GetComponent<Text>().text = string.Format("成语与诗词  第{0}关", UserData.g_currPassInfo.passNum);
    }

    //宝藏系统
    private GameObject m_treasure = null;
    private float timer = 0;

    /// <summary>
    /// Pays out only when the treasure has appeared and the found term contains the tile it is
    /// bound to; picked gets the coin icon as its target.
    /// </summary>
    void checkTreasureGet(TERM term)
    {
        if(m_treasure == null)
        {
            return;
        }
        if(m_treasure.GetComponent<Treasure>().m_bAppear == false)
        {
            return;
        }
        for(int i=0;i< term.m_tileList.Count;i++)
        {
            if(term.m_tileList[i] == m_treasure.GetComponent<Treasure>().m_bind_object)
            {
                m_treasure.GetComponent<Treasure>().picked(GameObject.Find("Canvas/BG/TitlePanel/jinbi").transform);
                return;
            }
        }
    }

    /// <summary>
    /// The level counts as complete only when every term reports m_bfinish; input then stays
    /// blocked, and showFinishDlg brings up the dialog after a 3 s delay.
    /// </summary>
    private void checkFinish()
    {
        bool bFinish = true;
        //顺利闯关
        for (int i = 0; i < m_terms.Count; i++)
        {
            if (m_terms[i].m_bfinish == false)
            {
                bFinish = false;
                break;
            }
        }
        if(bFinish)
        {
            m_bforbidAction = true;
            showFinishDlg();
        }

    }

    public void showFinishDlg()
    {
        Global.g_playSound2("finish");

        Invoke("showFinishDlgInternal",3f);
    }

    private void showFinishDlgInternal()
    {
        GameObject dlg = Global.g_createPrefabWnd("wordTiles/FINISH_DLG");
        dlg.GetComponent<ODJJWT_FinishDLG>().displayInfo();

        dlg.transform.localPosition = Vector3.zero + new Vector3(0, 1500, 0);
        dlg.transform.DOLocalMove(Vector3.zero, 0.5f);
    }

    /// <summary>
    /// Logs occupancy as 1 and 0, printing row 0 (the bottom row) first, so the log is upside down
    /// relative to the screen.
    /// </summary>
    private void debugInfoForGrid()
    {
        string str = "";
        for (int y = 0; y < GRID_LEN; y++)
        {
            for (int x = 0; x < GRID_LEN; x++)
            {
                if (m_grid[y, x] == null)
                {
                    str += "0 ";
                }
                else
                {
                    str += "1 ";
                }
            }
            str += "\r\n";
        }
        Debug.Log(str);
    }

    /// <summary>
    /// Per column, fir is the lowest empty row, sec the first occupied row above it, and thr the
    /// next empty row above that (GRID_LEN if none); rows sec..thr-1 fall by sec - fir. Mode 1 only
    /// tweens positions, while mode 2 only moves entries in m_grid and m_gridPos. For tiles at rows
    /// 0, 3 and 4, fir = 1, sec = 3 and thr = 5, so rows 3 and 4 move to rows 1 and 2. Only that
    /// one run moves per call.
    /// </summary>
    private void refreshPlaceTiles(int forActionOrData)
    {
        for (int x = 0; x < GRID_LEN; x++)
        {
            int fir = -1;
            int sec = -1;
            int thr = -1;
            for (int y = 0; y < GRID_LEN; y++)
            {
                if (m_grid[y, x] == null && fir == -1)
                {
                    fir = y;
                    continue;
                }
                else if (m_grid[y, x] != null && sec == -1 && fir != -1)
                {
                    sec = y;
                    continue;
                }
                else if (m_grid[y, x] == null && fir != -1 && sec != -1 && thr == -1)
                {
                    thr = y;
                    continue;
                }
            }

            if(thr == -1)
            {
                thr = GRID_LEN;
            }
            if (fir != -1 && sec != -1 && sec > fir && thr > sec)
            {
                int deta = sec - fir;
                for (int y = sec; y < thr; y++)
                {
                    if (forActionOrData == 1)
                    {
                        m_grid[y, x].transform.DOLocalMoveY(m_grid[y, x].transform.localPosition.y - (Tile.TILE_W * deta), 0.5f);
                    }
                    else if (forActionOrData == 2)
                    {
                        // Ascending y is needed: row y - deta is either in the gap or was vacated
                        // by an earlier step, so no tile is overwritten.
                        m_grid[y - deta, x] = m_grid[y, x];
                        m_grid[y - deta, x].GetComponent<Tile>().m_gridPos = new Vector2Int(x, y - deta);
                        m_grid[y, x] = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// checkFinish runs after the flag is cleared because it may set it again for the finish
    /// dialog; optimizeGrid and showPlacedTiles then re-centre the columns and snap tiles to their
    /// new cells.
    /// </summary>
    IEnumerator refreshGridData(float waitTime)
    {
        m_bforbidAction = true;
        yield return new WaitForSeconds(waitTime);

        refreshPlaceTiles(2);
        debugInfoForGrid();
        m_bforbidAction = false;

        checkFinish();

        optimizeGrid();
        showPlacedTiles();
    }

    private void refreshAction()
    {
         refreshPlaceTiles(1);
    }

    /// <summary>
    /// Reshuffles the existing tiles of unfinished terms into new random cells with the same steps
    /// createTiMu uses, then repositions them.
    /// </summary>
    public void replace()
    {
        tryToPlaceTerms();
        optimizeGrid();
        showPlacedTiles();
    }

    /// <summary>
    /// Discards the whole puzzle: grid references, tile and blank objects, and whatever remains
    /// under blankPanel are removed before createTiMu starts over.
    /// </summary>
    public void renew()
    {
        //清理旧的
        for (int y = 0; y < GRID_LEN; y++)
        {
            for (int x = 0; x < GRID_LEN; x++)
            {
                if(m_grid[y,x] != null)
                {
                    m_grid[y,x] = null;
                }
            }
        }
        for (int i = 0; i < m_terms.Count; i++)
        {
            for(int j=0;j< m_terms[i].m_tileList.Count;j++)
            {
                Destroy(m_terms[i].m_tileList[j]);
            }
        }

        for (int i = 0; i < m_terms.Count; i++)
        {
            for (int j = 0; j < m_terms[i].m_blankList.Count; j++)
            {
                Destroy(m_terms[i].m_blankList[j]);
            }
        }

        GameObject blankPanel = GameObject.Find("Canvas/BG/timuPanel/blankPanel");
        // Destroy takes effect only at the end of the frame, so childCount and GetChild(i) stay
        // valid throughout this loop.
        for (int i = 0; i < blankPanel.transform.childCount; i++)
        {
            Destroy(blankPanel.transform.GetChild(i).gameObject);
        }

        m_terms.Clear();
        m_selectdTileList.Clear();

        createTiMu();
    }

    private void placeBlanks()
    {
        Vector3Int startPos = new Vector3Int(-300, 60, 0);
        int num = 0;

        int blankW = 40;
        int lineH = 50;
        int line_current = 0;
        int leftNum = 0;
        
        int nSpan = 1;//term之间插入的canvas
        int maxLeftNum = 0;
        int lineBase = 16;
        for (int i = 0; i < m_terms.Count; i++)
        {
            leftNum = num % lineBase;
            line_current = num / lineBase;
            if (leftNum + m_terms[i].m_blankList.Count >= lineBase)//如果要结束line
            {
                num = (line_current+1) * lineBase;
            }

            for (int j = 0; j < m_terms[i].m_blankList.Count; j++)
            {
                line_current = num / lineBase;
                leftNum = num % lineBase;
                if (leftNum > maxLeftNum)
                {
                    maxLeftNum = leftNum;
                }
                m_terms[i].m_blankList[j].transform.localPosition = startPos + new Vector3Int(blankW * leftNum, lineH * line_current * -1, 0);
                num++;
            }
            num += nSpan;
        }

        // Centres on the widest line: if it ends at cell 11, offset = (16 - 12) / 2 = 2 cells, so
        // every blank moves 80 px right.
        float offset = (lineBase - (maxLeftNum + 1)) / 2.0f;
        int nIndex = 0;
        for (int i = 0; i < m_terms.Count; i++)
        {
            for (int j = 0; j < m_terms[i].m_blankList.Count; j++)
            {
                nIndex++;
                m_terms[i].m_blankList[j].transform.localPosition += new Vector3Int((int)(offset * blankW), 0, 0);
                m_terms[i].m_blankList[j].transform.localScale = Vector3.zero;

                m_terms[i].m_blankList[j].transform.DOScale(1.0f, 0.8f).SetDelay(nIndex * 0.03f);
            }
        }
    }
    
    void centerHandler()
    {

    }

    private string removeSymbol(string str)
    {
        string r = "";
        for(int i=0;i<str.Length;i++)
        {
            if (Global.g_bIsSymobl(str[i].ToString()))
            {
                continue;
            }
            r += str[i];
        }
        return r;
    }

    /// <summary>
    /// Level rows are read under id 3000 + level, so level 7 reads row 3007. The '|'-separated
    /// answer is cleaned and joined with commas for createTerms. This also stores m_timuData, which
    /// WT_GM.getTimuData returns.
    /// </summary>
    private string getPoemStr()
    {
        int level = 3000 + UserData.g_currPassInfo.passNum;
        m_timuData = DBHandler.getTELREVANTimu(level);
        string[] termStrList = m_timuData.answer.Split('|');
        string poemStr = "";
        for (int i = 0; i < termStrList.Length; i++)
        {
            poemStr += removeSymbol(termStrList[i]);

            if(i != termStrList.Length-1)
            {
                poemStr += ",";
            }
        }
        return poemStr;
    }

    private string getCYStr()
    {
        string retCyStr = "";
        // The int overload of Range excludes the top, so 2 to 4 entries are taken; cyStrList needs
        // at least that many. The trailing comma lets the poem part be appended directly.
        int num = Random.Range(2, 5);
        string[] cyStrList = DBHandler.getRandomCYStr().Split(',');
        for (int i=0;i<num;i++)
        {
            retCyStr += cyStrList[i];
            retCyStr += ",";
        }
        return retCyStr;
    }

    private string getTiMuData()
    {
        return getCYStr() + getPoemStr();
    }

    /// <summary>
    /// Makes up to 100 full random placements; if all of them fail, one last attempt puts every
    /// term horizontally, and its result is not checked.
    /// </summary>
    private void tryToPlaceTerms()
    {
        int time = 100;
        while(time > 0)
        {
            if (placeTerms(false))
            {
                break;
            }
            time--;
        }
        if (time <= 0)
        {
            placeTerms(true);
        }
    }

    /// <summary>
    /// Order matters: terms must exist before blanks and tiles are placed, and the grid must be
    /// packed before showPlacedTiles assigns positions, because startTimuAnimation uses those
    /// positions as landing targets.
    /// </summary>
    private void createTiMu()
    {    
        m_bforbidAction = true;

        updateTitle();

        createTerms();
        placeBlanks();
        tryToPlaceTerms();
        optimizeGrid();
        showPlacedTiles();
        initTreasureSystem();

        StartCoroutine(startTimuAnimation());

        updateMoneyDisplay();
        debugInfoForGrid();
        CancelInvoke("OnTime");     // renew 再来一次时不叠加计时
        InvokeRepeating("OnTime", 0f, 1f);
    }

    /// <summary>
    /// True while the board is built, while tiles settle after a match, or once the level is done;
    /// OnGUI and WT_GM's paid helpers do nothing while it is set.
    /// </summary>
    public bool m_bforbidAction;
    int m_timeCounter = 0;
 

    /// <summary>
    /// The scene's Treasure object serves only as a template; each puzzle gets its own clone under
    /// the same parent, prepared with initPrize(2).
    /// </summary>
    private void initTreasureSystem()
    {
        GameObject treasureTemplate = GameObject.Find("Canvas/BG/treasurePanel/Treasure");
        if (m_treasure != null && m_treasure.transform.parent == treasureTemplate.transform.parent)
        {
            Destroy(m_treasure);    // renew 时去掉上一题留在宝物面板上的宝物（绑过字块的随字块销毁，领走的飞完自毁）
        }
        m_treasure = Instantiate(treasureTemplate);
        m_treasure.transform.localPosition = treasureTemplate.transform.localPosition;
        m_treasure.transform.SetParent(treasureTemplate.transform.parent);
        m_treasure.transform.localScale = new Vector3(1, 1, 1);

        m_treasure.GetComponent<Treasure>().initPrize(2);
    }

    /// <summary>
    /// Picks among all tiles currently in m_grid, which must hold at least one.
    /// </summary>
    private GameObject getRandomUnFinshTile()
    {
        List<GameObject> validList = new List<GameObject>();
        for (int x = 0; x < GRID_LEN; x++)
        {
            for (int y = 0; y < GRID_LEN; y++)
            {
                if (m_grid[y, x] != null)
                {
                    validList.Add(m_grid[y, x]);
                }
            }
        }
        int rIndex = Random.Range(0, validList.Count);
        return validList[rIndex];
    }

    private void OnTime()
    {
        m_timeCounter++;
    }

    void emptyHandler()
    {
        
    }

    /// <summary>
    /// Each tile is lifted 2000 units and tweened back, the n-th taking n * 0.05 + 0.5 s, so tiles
    /// land column by column. The wait of (num + 1) * 0.05 + 0.5 s outlasts the slowest tween by
    /// 0.05 s: with 20 tiles that is 1.5 s against 1.55 s.
    /// </summary>
    private IEnumerator startTimuAnimation()
    {
        float timeDelay = 0.05f;

        int num = 0;
        for (int x = 0; x < GRID_LEN; x++)
        {
            for (int y = 0; y < GRID_LEN; y++)
            {
                if (m_grid[y, x] != null)
                {
                    num++;
                    Vector3 pos = m_grid[y, x].transform.localPosition;
                    m_grid[y, x].transform.localPosition = pos + new Vector3(0, 2000, 0);
                    m_grid[y, x].transform.DOLocalMove(pos, num* timeDelay + 0.5f);
                }
            }
        }
        yield return new WaitForSeconds((num + 1) * timeDelay + 0.5f);

        // On the level equal to g_cyscEnableNum, the treasure binds to a random tile and input
        // stays blocked for another 0.5 s.
        if(UserData.g_cyscEnableNum == UserData.g_currPassInfo.passNum)
        {
            m_treasure.GetComponent<Treasure>().startBindToObject(getRandomUnFinshTile(), 0.2f, 0.2f);
            yield return new WaitForSeconds(0.5f);
        }

        m_bforbidAction = false;
    }

    /// <summary>
    /// Here i and lineIndex run over columns and j over rows. Non-empty columns are copied side by
    /// side into newGrid in their original order, then written back shifted right by half the spare
    /// columns. With 5 non-empty columns, for example, offset = (8 - 5) / 2 = 1, so they occupy
    /// columns 1 to 5. Rows are unchanged.
    /// </summary>
    private void optimizeGrid()
    {
        GameObject[,] newGrid = new GameObject[GRID_LEN, GRID_LEN];
        for (int x = 0; x < GRID_LEN; x++)
        {
            for (int y = 0; y < GRID_LEN; y++)
            {
                newGrid[y, x] = null;
            }
        }

        //移除全空行，保留行首集中
        int lineIndex = 0;
        for (int i = 0; i < GRID_LEN; i++)
        {
            bool bEmpty = true;
            for (int j = 0; j < GRID_LEN; j++)
            {
                if (m_grid[j, i] != null)
                {
                    newGrid[j, lineIndex] = m_grid[j, i];
                    bEmpty = false;
                }
            }
            if (bEmpty == false)
            {
                lineIndex++;
            }
        }

        int lineNum = lineIndex;

        int offset = (GRID_LEN - lineNum) / 2;

        //清理grid
        for (int x = 0; x < GRID_LEN; x++)
        {
            for (int y = 0; y < GRID_LEN; y++)
            {
                m_grid[y,x] = null;
            }
        }

        //重新赋值grid
        for (int y = 0; y < lineNum; y++)
        {
            for (int x = 0; x < GRID_LEN; x++)
            {
                if(newGrid[x,y] != null)
                {
                    m_grid[x, y + offset] = newGrid[x, y];
                }
            }
        }
    }

    /// <summary>
    /// Mouse-down starts a drag and snapshots the scan orders. Each throttled drag sample rebuilds
    /// the selection from scratch between the start point and the current point, and mouse-up
    /// submits it through checkTerm.
    /// </summary>
    void OnGUI()
    {
        if(m_bforbidAction)
        {
            return;
        }

        if (Event.current.type == EventType.MouseDown)
        {
            touchFirst = Event.current.mousePosition;
            initAllTileList();
            m_selectTileNum = 0;
        }

        if (Event.current.type == EventType.MouseDrag)
        {
            Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
            timer = timer + Time.deltaTime;
            if (timer > offsetTime)
            {
                timer = 0;

                for (int i = 0; i < m_selectdTileList.Count; i++)
                {
                    m_selectdTileList[i].GetComponent<Tile>().unSelected();
                }
                m_selectdTileList.Clear();

                touchSecond = Event.current.mousePosition;

                // result points from the current point back to the start: rx > 0 means the finger
                // moved left and ry < 0 means it moved down the screen, which picks the list
                // walking that way.
                Vector2 result = touchFirst - touchSecond;
                float rx = result.x;
                float ry = result.y;

                bool bHor = true;
                if (Mathf.Abs(ry) > Mathf.Abs(rx))
                {
                    bHor = false;
                }

                List<GameObject> allList;
                if(bHor)
                {
                    if(rx > 0)
                    {
                        allList = m_allTileList_right2left;
                    }
                    else
                    {
                        allList = m_allTileList_left2right;
                    }
                }
                else
                {
                    if(ry < 0)
                    {
                        allList = m_allTileList_top2bottom;
                    }
                    else
                    {
                        allList = m_allTileList_bottom2top;
                    }
                }

                for (int i = 0; i < allList.Count; i++)
                {
                    if (allList[i].activeSelf == false) //有可能是上一轮的已经移走的tile
                    {
                        continue;
                    }
                    float miniX = RectTransformUtility.WorldToScreenPoint(cam, allList[i].transform.position).x - cardWidth / 2;
                    float maxX = RectTransformUtility.WorldToScreenPoint(cam, allList[i].transform.position).x + cardWidth / 2;

                    // Event.mousePosition has its origin at the top-left, so the tile centre's
                    // screen y is flipped with Screen.height before comparing.
                    float miniY = Screen.height - RectTransformUtility.WorldToScreenPoint(cam, allList[i].transform.position).y - cardHeight / 2;
                    float maxY = Screen.height - RectTransformUtility.WorldToScreenPoint(cam, allList[i].transform.position).y + cardHeight / 2;
                    if (bHor)
                    {
                        // Locking y to the start keeps the selection in the starting row: a tile
                        // is taken when its hit box overlaps the span between the two x values and
                        // contains the start y. Vertical drags below do the same with x.
                        touchSecond.y = touchFirst.y;
                        if (rx > 0)
                        {
                            if (touchFirst.x > miniX && touchSecond.x < maxX
                            && touchSecond.y > miniY && touchSecond.y < maxY && allList[i].GetComponent<Tile>().m_bSelected == false)
                            {
                                allList[i].GetComponent<Tile>().setSelected();
                                addToSelectedList(allList[i]);
                            }
                            
                        }
                        else
                        {
                            if (touchFirst.x < maxX && touchSecond.x > miniX 
                            && touchSecond.y > miniY && touchSecond.y < maxY && allList[i].GetComponent<Tile>().m_bSelected == false)
                            {
                                allList[i].GetComponent<Tile>().setSelected();
                                addToSelectedList(allList[i]);
                            }
                        }
                    }
                    else
                    {
                        touchSecond.x = touchFirst.x;
                        if (ry > 0)
                        {
                            if (touchFirst.y > miniY && touchSecond.y < maxY
                            && touchSecond.x > miniX && touchSecond.x < maxX && allList[i].GetComponent<Tile>().m_bSelected == false)
                            {
                                allList[i].GetComponent<Tile>().setSelected();
                                addToSelectedList(allList[i]);
                            }
                        }
                        else
                        {
                            if (touchFirst.y < maxY && touchSecond.y > miniY
                            && touchSecond.x > miniX && touchSecond.x < maxX && allList[i].GetComponent<Tile>().m_bSelected == false)
                            {
                                allList[i].GetComponent<Tile>().setSelected();
                                addToSelectedList(allList[i]);
                            }
                        }
                    }

                }
            }

            if (m_selectdTileList.Count != m_selectTileNum) //1次移动只播放1次音频
            {
                m_selectTileNum = m_selectdTileList.Count;
                Global.g_playSound("click");
            }
        }
        else if (Event.current.type == EventType.MouseUp)
        {
            checkTerm();
        }
    }

    /// <summary>
    /// Marks the first tile of the first unfinished term, which is the tile checkTerm requires a
    /// drag to start from.
    /// </summary>
    public void tip()
    {
        for (int i = 0; i < m_terms.Count; i++)
        {
            if(m_terms[i].m_bfinish == false)
            {
                m_terms[i].m_tileList[0].GetComponent<Tile>().setTipStauts();
                break;
            }
        }
    }
}
