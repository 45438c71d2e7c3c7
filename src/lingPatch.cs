/*
 * A selectable ling tile. bindLingItem stores the Ling_Pai and shows its ling text; when the ling
 * is not enabled it dims the tile and shows a lock. A click on an enabled tile hides the ling
 * selection panel and opens LingPaiList for that ling. It also stores the ling in
 * UserData.g_runningData.ling, while clicks on disabled tiles do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class lingPatch : MonoBehaviour {

    public Ling_Pai m_lingpai;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void setUnEnableState()
    {
        // The tile keeps its own colour at 0.8 alpha, while text and icon turn gray at 0.8 alpha.
        Color tmpColor = gameObject.transform.GetComponent<Image>().color;
        gameObject.transform.GetComponent<Image>().color = new Color(tmpColor.r, tmpColor.g, tmpColor.b, 0.8f);

        tmpColor = Color.gray;
        gameObject.transform.Find("Text").GetComponent<Text>().color = new Color(tmpColor.r, tmpColor.g, tmpColor.b, 0.8f);

        gameObject.transform.Find("Image").GetComponent<Image>().color = new Color(tmpColor.r, tmpColor.g, tmpColor.b, 0.8f);
        gameObject.transform.Find("Image/lock").gameObject.SetActive(true);

        gameObject.transform.Find("Text").GetComponent<Text>().text = m_lingpai.ling;
    }

    public void bindLingItem(Ling_Pai pai)
    {
        m_lingpai = pai;
        gameObject.transform.Find("Text").GetComponent<Text>().text = m_lingpai.ling;
        if (!m_lingpai.enable)
        {
            setUnEnableState();
        }
    }


    /// <summary>
    /// Parameterless wrappers over onClick with sound on or off.
    /// </summary>
    public void onClickSound()
    {
        onClick(true);
    }

    public void onClickNoSound()
    {
        onClick(false);
    }

    public void onClick( bool bSound = true )
    {

        if (m_lingpai.enable)
        {
            //直接展开
            GameObject.Find("Canvas/BG/rectSelLing").SetActive(false);

            GameObject.Find("Canvas/BG/rectLingList").transform.GetComponent<LingPaiList>().showList(m_lingpai.ling);

            // FinishDLG reads this ling to decide whether to unlock the next one.
            UserData.g_runningData.ling = m_lingpai.ling;

            if (bSound)
            {
                Global.g_playSound("btn_click");
            }
        }
		
    }


	void showToast(string str){
			Vector3 pos = new Vector3 (0, 0, 0);
			GameObject prefab = Resources.Load ("prefabs/toast") as GameObject;
			GameObject newPanel = Instantiate (prefab, pos, Quaternion.Euler (new Vector3 (0, 0, 0)), GameObject.Find ("Canvas/bookWin/toastPanel").transform);
			// Placed one unit below this tile in world space, with a half-transparent black
			// background and white text, then rises 150 local units over 3 s.
			newPanel.transform.position= new Vector3 (0, gameObject.transform.position.y - 1.0f, gameObject.transform.position.z);

			newPanel.transform.GetComponent<Image>().color = new Color (0, 0, 0, 0.5f);

			newPanel.transform.Find ("Text").GetComponent<Text>().color = Color.white;
			newPanel.GetComponent<ToastHandler>().m_str = str;

			newPanel.transform.DOLocalMoveY (newPanel.transform.localPosition.y + 150, 3);
	}



	

}
