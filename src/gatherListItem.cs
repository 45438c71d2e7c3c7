/*
 * bindGatherItem keeps the book and shows its name, its finished/all count and its picture. A
 * click stores gather_index in UserData.g_shsbcurrGather and asks the SelectBookWin on
 * Canvas/SelectBook to show that book's keywords.
 */
using UnityEngine;
using UnityEngine.UI;

// 闯天关选书界面的一本书
public class gatherListItem : MonoBehaviour {

	public GATHER_ITEM m_item;

	public void bindGatherItem (GATHER_ITEM item) {
		m_item = item;
		gameObject.transform.Find("name").GetComponent<Text>().text = item.name;
		gameObject.transform.Find("count").GetComponent<Text>().text = string.Format("{0}/{1}", item.finishedTimu, item.allTimu);
		gameObject.transform.Find("pic").GetComponent<Image>().sprite = Resources.Load<Sprite>(item.picName);
	}

	// 打开这本书的关键词
	public void onClick () {
		Global.g_playSound("btn_click");
		UserData.g_shsbcurrGather = m_item.gather_index;
		GameObject.Find("Canvas/SelectBook").GetComponent<SelectBookWin>().toCurrBookSelectKeyword();
	}
}
