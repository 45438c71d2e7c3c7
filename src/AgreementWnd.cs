/*
 * Opens agreement.html or privacy.html from streaming assets as a file URL and writes a notice
 * into rect/Text; the close button plays the click sound and destroys the window.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// 用户协议、隐私政策窗口；反馈、关于窗口也用它的关闭按钮
public class AgreementWnd : MonoBehaviour {

	public void showAgreementWeb () {
		openPage("agreement.html", "用户协议已在浏览器中打开。");
	}

	public void showPrivacyWeb () {
		openPage("privacy.html", "隐私政策已在浏览器中打开。");
	}

	void openPage (string fileName, string notice) {
		Application.OpenURL("file://" + Path.Combine(Application.streamingAssetsPath, fileName));
		gameObject.transform.Find("rect/Text").GetComponent<Text>().text = notice;
	}

	public void onCloseClick () {
		Global.g_playSound("btn_click");
		Destroy(gameObject);
	}
}
