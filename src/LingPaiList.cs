/*
 * Shows the FEIHUA items of one ling in a reusable scroll list. showList brings the panel to the
 * front, titles it with the ling and marks items whose feihuaID is finished. It then converts each
 * Ling_ITEM into a LingPaiItemData and hands the list to LingPaiListController. OnBackBtn hides
 * the panel and brings back the ling selection panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ReuseScroller;//include the namespace of ReuseScroller.

public class LingPaiList : MonoBehaviour 
{
	public List<Ling_ITEM> m_cyList = new List<Ling_ITEM>();

    // Use this for initialization
    void Start () {
        
	}

	// Update is called once per frame
	void Update () {

	}

	public void showList(string ling){
			// 设置find界面位置
			gameObject.SetActive(true);
			// Last sibling draws above the parent's other children.
			gameObject.transform.SetAsLastSibling();

			gameObject.transform.localPosition = Vector3.zero;
		
			GameObject.Find("top_Panel/Text").GetComponent<Text>().text = ling;

		    List<ReuseScroller.LingPaiItemData> list = new List<ReuseScroller.LingPaiItemData> ();
			List<Ling_ITEM> lingList = DBHandler.getLingList (ling);

			// 读取完成的列表 将上面的已经完成的项选择为屏闭状态
			List<string> finishList = UserDBHandler.readFinishedFeiHuaID();
			for (int i = 0; i < lingList.Count;i++){
					if (finishList.Contains(lingList[i].feihuaID)){
							Ling_ITEM tmp = lingList[i];
							tmp.bFinish = true;
							// Writing the changed copy back keeps the flag in the list even if
							// Ling_ITEM is a value type.
							lingList[i] = tmp;
					}
			}

			for (int i = 0; i < lingList.Count;i++){
					ReuseScroller.LingPaiItemData item;
					item = new ReuseScroller.LingPaiItemData();
					item.feihuaID = lingList[i].feihuaID;
				    item.timuID = lingList[i].timuID;
					item.ling = lingList[i].ling;
					item.zhaiYao = lingList[i].zhaiYao;
					item.author = lingList[i].author;
					item.bFinish = lingList[i].bFinish;
					
					list.Add(item);
			}

			// 给reuse传数据
			gameObject.transform.Find ("bottom_Panel/ScrollViewVertical").GetComponent<LingPaiListController>().showData(list);
			
			// 测试代码
			if (Global.g_bTestMode) {
					LingPaiItem[] itemList = gameObject.transform.Find ("bottom_Panel/ScrollViewVertical/Viewport/Content").GetComponentsInChildren<LingPaiItem>();
					// Test mode opens the detail of each active unfinished item, walking from the
					// last child to the first.
					for (int i = itemList.Length - 1; i >= 0 ; i--) {
							if (itemList [i].gameObject.activeSelf && itemList [i].mItemData.bFinish == false) {
									itemList [i].onItemDetailClick ();
							}
					}
			}

			
	 }


	public void OnBackBtn(){
		Global.g_playSound("btn_click");

		gameObject.SetActive(false);

		GameObject.Find ("Canvas/BG/rectSelLing").SetActive (true);
		GameObject.Find ("Canvas/BG/rectSelLing").transform.SetAsLastSibling();
	}
}
