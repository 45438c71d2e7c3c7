/*
 * Builds the book picker's two-column grid of five poem collections, filling each card with total
 * and finished counts from DBHandler and UserDBHandler, and switches to the keyword panel or back
 * to the start scene. Start builds the grid once, and the card template must already sit inside
 * the scroll view's Content.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectBookWin : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        showPoemGatherListInfo();
    }

    // Update is called once per frame
    void Update()
    {

    }

    // 显示诗词集合列表
    public void showPoemGatherListInfo()
    {
        int allnum = 5;

        int spaceX = 300;
        int spaceY = 350;

        // Content height is rows times spaceY. With five items, 5/2 is 2 by integer division, so
        // 2*350+350 = 1050, which is enough for three rows of two.
        gameObject.transform.Find("rect/bottom_Panel/ScrollViewVertical/Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(702, (allnum / 2) * spaceY + spaceY);

        Vector3 start_pos = new Vector3(-150, -50, 0);

        GameObject cardTemplate = gameObject.transform.Find("rect/bottom_Panel/ScrollViewVertical/Viewport/Content/prizeListItem").gameObject;

        string[] gatherNameArray = new string[] { "启蒙", "成长", "名家名篇", "唐诗精选", "宋词精选" };
        for(int i=0; i < gatherNameArray.Length; ++i)
        {
            GATHER_ITEM item = default(GATHER_ITEM);
            item.gather_index = i+ 1;
            item.usedSelectKeyword = true;
            item.allTimu = DBHandler.getSHSBGatherNum(item.gather_index);
            item.finishedTimu = UserDBHandler.getFinishedSHSBGatherNum(item.gather_index);
            item.name = gatherNameArray[i];
            item.picName = string.Format("pic/gatherPic{0}", item.gather_index);
            {
                // Each card is a clone of the template under the same parent, so it scrolls with
                // Content.
                GameObject card_item = GameObject.Instantiate(cardTemplate, cardTemplate.transform.position, Quaternion.Euler(0.0f, 0.0f, 0.0f), cardTemplate.transform.parent);
                card_item.transform.GetComponent<RectTransform>().localPosition = start_pos;

                RectTransform rect_tranf = card_item.transform.GetComponent<RectTransform>();
                // Even indexes go in the left column and odd ones 300 to the right, and each pair
                // drops one row. For i = 3: x = -150+300 = 150 and y = -50-350 = -400.
                rect_tranf.localPosition = rect_tranf.localPosition + new Vector3((spaceX * (i % 2)), (0 - spaceY) * (i / 2), 0);

                card_item.transform.GetComponent<gatherListItem>().bindGatherItem(item);
            }
        }
    }

    public void OnBack()
    {
        Global.g_playSound("btn_click");

        SceneManager.LoadScene("StartScene");
    }

    public void toCurrBookSelectKeyword()
    {
        // The panels are swapped by moving them rather than deactivating them, so both stay live;
        // the keyword list is then rebuilt.
        GameObject.Find("Canvas/SelectBook").transform.localPosition = Global.FAR_AWAY;
        GameObject.Find("Canvas/SelectKeyword").transform.localPosition = Vector3.zero;

        GameObject.Find("Canvas/SelectKeyword").GetComponent<SelectKeyword>().showKeywords();

        return;
    }
}
