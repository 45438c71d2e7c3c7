/*
 * m_str must be set before Start, which writes it into the label once and schedules removal three
 * seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

// 提示条：显示文字，上升约 3 秒后删除自己
public class ToastHandler : MonoBehaviour {

	public string m_str = "";

	void Start () {
		gameObject.transform.Find("Text").GetComponent<Text>().text = m_str;
		Invoke("removeSelf", 3.0f);
	}

	void removeSelf () {
		Destroy(gameObject);
	}
}
