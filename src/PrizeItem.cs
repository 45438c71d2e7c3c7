/*
 * A prize card that drops onto a random unfinished sentence and is either collected or vanishes.
 * initByCode resets state, picks the card sprite from the code, tweens in above the sentence's
 * tipBtn and starts a one-second OnTime timer. gotByUser stops the timer, flies the card to the
 * bushu label and returns the code. OnTime calls disappear after TIME_LEN ticks. m_status 0 means
 * waiting, 1 collected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PrizeItem : MonoBehaviour {

    //============================
    private const int TIME_LEN = 30;   

    private int m_second;
    private int m_status;
    string m_prizeCode = "";

    public GameObject m_relatedSentence;


    // Use this for initialization
    void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void initByCode(string code){

			m_status = 0;
			m_second = 0;
			m_prizeCode = "";

			// Cancelling first keeps a reused card from running two timers.
			CancelInvoke("OnTime");
		
			string prizeStr = "";
			if (code.Contains ("book")) {
					prizeStr = "pic/ui/book_card";
			} else if (code.Contains ("people")) {
					prizeStr = "pic/ui/people_card";
			} else if (code.Contains ("culture")) {
					prizeStr = "pic/ui/culture_card";
			}
		
			m_prizeCode = code;
			gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(prizeStr); 


			// 移动到顶部卡板
			gameObject.transform.localPosition = new Vector3 (215, 900, 0);

			//随机找一个没点击完的句子，找它的tip按钮
			List<GameObject> unfinishedList = new List<GameObject> ();
			for (int i = 0; i < UserData.g_currTimu.m_sentenceList.Count; i ++) {
					if (UserData.g_currTimu.m_sentenceList [i].GetComponent<Sentence> ().checkFinish () == false) {
							unfinishedList.Add(UserData.g_currTimu.m_sentenceList[i]);
					}
			}
			// Needs at least one unfinished sentence in UserData.g_currTimu; integer Random.Range
			// excludes its upper bound.
			int index = Random.Range (0, unfinishedList.Count);
			GameObject sentence = unfinishedList [index];
			Vector3 target = sentence.transform.Find ("tipBtn").transform.position + new Vector3 (-0.5f,0,0);
			// Starts 10 world units above the target and falls onto it in 0.8 s.
			gameObject.transform.position = target + new Vector3 (0, 10, 0);
			gameObject.transform.DOMove (target, 0.8f);
			m_relatedSentence = sentence;

			// The first tick is immediate, so the 30th tick, and disappear, comes about 29 s
			// later.
			InvokeRepeating("OnTime",0.0f,1.0f);
	}

    // 点击得到该宝物，，，并返回宝物Code
    public string gotByUser(){

		CancelInvoke("OnTime");
		Vector3 target = GameObject.Find("Canvas/BG/topPanel/userInfoRect/bushuTxt").transform.position + new Vector3(-2,0,0);
		gameObject.transform.DOMove(target, 0.8f);
		gameObject.transform.DOScale (new Vector3 (0.7f, 0.7f, 0.7f),0.8f);
		m_status = 1;
		return m_prizeCode;
    }


	public void disappear(){
			CancelInvoke("OnTime");

			//动画消失
			gameObject.transform.DOLocalJump(transform.localPosition,20,2,1).OnComplete(()=>{
					gameObject.SetActive(false);
			});
	}

	//============private
	void OnTime(){

			m_second++;
			// 无动画 n秒后消失
			if (m_second >= TIME_LEN){
					disappear();
			}
	}


	public void onClick(){
			if (m_status == 0){
					showToast("完成所在诗句即可获得此宝物！",new Vector3(0,gameObject.transform.position.y,0));
			}
	}

	void showToast(string txt, Vector3 pos){
			GameObject go = GameObject.Instantiate (Resources.Load ("prefabs/toast") as GameObject, pos, Quaternion.Euler (new Vector3 (0, 0, 0)), GameObject.Find ("Canvas/toastPanel").transform);
			go.GetComponent<ToastHandler> ().m_str = txt;
			go.transform.DOLocalMoveY (go.transform.localPosition.y + 150, 3);
	}
}
