/*
 * m_spend must be set before Start runs, because the "-N" label is written only once there.
 */
using UnityEngine;
using UnityEngine.UI;

// 花钱提示：显示 "-N"，约 1 秒后删除自己
public class SpendToast : MonoBehaviour {

	public int m_spend;

	void Start () {
		gameObject.transform.Find("Text").GetComponent<Text>().text = string.Format("-{0}", m_spend);
		Invoke("removeSelf", 1.0f);
	}

	void removeSelf () {
		Destroy(gameObject);
	}
}
