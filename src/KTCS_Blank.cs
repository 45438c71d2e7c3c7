/*
 * One answer cell for GM_KTCS or GM_TELREVAN: it holds the expected character, whether it is
 * punctuation or already finished, and which KTCS_Block, if any, fills it. Tapping a cell empties
 * it and asks the scene's game manager to focus it; binding a block shows its character and makes
 * the manager recheck the whole answer. The manager is found on the Canvas, picked by
 * UserData.g_currPassInfo.gameName.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class KTCS_Blank : MonoBehaviour
{
    /// <summary>
    /// Non-null only while a block fills this cell; GM_KTCS uses it to tell empty cells from filled
    /// ones.
    /// </summary>
    public KTCS_Block m_block;
    public string m_txt;
    /// <summary>
    /// Stays SYMBOL until init classifies the character.
    /// </summary>
    public BLANK_TYPE m_type = BLANK_TYPE.SYMBOL;
    public bool m_sel = false; //是否被选中

    public int m_posX = 0; //横坐标
    public int m_posY = 0; //纵坐标
    public bool m_bOK = false; //已经完成的状态

    public enum BLANK_TYPE {
        SYMBOL, //标点符号
        TXT, //文字
    }

	void Start(){
		
	}
	
	void Update(){
		
	}

    private bool bIsSymobl(string txt)
    {
        if ((txt == "。") || (txt == "！") || (txt == "？")
            || (txt == "，") || (txt == "；"))
        {
            return true;
        }
        return false;
    }

    public void init(string txt) {
        m_txt = txt;
        // Punctuation is shown at once and counts as finished; letters start blank and pop in with
        // a random 0.3 to 1.2 second scale tween.
        if(bIsSymobl(m_txt)) {
            m_bOK = true;
            m_type = BLANK_TYPE.SYMBOL;
            gameObject.transform.Find("Text").GetComponent<Text>().text = m_txt;
            gameObject.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/blank_empty");
        } else {
            m_bOK = false;
            m_type = BLANK_TYPE.TXT;
            gameObject.transform.Find("Text").GetComponent<Text>().text = "";
            gameObject.transform.localScale = Vector3.zero;
            gameObject.transform.DOScale(Vector3.one, 0.2f + UnityEngine.Random.Range(0.1f, 1.0f));
        }
        // Refreshes the focus marker from m_sel, which is still false for a new cell.
        setSelectStatus(m_sel);
    }

    //设置选中状态
    public void setSelectStatus(bool sele) {
        m_sel = sele;
        gameObject.transform.Find("focus").gameObject.SetActive(m_sel);
    }

    //设置为已完成
    public void setOK() {
        m_bOK = true;
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_txt;
        gameObject.transform.Find("Text").GetComponent<Text>().color = Color.yellow;
        gameObject.transform.Find("Text").GetComponent<Text>().fontStyle = FontStyle.Bold;

    }

    //当点击选择的时候
    public void OnClick() {
        // Punctuation and finished cells ignore taps; any other tap first returns its block, so
        // clicking a filled cell clears it.
        if(m_type == BLANK_TYPE.SYMBOL) {
            return;
        }

        if(m_bOK) {
            return;
        }

        if(m_block) {
            unbindBlock();
        }

        //如果是看图猜字
        if(UserData.g_currPassInfo.gameName == "KTCS") {
            GameObject.Find("Canvas").GetComponent<GM_KTCS>().setFocusBlank(this);
        } else if(UserData.g_currPassInfo.gameName == "TELREVAN") {
            GameObject.Find("Canvas").GetComponent<GM_TELREVAN>().setFocusBlank(this);
        }
        Global.g_playSound("click");
    }

    //解绑
    public void unbindBlock() {
        if(m_block == null) {
            return;
        }
        // Reactivates the block so it reappears among the choices, then clears the cell; no answer
        // check runs here.
        m_block.gameObject.SetActive(true);
        gameObject.transform.Find("Text").GetComponent<Text>().text = "";
        m_block = null;
        //如果是解绑的话就不用去检查是否完成
    }

    public void bindBlock(KTCS_Block block) {
        m_block = block;
        gameObject.transform.Find("Text").GetComponent<Text>().text = block.m_str;
        // Every bind triggers a full check of the answer in the active game manager.
        if(UserData.g_currPassInfo.gameName == "KTCS") {
            GameObject.Find("Canvas").GetComponent<GM_KTCS>().checkFillResult();
        } else if(UserData.g_currPassInfo.gameName == "TELREVAN") {
            GameObject.Find("Canvas").GetComponent<GM_TELREVAN>().checkFillResult();
        }
    }

    public bool checkFill() {
        // Compares the shown text, not m_block, so a revealed cell with no block also passes.
        if(m_txt == gameObject.transform.Find("Text").GetComponent<Text>().text) {
            return true;
        }

        return false;
    }
}
