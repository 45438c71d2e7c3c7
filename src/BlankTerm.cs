using UnityEngine;

public class BlankTerm : MonoBehaviour {

    TERM m_term = null;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void bindTerm(TERM tm)
    {
        m_term = tm;
    }

    public void onClick()
    {
    }
}
