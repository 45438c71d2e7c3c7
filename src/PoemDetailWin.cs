/*
 * Fills seven labels from a RAW_POEM. When shown with bPauseTime it pauses the game timer and
 * remembers that it did, so the close button resumes the timer only for windows that paused it.
 */
using UnityEngine;
using UnityEngine.UI;

// 诗词详情窗口
public class PoemDetailWin : MonoBehaviour {

	bool m_bPauseTime = false;   // 答题中打开：暂停计时，关闭时恢复

	public void showPoem (RAW_POEM poem, bool bPauseTime) {
		m_bPauseTime = bPauseTime;
		if(m_bPauseTime) {
			Global.g_myTimePause();
		}
		setText("rect/name", poem.name);
		setText("rect/author", poem.author);
		setText("rect/age", poem.age);
		setText("rect/content", poem.content);
		setText("rect/desc1", poem.desc1);
		setText("rect/desc2", poem.desc2);
		setText("rect/desc3", poem.desc3);
	}

	void setText (string path, string txt) {
		gameObject.transform.Find(path).GetComponent<Text>().text = txt;
	}

	public void onCloseClick () {
		Global.g_playSound("btn_click");
		if(m_bPauseTime) {
			Global.g_myTimeResume();
		}
		Destroy(gameObject);
	}
}
