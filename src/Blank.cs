/*
 * Holds one answer cell of a poem board. init either shows a punctuation mark directly or places a
 * Block child named "block" under the cell. setStatus switches a cell between showing its own
 * character (OK) and showing that child (OPTION). checkBlankAndBlock turns a cell OK when the
 * child's text matches. The two handle methods run a special Block's effect, then reset the block
 * to normal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class Blank : MonoBehaviour {
  /// 方块类型：符号，可填
  public enum BLANK_TYPE {
    SYMBOL,
    TXT,
  }

  /// 方块状态：初始，选择中
  public enum BLANK_STATE {
    OK,
    OPTION,
  }

  public string m_txt;
  public BLANK_TYPE m_type;
  public BLANK_STATE m_status;

  public int m_posX;
  public int m_posY;

	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}

  // 是否是符号
  bool bIsSymobl(string txt) {
    // Unlike the grid mode's check, '|' is not treated as a symbol here.
    if(txt == "。" || txt == "！" || txt == "？" || txt == "，" || txt == "；") {
      return true;
    }

    return false;
  }

  public void init(string txt, int posX, int posY) {
    m_txt = txt;
    m_posX = posX;
    m_posY = posY;

    // Punctuation starts OK with its text visible and the empty-cell sprite.
    if(bIsSymobl(m_txt)) {
      m_type = BLANK_TYPE.SYMBOL;
      m_status = BLANK_STATE.OK;

      gameObject.transform.Find("Text").GetComponent<Text>().text = m_txt;
      gameObject.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/blank_empty");
    } else {
      // Every other character gets a Block child renamed "block" at the cell centre; setStatus and
      // checkBlankAndBlock look it up by that name.
      GameObject prefab = Resources.Load("prefabs/scpp/Block") as GameObject;
      GameObject clone = Instantiate(prefab);

      clone.transform.parent = gameObject.transform;
      clone.transform.localScale = Vector3.one;
      clone.name = "block";
      clone.transform.localPosition = Vector3.zero;
      clone.transform.GetComponent<Block>().initByTxt(m_txt);

      // 设置
      m_type = BLANK_TYPE.TXT;
      m_status = BLANK_STATE.OPTION;

      gameObject.transform.Find("Text").GetComponent<Text>().text = "";
      setStatus(BLANK_STATE.OPTION);
    }
  }

  public void setStatus(BLANK_STATE status) {
    // Symbol cells have no "block" child, and this return keeps setStatus from looking one up.
    if(m_type == BLANK_TYPE.SYMBOL) {
      return;
    }

    m_status = status;
    
    if(m_status == BLANK_STATE.OK) {
      // 显示给定字体
      gameObject.transform.Find("Text").GetComponent<Text>().text = m_txt;
      gameObject.transform.Find("block").gameObject.SetActive(false);
    } else if(m_status == BLANK_STATE.OPTION) {
      // 隐藏给定字体
      gameObject.transform.Find("Text").GetComponent<Text>().text = "";
      gameObject.transform.Find("block").gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Reparents a tile into this cell and centres it; null is ignored.
  /// </summary>
  void setBlock(GameObject obj) {
    if(obj != null) {
      obj.transform.SetParent(gameObject.transform);
      obj.transform.localPosition = Vector3.zero;
    }
  }

  /// 检查blank是否填写
  public bool checkBlankAndBlock() {
    // OK covers punctuation and cells already solved.
    if(m_status == BLANK_STATE.OK) {
      // 符号
      return true;
    }

    // 填写
    gameObject.transform.Find("Text").GetComponent<Text>().text = "";
    // The cell text is cleared before checking. A match calls setStatus(OK), which writes the text
    // back and hides the child.
    Transform blockTrans = gameObject.transform.Find("block");
    // Without a "block" child, nothing has been placed, so the cell is unsolved.
    if(blockTrans == null) {
      return false;
    }

    if(blockTrans.Find("Text").GetComponent<Text>().text == m_txt) {
      setStatus(BLANK_STATE.OK);
      return true;
    }
    
    return false;
  }

  /// 交叉处理
  public void handleCrossEffect(Block block, Vector3 pos) {
    // Horizontal plays effect flag 0, vertical plays flag 1, and cross plays both at the same
    // point.
    if(block.m_type == Block.BLOCK_TYPE.TYPE_HOR) {
      // 横向
      Effect.createHSJL_Cross_Ef(pos, 0);
    } else if(block.m_type == Block.BLOCK_TYPE.TYPE_VER) {
      // 纵向
      Effect.createHSJL_Cross_Ef(pos, 1);
    } else if(block.m_type == Block.BLOCK_TYPE.TYPE_CROSS) {
      // 交叉
      Effect.createHSJL_Cross_Ef(pos, 0);
      Effect.createHSJL_Cross_Ef(pos, 1);
    }

    // The sound plays for every type, and the block is then reset to normal, so the effect fires
    // once.
    Global.g_playSound("cross");

    // 更改状态
    block.setBlockType(Block.BLOCK_TYPE.TYPE_NORMAL);
  }

  /// 飞花处理
  public List<GameObject> handleFeiHuaEffect(Block block, Vector3 pos) {
    List<GameObject> mayBeEffectedBlankList = new List<GameObject>();
    // Only HUA blocks act; any other type gets an empty list and no effect.
    if(block.m_type != Block.BLOCK_TYPE.TYPE_HUA) {
      return mayBeEffectedBlankList;
    }

    // 选项里的随机5个
    List<GameObject> optionBlockList = UserData.g_currTimu.getOptionBlockList();

    int[] optionBlockIdArr = new int[optionBlockList.Count];    

    for (int i = 0; i < optionBlockList.Count; i++) {
      optionBlockIdArr[i] = i;
    }

    Global.g_randomArr(ref optionBlockIdArr, optionBlockList.Count);

    // Takes up to 5 distinct options from the shuffled order, so 3 options give 3 targets.
    int effectNum = 5;
    if(optionBlockList.Count < 5) {
      effectNum = optionBlockList.Count;
    }

    for (int i = 0; i < effectNum; i++) {
      // The list holds each chosen block's parent, the cell that contains it, for the caller to
      // act on.
      mayBeEffectedBlankList.Add(optionBlockList[optionBlockIdArr[i]].transform.parent.gameObject);
    }

    // 效果
    GameObject feihuaEf = GameObject.Find("Canvas/ef_container/ef_feihua");
    // Moves the shared particle effect to pos but keeps the effect's own z.
    feihuaEf.transform.position = new Vector3(pos.x, pos.y, feihuaEf.transform.position.z);
    feihuaEf.GetComponent<ParticleSystem>().Play();

    // 飞花
    GameObject magicPrefab = block.transform.Find("magicImg").gameObject;
    Transform container = GameObject.Find("Canvas/ef_container").transform;
    
    for(int i = 0; i < mayBeEffectedBlankList.Count; i++) {
      // One copy of magicImg per target: it rocks back and forth every 0.2 s, flies to its target
      // in 0.8 s, then is destroyed.
      GameObject magic = GameObject.Instantiate(magicPrefab, magicPrefab.transform.position, Quaternion.Euler(0f, 0f, 0f), container);

      magic.transform.DOLocalRotate(new Vector3(0, 0, 270), 0.2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
      magic.transform.DOMove(mayBeEffectedBlankList[i].transform.position, 0.8f).OnComplete(delegate { 
        GameObject.Destroy(magic);
      });
    }

    Global.g_playSound("cross");

    // 更改状态
    block.setBlockType(Block.BLOCK_TYPE.TYPE_NORMAL);

    return mayBeEffectedBlankList;
  }
}
