/*
 * init keeps the sure and cancel handlers and fills in the text, an optional Resources picture and
 * fixed button labels. Each button plays the click sound, destroys the window and then calls its
 * handler if one was set. Destroy is deferred to the end of the frame, so the handler still runs
 * and may open another dialog.
 */
using UnityEngine;
using UnityEngine.UI;

// 对话框窗口：点按钮先关掉自己，再调用对应的处理函数
public class MessageBoxWnd : MonoBehaviour {

	public MessageBoxData m_data = new MessageBoxData();

	public void init(string text, string picPath, MessageBoxHandler sure, MessageBoxHandler cancel) {
		m_data.m_sure = sure;
		m_data.m_cancle = cancel;

		gameObject.transform.Find("rect/Text").GetComponent<Text>().text = text;
		GameObject pic = gameObject.transform.Find("rect/pic").gameObject;
		pic.SetActive(picPath != null);
		if(picPath != null) {
			pic.GetComponent<Image>().sprite = Resources.Load<Sprite>(picPath);
		}

		gameObject.transform.Find("rect/sureBtn/Text").GetComponent<Text>().text = "确定";
		gameObject.transform.Find("rect/cancelBtn/Text").GetComponent<Text>().text = "取消";
		// 没有取消处理就隐藏取消按钮
		gameObject.transform.Find("rect/cancelBtn").gameObject.SetActive(cancel != null);
	}

	public void onSureClick() {
		Global.g_playSound("btn_click");
		Destroy(gameObject);
		if(m_data.m_sure != null) {
			m_data.m_sure();
		}
	}

	public void onCancelClick() {
		Global.g_playSound("btn_click");
		Destroy(gameObject);
		if(m_data.m_cancle != null) {
			m_data.m_cancle();
		}
	}
}
