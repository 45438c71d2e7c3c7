/*
 * Builds and runs one level of the grid poem-finding mode. createTimu picks a puzzle row from the
 * level number and lays the answer out as rows of KTCS_Blank cells. It then chooses which cells
 * start filled and a tile grid size, fills the option area with shuffled KTCS_Block tiles, and
 * focuses the first empty cell. The focus, check, restart and hint methods all walk m_blankList
 * (non-punctuation cells) and m_blockList (tiles). A correct checkFillResult plays success effects
 * and, after 3 s, opens TELREVAN_FinishDLG, which reads m_timuData back from this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;


public class GM_TELREVAN : MonoBehaviour {
  /// <summary>
  /// The cell a hint fills next; change it through setFocusBlank so the previous cell loses its
  /// highlight.
  /// </summary>
  public KTCS_Blank m_currFocusBlank;

  private List<GameObject> m_blankList = new List<GameObject>();
  private List<GameObject> m_blockList = new List<GameObject>();
  /// <summary>
  /// TELREVAN_FinishDLG reads poemid from this, so it must be filled before that dialog opens.
  /// </summary>
  public RAW_TELREVAN_TIMU_DATA m_timuData;

	// Use this for initialization
	void Start () {
    // 创建题目
    createTimu();

    // 更新顶部信息
    updateInfoDisplay();

    if(UserData.g_currPassInfo.passNum == 1) {
      Invoke("showHelp", 1.5f);
    }

    Global.g_playSound2("telrevan_start");

    Global.g_playBGMusic("niaojiao");
  }

  void showHelp() {
    CommonUI.showMessageBoxSure("在下方的宫格里寻找诗句。题目大多来自《中国诗词大会》。", Global.noHandle);
  }
	
	// 展示顶部信息
  public void updateInfoDisplay() {
    // 关卡名
    GameObject.Find("Canvas/BG/topPanel/userInfoRect/passNum").GetComponent<Text>().text = string.Format("偶得佳句   第{0}关", UserData.g_currPassInfo.passNum);
    // 金币
    GameObject.Find("Canvas/BG/topPanel/userInfoRect/jinbi/Text").GetComponent<Text>().text = UserData.g_money.ToString();
  }

  public KTCS_Blank getCurrFocusBlank() {
    return m_currFocusBlank;
  }
	
	// Update is called once per frame
	void Update () {
		
	}

  // 创建题目
  void createTimu() {
    int timuID = 0;
    int missBlankNum = 0;
    
    // Odd levels map to ids from 1001 and even levels to ids from 2001: level 1 gives 1001, level
    // 3 gives 1002, level 2 gives 2001, level 4 gives 2002.
    if(UserData.g_currPassInfo.passNum % 2 == 1) {
      // 1001~1200
      timuID = 1000 + UserData.g_currPassInfo.passNum / 2 + 1;
    } else if(UserData.g_currPassInfo.passNum % 2 == 0) {
      // 2001~2200
      timuID = 2000 + UserData.g_currPassInfo.passNum / 2;
    }

    m_timuData = DBHandler.getTELREVANTimu(timuID);

    string[] line = m_timuData.answer.Split('|');

    // 创建空格
    GameObject prefab = Resources.Load("prefabs/ktcs/ktcs_blank") as GameObject;
    // The pitch is the prefab width plus 10, and it spaces both the cells and the tiles.
    int width = (int)prefab.transform.GetComponent<RectTransform>().rect.width + 10;

    // Centres the cells on the first line. With pitch 110 and 7 characters, initX = -110 × (3.5 −
    // 0.5) = -330, so cells run from -330 to 330. With two or more lines the length counts one
    // less, giving -275.
    int initX = (int)(0 - width * ((float)line[0].Length / 2 - 0.5f));
    if(line.Length >= 2) {
      initX = (int)(0 - width * ((float)(line[0].Length - 1) / 2 - 0.5f));
    }
    int initY = 50;
    int maxLenNum = 0;

    for (int i = 0; i < line.Length; i++) {
      if(line.Length == 0) {
        continue;
      }
      
      if(line[i].Length > maxLenNum) {
        maxLenNum = line[i].Length;
      }

      for (int j = 0; j < line[i].Length; j++) {
        char item = line[i][j];
        string txt = item.ToString();
        GameObject clone = Instantiate(prefab);

        clone.transform.parent = GameObject.Find("Canvas/BG/timuPanel/blankRect").transform;
        clone.transform.localScale = Vector3.one;
        clone.name = string.Format("blank{0}{1}", i, j);
        // Each '|'-separated part of the answer is one row. Rows step down one pitch from y = 50,
        // and every row starts at the same initX.
        clone.transform.localPosition = new Vector3(initX + width * j, initY - i * width, 0);

        clone.transform.GetComponent<KTCS_Blank>().init(txt);

        // Punctuation cells are still created but kept out of m_blankList, so focus, checking,
        // hints and restart never see them.
        if(clone.GetComponent<KTCS_Blank>().m_type != KTCS_Blank.BLANK_TYPE.SYMBOL) {
          m_blankList.Add(clone);
        }
      }
    }

    int row = 0;
    int col = 0;

    // 标题
    if(m_timuData.id > 1000 && m_timuData.id < 2000) {
      /// 仿真模式
      missBlankNum = 0;

      // Ids 1001–1999 have no pre-filled cells. They use a 3 × 3 tile grid, or 4 × 3 when the
      // longest line has more than 5 characters.
      if(maxLenNum <= 5) {
        row = 3;
      } else {
        row = 4;
      }
      col = 3;
    } else if(m_timuData.id > 2000 && m_timuData.id < 3000) {
      // 挖空模式 2001~2200
      if(line.Length == 1) {
        // Integer Random.Range excludes its upper bound, so one line gives 1–2 pre-filled cells
        // and two lines give 1–3; more lines keep 0.
        missBlankNum = Random.Range(1, 3);
      } else if(line.Length == 2) {
        missBlankNum = Random.Range(1, 4);
      }
      
      // Grid size follows how many cells the player must fill: 5 or fewer gives 3 × 3, 6–9 gives 4
      // × 3, and 10 or more gives 4 × 4.
      if(m_blankList.Count - missBlankNum <= 5) {
        /// 简单难度
        row = 3;
        col = 3;
      } else if(m_blankList.Count - missBlankNum >= 5 && m_blankList.Count - missBlankNum < 10) {
        /// 困难难度
        row = 4;
        col = 3;
      } else {
        row = 4;
        col = 4;
      }
    }

    /// 选项
    /// 随机挖空 m_bOK = true
    int[] blankIds = new int[m_blankList.Count];

    for (int j = 0; j < m_blankList.Count; j++) {
      blankIds[j] = j;
    }
    // A shuffled index order, so the first missBlankNum entries pick distinct random cells.
    Global.g_randomArr(ref blankIds, m_blankList.Count);

    for(int j = 0; j < missBlankNum; j++) {
      // checkFillResult skips these cells, and their characters are left out of the tiles.
      m_blankList[blankIds[j]].GetComponent<KTCS_Blank>().setOK();
    }

    /// 选项
    string blockStr = "";

    // Odd levels use the stored answer text followed by opt as the tile characters.
    if(UserData.g_currPassInfo.passNum % 2 == 1) {
      /// 仿真模式 问题描述 + 滚动数据
      blockStr = m_timuData.answer + m_timuData.opt;
    } else if(m_timuData.id > 2000 && m_timuData.id < 3000) {
      /// 挖空模式
      /// 没有挖空的字母
      /// 并且和添加练习数量
      for (int j = 0; j < m_blankList.Count; j++) {
        if(!m_blankList[j].GetComponent<KTCS_Blank>().m_bOK) {
          blockStr += m_blankList[j].GetComponent<KTCS_Blank>().m_txt;
        }
      }

      /// 随机答案 +
      int totalNeedCount = row * col - (m_blankList.Count - missBlankNum);
      
      // 随机答案
      string randomContent = DBHandler.getContentFromTimuByRowID(Random.Range(0, 529));
      int curCount = 0;

      foreach(char val in randomContent) {
        string curChar = val.ToString();

        if(!bIsSymobl(curChar)) {
          blockStr += curChar;
          curCount++;
        }

        if(curCount >= totalNeedCount) {
          break;
        }
      }
    }

    /// 合并
    int blockTxtCount = blockStr.Length;
    
    // 随机选项数组
    int[] randomBlockIds = new int[blockTxtCount];
    for (int j = 0; j < blockTxtCount; j++) {
      randomBlockIds[j] = j;
    }

    // Tile j shows blockStr[randomBlockIds[j]], so the characters land in shuffled positions.
    Global.g_randomArr(ref randomBlockIds, blockTxtCount);

    // 创建选择块
    initX = (int)(0 - width * ((float)row / 2 - 0.5f));
    initY = 100;

    for (int j = 0; j < blockStr.Length; j++) {
      GameObject obj = Resources.Load("prefabs/ktcs/ktcs_block") as GameObject;
      obj = Instantiate(obj);

      obj.transform.parent = GameObject.Find("Canvas/BG/timuPanel/optRect").transform;
      obj.transform.localScale = Vector3.one;
      obj.name = string.Format("block{0}", j);
      obj.transform.localPosition = new Vector3(initX + j % row * width, initY - j / row * width, 0);

      // 设置
      KTCS_Block curBlock = obj.transform.GetComponent<KTCS_Block>();
      char item = blockStr[randomBlockIds[j]];

      curBlock.initByTxt(item.ToString());

      // 记录
      m_blockList.Add(obj);
    }
    
    // 设置默认第一块选择为当前焦点
    setCurrFocusBlank();
  }

  // 是否是符号
  bool bIsSymobl(string txt) {
    // '|' counts as a symbol here too, so answer row separators never become filler.
    if(txt == "。" || txt == "！" || txt == "？" || txt == "，" || txt == "；" || txt == "|") {
      return true;
    }

    return false;
  }

  // 设置当前焦点
  public void setFocusBlank(KTCS_Blank blank) {
    if(m_currFocusBlank != null) {
      m_currFocusBlank.setSelectStatus(false);
    }
    
    m_currFocusBlank = blank;

    m_currFocusBlank.setSelectStatus(true);
  }

  // 焦点到下一个空白块
  public void setCurrFocusBlank() {
    // Focuses the first cell in creation order whose Text is empty; if none is empty, the focus is
    // left as it was.
    for (int i = 0; i < m_blankList.Count; i++) {
      if(m_blankList[i].transform.Find("Text").GetComponent<Text>().text == "") {
        setFocusBlank(m_blankList[i].GetComponent<KTCS_Blank>());
        return;
      }
    }
  }

  // 检查填写结果是否正确
  public bool checkFillResult() {
    // 填满检查
    for (int i = 0; i < m_blankList.Count; i++) {
      // Returns false without feedback while any cell the player must fill has no tile.
      if(!m_blankList[i].GetComponent<KTCS_Blank>().m_bOK && m_blankList[i].GetComponent<KTCS_Blank>().m_block == null) {
        return false;
      }
    }

    for (int i = 0; i < m_blankList.Count; i++) {
      if(!m_blankList[i].GetComponent<KTCS_Blank>().checkFill()) {
        for (int j = 0; j < m_blankList.Count; j++) {
          // DOKill(true) completes running tweens first, so repeated wrong checks do not stack
          // shakes.
          m_blankList[j].transform.DOKill(true);
          m_blankList[j].transform.DOShakeScale(1, 0.5f, 10, 90, true);
        }

        Global.g_playSound("alert");

        return false;
      }
    }

    Global.g_playSound2("cross");
    StartCoroutine(showFinishDLG());

    return true;
  }

  public IEnumerator setFinishState() {
    // Reads m_blankList[0], so at least one non-punctuation cell is needed.
    Effect.createHSJL_Cross_Ef(m_blankList[0].transform.position, 0);
    
    Global.g_playSound("bomb");

    yield return new WaitForSeconds(0.2f);

    for (int i = 0; i < m_blankList.Count; i++) {
      Effect.createBoxSuccess_Ef(m_blankList[i].transform.position);

      m_blankList[i].GetComponent<KTCS_Blank>().setOK();
      m_blankList[i].transform.DORewind();
      m_blankList[i].transform.DOShakeScale(0.3f, 1f, 10, 90, true);
    }
  }

  IEnumerator showFinishDLG() {
    StartCoroutine(setFinishState());
    
    // Waits 3 s for the effects, then the dialog scales up from zero over 0.3 s.
    yield return new WaitForSeconds(3);
    GameObject dlg = Global.g_createPrefabWnd("telrevan/FINISH_DLG");

    // Awards progress and reads m_timuData from this component.
    dlg.GetComponent<TELREVAN_FinishDLG>().displayInfo();
    dlg.transform.localScale = Vector3.zero;
    dlg.transform.DOScale(Vector3.one, 0.3f);
  }

  public void onReturn() {
    Global.g_playSound("btn_click");
    SceneManager.LoadScene("SelectLevel");
  }
  
  public void restart() {
    for (int i = 0; i < m_blankList.Count; i++) {
      if(m_blankList[i].GetComponent<KTCS_Blank>().m_block != null) {
        m_blankList[i].GetComponent<KTCS_Blank>().unbindBlock();
      }
    }

    // Runs after every placed tile is unbound, so focus lands on the first cell.
    setCurrFocusBlank();
    
    Global.g_playSound("click");
  }
  
  public void OnMoneyBtn() {
    Global.g_createPrefabWnd("moneyWindow");
  }

  /// 提示使用金币
  public void OnTip()
  {
    // A hint costs 5 coins and is refused with a message when the balance would go negative.
    int money = 5;

    if (UserData.g_money - money < 0)
    {
      Global.g_playSound("alert");
      CommonUI.showMessageBoxSure("金钱不够了~", Global.noHandle);
      return;
    }

    // Clicks the first tile still in the grid (placed tiles are inactive) whose character matches
    // the focused cell, as a tap would. The coins are charged whether or not a tile matched.
    string dstTxt = m_currFocusBlank.m_txt;
    for(int i = 0; i < m_blockList.Count; i++)
    {
      if(m_blockList[i].activeSelf && m_blockList[i].GetComponent<KTCS_Block>().m_str == dstTxt)
      {
        m_blockList[i].GetComponent<KTCS_Block>().OnClick();
        break;
      }
    }

    costMoney(money);
  }

  void costMoney(int money)
  {
    Global.g_playSound("money");

    // Saves the balance at once and refreshes the top bar's coin count.
    UserData.g_money -= money;

    UserData.saveMoney();

    updateInfoDisplay();
  }
}
