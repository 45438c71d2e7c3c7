/*
 * A character tile that stores its text and type, swaps its background sprite to show whether it
 * is selected, and shows a spinning marker for every type except normal. A click flips the
 * selection and then adds the tile to, or removes it from, the selected list of
 * UserData.g_currTimu.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Block : MonoBehaviour
{
    public enum BLOCK_TYPE
    {
        TYPE_NORMAL,
        TYPE_HOR,
        TYPE_VER,
        TYPE_CROSS,
        TYPE_HUA
    }

    public enum SEL_STATUS
    {
        SEL_YES,
        SEL_NO
    }

    public string m_str;
    public BLOCK_TYPE m_type;
    public SEL_STATUS m_selStatus = SEL_STATUS.SEL_NO;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Every call reloads the sprite from Resources, so the image always matches m_selStatus, and
    /// any status other than SEL_NO shows the selected sprite.
    /// </summary>
    public void setSelStatus(SEL_STATUS st)
    {
        m_selStatus = st;
        if (m_selStatus == SEL_STATUS.SEL_NO)
            gameObject.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/block");
        else
            gameObject.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/block_seleted");
    }

    public void initByTxt(string txt)
    {
        m_str = txt;
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_str;
        // Setting new text always leaves the tile unselected.
        setSelStatus(SEL_STATUS.SEL_NO);
    }

    public void setBlockType(BLOCK_TYPE t)
    {
        m_type = t;
        // A spin left from an earlier type is stopped first.
        gameObject.transform.Find("magicImg").DOKill();

        if (m_type == BLOCK_TYPE.TYPE_NORMAL)
        {
            gameObject.transform.Find("magicImg").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/block");
            gameObject.transform.Find("magicImg").gameObject.SetActive(false);
            // Normal tiles hide the marker and return early, so no rotation tween is started for
            // them.
            return;
        }
        else if(m_type == BLOCK_TYPE.TYPE_HOR)
        {
            gameObject.transform.Find("magicImg").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/hor_type");
        }
        else if(m_type == BLOCK_TYPE.TYPE_VER)
        {
            gameObject.transform.Find("magicImg").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/ver_type");
        }
        else if(m_type == BLOCK_TYPE.TYPE_CROSS)
        {
            gameObject.transform.Find("magicImg").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/cross_type");
        }
        else if(m_type == BLOCK_TYPE.TYPE_HUA)
        {
            gameObject.transform.Find("magicImg").GetComponent<Image>().sprite = Resources.Load<Sprite>("pic/hua_type");
        }

        gameObject.transform.Find("magicImg").gameObject.SetActive(true);
        // Turns the marker 270 degrees each second and adds to the angle on every loop; -1 loops
        // makes it spin without end.
        gameObject.transform.Find("magicImg").DOLocalRotate(new Vector3(0, 0, 270), 1.0f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }

    public void OnClick()
    {
        selecteStatusChange();

        // The status is read after the toggle, so a tile that has just become selected is added
        // and one that has just become unselected is removed.
        if (m_selStatus == SEL_STATUS.SEL_YES)
            UserData.g_currTimu.addToSelectedBlockList(this);
        else
            UserData.g_currTimu.removeFromSelectedBlockList(this);
    }

    public void selecteStatusChange()
    {
        if (m_selStatus == SEL_STATUS.SEL_NO)
            m_selStatus = SEL_STATUS.SEL_YES;
        else
            m_selStatus = SEL_STATUS.SEL_NO;

        setSelStatus(m_selStatus);
    }
}
