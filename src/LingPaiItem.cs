/*
 * bindItem keeps the row's data and writes the excerpt, the author and a finished mark into child
 * Text labels. A click stores the ids and the finished flag in UserData as a MODE_FEIHUA question,
 * then loads GameScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace ReuseScroller {

	// 列表中的一行：摘要、作者、是否完成
	public class LingPaiItem : MonoBehaviour {

		public LingPaiItemData mItemData;

		public void bindItem (LingPaiItemData data) {
			mItemData = data;
			gameObject.transform.Find("zhaiYao").GetComponent<Text>().text = data.zhaiYao;
			gameObject.transform.Find("author").GetComponent<Text>().text = data.author;
			gameObject.transform.Find("finishTxt").GetComponent<Text>().text = data.bFinish ? "已完成" : "";
		}

		// 开始这首诗的飞花令
		public void onItemDetailClick () {
			UserData.g_currTimuPara.mode = TIMU_MODE.MODE_FEIHUA;
			UserData.g_currTimuPara.feihuaID = mItemData.feihuaID;
			UserData.g_currTimuPara.timuID = mItemData.timuID;
			UserData.g_runningData.bFinished_feihuaTimu = mItemData.bFinish;
			SceneManager.LoadScene("GameScene");
		}
	}
}
