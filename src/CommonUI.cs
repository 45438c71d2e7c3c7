/*
 * Every dialog variant goes through showMessageBox, which creates the messageBox prefab window and
 * hands the text, picture path and handlers to MessageBoxWnd.init. A null cancel handler hides the
 * cancel button, so showMessageBoxSure and showMessageBoxPic give one-button dialogs.
 */
using UnityEngine;

// 通用对话框：都用同一个 messageBox 预制体
public class CommonUI {

	public static void showMessageBoxSure(string text, MessageBoxHandler sure) {
		showMessageBox(text, null, sure, null);
	}

	public static void showMessageBoxYesOrNo(string text, MessageBoxHandler sure, MessageBoxHandler cancel) {
		showMessageBox(text, null, sure, cancel);
	}

	// 请求去应用市场评分
	public static void showMarketMessageBox(MessageBoxHandler sure, MessageBoxHandler cancel) {
		showMessageBox("喜欢这个游戏吗？去应用市场给个好评吧！", null, sure, cancel);
	}

	// 用图片代替文字
	public static void showMessageBoxPic(string picPath, MessageBoxHandler sure) {
		showMessageBox("", picPath, sure, null);
	}

	static void showMessageBox(string text, string picPath, MessageBoxHandler sure, MessageBoxHandler cancel) {
		GameObject wnd = Global.g_createPrefabWnd("messageBox");
		wnd.GetComponent<MessageBoxWnd>().init(text, picPath, sure, cancel);
	}
}
