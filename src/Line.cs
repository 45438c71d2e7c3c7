/*
 * Builds and tracks one text line of a question. initByTxt lays out one Blank per character and
 * registers the non-symbol ones with the Timu three parents up. checkFinish reports whether every
 * Blank is OK, and colorAnimation flashes the line's Image.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class Line : MonoBehaviour {

	// Use this for initialization

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void colorAnimation(){
			// Fades to 0.7 alpha over 0.5 s and back, four yoyo loops in all.
			gameObject.GetComponent<Image>().DOFade(0.7f,0.5f).SetLoops(4,LoopType.Yoyo);
	}

	//------------------------------------------

	public List<GameObject> m_blankList = new List<GameObject>();
	int m_lineIndex;
	string m_lineTxt;

	/// <summary>
	/// An empty line, or one whose blanks are all OK, counts as finished.
	/// </summary>
	public bool checkFinish(){
			for (int i = 0; i < m_blankList.Count;i++){
					if (m_blankList[i].GetComponent<Blank>().m_status != Blank.BLANK_STATE.OK){
							return false;
					}
			}
			return true;
	}

	public void initByTxt(int lineIndex,string lineTxt,int maxLineStrLen){
			m_lineIndex = lineIndex;
			m_lineTxt = lineTxt.Trim();
		
			GameObject go = Resources.Load("prefabs/scpp/Blank") as GameObject;
			int width = (int)go.transform.GetComponent<RectTransform> ().rect.width;
        
			// startX depends only on the longest line, so all lines start at the same x, shifted
			// by (width - 10) per character below 8: with a 60-wide Blank and maxLineStrLen 7,
			// startX is -250 and blanks sit at -250, -190, -130 and so on.
			int startX = -300 + (width - 10) *(8 - maxLineStrLen);
			for (int i = 0; i < m_lineTxt.Length; i++){
					GameObject goBlank = GameObject.Instantiate(go);
					goBlank.transform.parent = gameObject.transform;
					goBlank.transform.localScale = Vector3.one;
					goBlank.name = string.Format("blank{0}",i);

            goBlank.transform.localPosition = new Vector3(startX + width * i, 0, 0);
	
					goBlank.transform.GetComponent<Blank>().init(m_lineTxt.Substring(i,1),i,m_lineIndex);

					if (goBlank.transform.GetComponent<Blank>().m_type != Blank.BLANK_TYPE.SYMBOL){
							// 挖空，点击后会弹出候选框
							gameObject.transform.parent.parent.parent.GetComponent<Timu>().m_blankList.Add(goBlank);
					}

					m_blankList.Add(goBlank);
			}
			
	}
}
