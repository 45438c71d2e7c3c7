/*
 * Looks up the prize by its code to get the name and review, and picks a card picture from the
 * first of "book", "people" or "culture" found in the code. Because "book" is tested first, a code
 * containing both "book" and "people" gets the book card.
 */
using UnityEngine;
using UnityEngine.UI;

// 宝物详情窗口
public class prizeDetail : MonoBehaviour {

	public void showDetail (RAW_PRIZE prize) {
		RAW_PRIZE info = DBHandler.queryPrizeInfo(prize.code);
		gameObject.transform.Find("rect/name").GetComponent<Text>().text = info.name;
		gameObject.transform.Find("rect/review").GetComponent<Text>().text = info.review;

		// 按宝物种类显示卡片，同 FinishDLG
		string picName = "";
		if(prize.code.Contains("book")) {
			picName = "pic/ui/book_card";
		} else if(prize.code.Contains("people")) {
			picName = "pic/ui/people_card";
		} else if(prize.code.Contains("culture")) {
			picName = "pic/ui/culture_card";
		}
		gameObject.transform.Find("rect/pic").GetComponent<Image>().sprite = Resources.Load<Sprite>(picName);
	}

	public void onCloseClick () {
		Global.g_playSound("btn_click");
		Destroy(gameObject);
	}
}
