/*
 * A tappable tile holding one text value. initByTxt sets the label, restores the default sprite,
 * clears the bound blank and selection, and pops the tile in. OnClick picks the game manager from
 * the current pass's game name and asks it for the focused blank. If that blank is empty, a copy
 * of the label flies to it while the tile hides; on landing the tile is bound there and focus
 * moves on.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class KTCS_Block : MonoBehaviour {

    public string m_str;

    private KTCS_Blank m_blank;
    private bool m_selStatus;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void initByTxt(string txt)
    {
        m_str = txt;
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_str;
        this.gameObject.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ktcs/ktcs_block");
        m_blank = null;
        m_selStatus = false;
        gameObject.transform.localScale = new Vector3(0, 0, 0);
        // Scales up from zero over 0.2 plus a random 0.1 to 1 seconds (0.3 to 1.2 in all), so a
        // row of tiles appears staggered.
        gameObject.transform.DOScale(new Vector3(1, 1, 1), 0.2f+UnityEngine.Random.Range(0.1f,1));
    }

    public void OnClick()
    {
        KTCS_Blank blank = null;
        if (UserData.g_currPassInfo.gameName == "KTCS")
        {
            blank = GameObject.Find("Canvas").GetComponent<GM_KTCS>().getCurrFocusBlank();
        }
        else if (UserData.g_currPassInfo.gameName == "TELREVAN")
        {
            blank = GameObject.Find("Canvas").GetComponent<GM_TELREVAN>().getCurrFocusBlank();
        }

        // Only an empty blank takes a tile; clicking while the focused blank is filled just plays
        // the click sound.
        if (blank.m_block == null)
        {
            GameObject origObj = this.gameObject.transform.Find("Text").gameObject;
            var ziObj = GameObject.Instantiate(origObj);
            // The flying copy sits under blankRect as the last sibling so it draws above the other
            // tiles.
            ziObj.transform.parent = GameObject.Find("Canvas/BG/timuPanel/blankRect").transform;
            ziObj.transform.SetAsLastSibling();
            ziObj.transform.localScale = Vector3.one;
            // World position, so the copy starts exactly over the original label.
            ziObj.transform.position = origObj.transform.position;
            Vector3 target = blank.transform.position;
            this.gameObject.SetActive(false);
            ziObj.transform.DOMove(target, 0.1f).OnComplete(() => {
                GameObject.Destroy(ziObj);
                if (blank.m_block != null)
                {
                    // 飞行中又点了别的字块，它先落进了这一格：这个字块回到宫格
                    this.gameObject.SetActive(true);
                    return;
                }
                // Binding and moving focus wait until the 0.1 second flight ends.
                blank.bindBlock(this);
                if (UserData.g_currPassInfo.gameName == "KTCS")
                {
                    GameObject.Find("Canvas").GetComponent<GM_KTCS>().setCurrFocusBlank();
                }
                else if (UserData.g_currPassInfo.gameName == "TELREVAN")
                {
                    GameObject.Find("Canvas").GetComponent<GM_TELREVAN>().setCurrFocusBlank();
                }
            });
        }

        Global.g_playSound("click");
    }

    public void setSelectStatus(bool sele)
    {
        // True shows the selected sprite; false restores the default sprite used by initByTxt.
        m_selStatus = sele;
        if (m_selStatus)
        {
            this.gameObject.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ktcs_block_sel");
        }
        else
        {
            this.gameObject.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ktcs/ktcs_block");
        }
    }
}
