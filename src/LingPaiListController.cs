/*
 * Destroys every child of Viewport/Content except the lingPaiItem template. It then clones the
 * template once per entry, names the clones item1, item2 and so on, and stacks them 120 units
 * apart going down.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ReuseScroller {

	// 令牌下的诗词列表：每条数据克隆一行
	public class LingPaiListController : MonoBehaviour {

		public void showData (List<LingPaiItemData> list) {
			Transform content = gameObject.transform.Find("Viewport/Content");
			GameObject template = content.Find("lingPaiItem").gameObject;

			// 去掉旧的行
			foreach(Transform tr in content) {
				if(tr.gameObject != template) {
					// Hidden first because Destroy takes effect only at the end of the frame, so
					// the old rows stop showing at once.
					tr.gameObject.SetActive(false);
					Destroy(tr.gameObject);
				}
			}

			for(int i = 0; i < list.Count; i++) {
				GameObject row = Instantiate(template, template.transform.position, Quaternion.Euler(0, 0, 0), content);
				row.name = string.Format("item{0}", i + 1);
				row.transform.localPosition = template.transform.localPosition + new Vector3(0, -120 * i, 0);
				row.SetActive(true);
				row.GetComponent<LingPaiItem>().bindItem(list[i]);
			}
		}
	}
}
