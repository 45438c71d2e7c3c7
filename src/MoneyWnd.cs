/*
 * At Start this shows UserData.g_money, formatted with the false flag, in rect/moneyTxt;
 * updateMoney can be called again to refresh it.
 */
using UnityEngine;
using UnityEngine.UI;

// 钱财窗口
public class MoneyWnd : MonoBehaviour {

	void Start () {
		updateMoney();
	}

	public void updateMoney () {
		gameObject.transform.Find("rect/moneyTxt").GetComponent<Text>().text = Global.g_coinChangeToDisplayTxt(UserData.g_money, false);
	}

	public void onCloseClick () {
		Global.g_playSound("btn_click");
		Destroy(gameObject);
	}
}
