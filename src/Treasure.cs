/*
 * A coin chest that drops onto a target object and sits there for a limited time. If not picked up
 * in time, it is moved out of view. startBindToObject places it above the target and slides it
 * down, then reparents it and starts a one-second OnTime timer. The timer shakes the chest and
 * later unbinds it. picked stops the timer and flies the chest to the given parent. It then
 * credits m_coinNum coins, refreshes the money display and destroys the chest. initPrize sets the
 * amount paid.
 */
using UnityEngine;
using DG.Tweening;

public class Treasure : MonoBehaviour {

    public bool m_bAppear;
    int m_second;

    public GameObject m_bind_object;

    public int m_coinNum;
    // Use this for initialization
    void Start () {
        transform.Find("shine").eulerAngles = Vector3.zero;

        // Spins the shine forever at 270 degrees per second, at constant speed.
        transform.Find("shine")
            .DOLocalRotate(new Vector3(0, 0, 270), 1, RotateMode.Fast)
            .SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnTime()
    {
        m_second++;
        // The first tick runs right at binding and sets the count to 1. So the shake comes about
        // 19 seconds later, and the unbind about 31 seconds later.
        if(m_second == 20)
        {
            shake();
        }
        if(m_second >= 32)
        {
            startUnbind();
        }
    }

    public void initPrize(int coinNum)
    {
        m_coinNum = coinNum;
    }
    public void startBindToObject(GameObject obj, float xoffset, float yOffset = 0)
    {
        if(obj == null)
        {
            return;
        }
        gameObject.SetActive(true);
        // The chest starts 5 world units above its target, then drops onto it in 0.5 seconds.
        gameObject.transform.position = obj.transform.position + new Vector3(xoffset, 5+ yOffset, 0);

        gameObject.transform.DOMove(obj.transform.position + new Vector3(xoffset, yOffset, 0), 0.5f).OnComplete(() =>
        {
            bindToObjejct(obj);
            // This runs after reparenting, so the chest becomes the target's first child and is
            // drawn behind that child's siblings.
            gameObject.transform.SetAsFirstSibling();
        });
    }
    void bindToObjejct(GameObject obj)
    {
        m_bind_object = obj;

        // The target is raised above its own siblings so that it and the chest draw on top.
        m_bind_object.transform.SetAsLastSibling();
        gameObject.transform.parent = m_bind_object.transform;
        m_second = 0;
        m_bAppear = true;

        InvokeRepeating("OnTime", 0, 1);
    }

    public void shake()
    {
        gameObject.transform.DOLocalJump(transform.localPosition, 20, 2, 1, true);
    }


    public void startUnbind()
    {
        unbind();
    }

    public void unbind()
    {
        m_bind_object = null;
        m_bAppear = false;
        m_second = 0;
        Global.g_playSound2("noMoney");

        CancelInvoke("OnTime");

        // The chest is moved out of view rather than destroyed, so startBindToObject can show it
        // again.
        gameObject.transform.localPosition = Global.FAR_AWAY;
    }

    public void picked(Transform parentObj)
    {
        // Stopping the timer first prevents an unbind while the chest is flying.
        CancelInvoke("OnTime");
        m_bAppear = false;

        gameObject.transform.parent = parentObj;
        gameObject.transform.SetAsLastSibling();
        Vector3 pos = parentObj.transform.position;
        gameObject.transform.DOMove(pos, 1).OnComplete(() =>
        {
            Global.g_playSound2("money");

            UserData.addMoney(m_coinNum);
            GameObject.Find("Canvas/BG/timuPanel/gridPanel").GetComponent<WT_GameHandler>().updateMoneyDisplay();

            // The chest is destroyed only after the coins are added and the display is updated.
            Object.Destroy(gameObject);

        });

    }
}
