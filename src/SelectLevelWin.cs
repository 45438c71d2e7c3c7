/*
 * Builds the level grid for the game named in UserData.g_currPassInfo.gameName. It picks a title,
 * a scene and the unlocked count capped at that game's total, then clones the levelBtn template
 * once per level. A click stores the 1-based level number in passNum and loads the scene; Back
 * returns to StartScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// 选关界面：看图猜诗、偶得佳句、成语与诗词共用
public class SelectLevelWin : MonoBehaviour {

	string m_sceneName = "";

	void Start () {
		string title = "";
		int enableNum = 0;
		if(UserData.g_currPassInfo.gameName == "KTCS") {
			title = "看图猜诗";
			enableNum = Mathf.Min(UserData.g_ktcsEnableNum, 123);   // 全部通过后计数多 1
			m_sceneName = "gm_ktcs";
		} else if(UserData.g_currPassInfo.gameName == "TELREVAN") {
			title = "偶得佳句";
			enableNum = Mathf.Min(UserData.g_telrevanEnableNum, 200);
			m_sceneName = "gm_telrevan";
		} else if(UserData.g_currPassInfo.gameName == "WT") {
			title = "成语与诗词";
			enableNum = Mathf.Min(UserData.g_cyscEnableNum, 100);
			m_sceneName = "gm_wt";
		}
		gameObject.transform.Find("BG/titleText").GetComponent<Text>().text = title;

		// 每个已解锁的关卡一个按钮，从模板克隆
		GameObject levelBtn = gameObject.transform.Find("BG/levelPanel/levelBtn").gameObject;
		for(int i = 1; i <= enableNum; i++) {
			GameObject btn = Instantiate(levelBtn, levelBtn.transform.position, Quaternion.Euler(0, 0, 0), levelBtn.transform.parent);
			btn.name = string.Format("level{0}", i);
			// Five columns 150 units apart, with rows going down. For level 7, (i-1) is 6, which
			// is column 1 and row 1, so the offset is (150, -150).
			btn.transform.localPosition = levelBtn.transform.localPosition + new Vector3(150 * ((i - 1) % 5), -150 * ((i - 1) / 5), 0);
			btn.SetActive(true);
			btn.transform.Find("Text").GetComponent<Text>().text = i.ToString();

			// Copied on each pass so that every listener keeps its own number rather than the loop
			// variable.
			int passNum = i;
			btn.GetComponent<Button>().onClick.AddListener(() => onLevelClick(passNum));
		}
	}

	void onLevelClick (int passNum) {
		Global.g_playSound("btn_click");
		UserData.g_currPassInfo.passNum = passNum;
		SceneManager.LoadScene(m_sceneName);
	}

	public void OnBackClick () {
		Global.g_playSound("btn_click");
		SceneManager.LoadScene("StartScene");
	}
}
