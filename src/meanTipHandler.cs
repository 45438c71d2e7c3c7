/*
 * Sells a meaning tip for the parent Sentence. After charging 2 through handleSpendMoney, it
 * flashes each of the sentence's lines and slides the explanation text into the top panel's tip
 * box.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class meanTipHandler : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void showMeanTip()
    {
        int spendMoney = 2;
        // A false result means the charge did not go through, and nothing is shown.
        if (!UserData.g_currTimu.handleSpendMoney(spendMoney,gameObject.transform.position))
        {
            return;
        }

		Sentence sentenceObj = gameObject.transform.parent.GetComponent<Sentence>();
		
		//1.行颜色闪烁
		//2.contentTxt 
		for (int i = 0; i < sentenceObj.m_lineList.Count; i++)
		{
			sentenceObj.m_lineList [i].GetComponent<Line> ().colorAnimation ();
		}
			
		string strTxt =  sentenceObj.getExplainTxt();

		//显示
		UserData.g_currTimu.gameObject.transform.parent.Find ("topPanel/meanTipRect/ScrollRect").gameObject.GetComponent<Image>().DOFade(0.3f,0.5f).SetLoops(4,LoopType.Yoyo);

		GameObject contentTxt = UserData.g_currTimu.gameObject.transform.parent.Find ("topPanel/meanTipRect/ScrollRect/content").gameObject;
		contentTxt.GetComponent<Text> ().text =  "\n" + strTxt;
		// The resting position is read before the 1000-unit shift left, so the tween returns the
		// text to it.
		Vector3 targetPos = contentTxt.transform.localPosition;
		contentTxt.transform.localPosition += new Vector3 (-1000, 0, 0);
		contentTxt.transform.DOLocalMove (targetPos, 0.5f);
    }

}
