/*
 * Start creates the kept audio manager once, loads saved user data, initialises the prize system,
 * starts the start music and then shows the money. Each button plays a click and then loads a
 * scene or opens a prefab window. The three level games first replace UserData.g_currPassInfo with
 * a new PassInfo naming the game, which SelectLevelWin reads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// 开始界面
public class StartGM : MonoBehaviour {

	void Start () {
		// 第一次启动：创建声音管理，切换场景时保留
		if(Global.g_audioManager == null) {
			GameObject audioObj = new GameObject("AudioManager");
			audioObj.AddComponent<AudioManager>();
			DontDestroyOnLoad(audioObj);
			Global.g_audioManager = audioObj;
		}

		UserData.readData();
		PrizeSystem.initPrizeSystem();
		Global.g_playBGMusic("start");

		GameObject.Find("Canvas/menu/moneyTxt").GetComponent<Text>().text = Global.g_coinChangeToDisplayTxt(UserData.g_money, true);
	}

	// 闯天关
	public void onSHSBClick () {
		Global.g_playSound("btn_click");
		SceneManager.LoadScene("SelectBookSHSB");
	}

	// 飞花令
	public void onFeihuaClick () {
		Global.g_playSound("btn_click");
		SceneManager.LoadScene("SelectLing");
	}

	// 看图猜诗
	public void onKTCSClick () {
		toSelectLevel("KTCS");
	}

	// 偶得佳句
	public void onTelrevanClick () {
		toSelectLevel("TELREVAN");
	}

	// 成语与诗词
	public void onWTClick () {
		toSelectLevel("WT");
	}

	void toSelectLevel (string gameName) {
		Global.g_playSound("btn_click");
		UserData.g_currPassInfo = new PassInfo();
		UserData.g_currPassInfo.gameName = gameName;
		SceneManager.LoadScene("SelectLevel");
	}

	public void onSettingClick () {
		Global.g_playSound("btn_click");
		Global.g_createPrefabWnd("SettingWindow");
	}

	public void onTestClick () {
		Global.g_playSound("btn_click");
		Global.g_createPrefabWnd("TestWnd");
	}
}
