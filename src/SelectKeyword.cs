/*
 * Lets the player pick a keyword for the current act, then pages through them with an animation.
 * Start loads the "beike" sprite atlas and sets the "xuanwo" object spinning before the first
 * listing. showKeywords() fills m_keywordList: it takes the act's keyword rows, drops the ones
 * already finished, splits the rest into single keywords and shuffles them. It then shows page 0.
 * Each exchange click shows the next page, and pages wrap around. m_bPlayingAnimation is set while
 * the buttons fly out of the vortex, and exchange clicks are ignored until the last button lands.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;

public class SelectKeyword : MonoBehaviour
{
    List<KEYWORD> m_keywordList = new List<KEYWORD>();
    /// <summary>
    /// Number of the next page to show; showKeywords() resets it to 0 and each page shown
    /// post-increments it, so it can grow past the page count and getKeywords wraps it.
    /// </summary>
    int m_currIndex = 0;
    /// <summary>
    /// True from the start of a page's fly-in until the last visible button's move tween completes;
    /// OnExchangeBtnClick ignores clicks while it is set.
    /// </summary>
    bool m_bPlayingAnimation = false;
    SpriteAtlas m_beikeAtlas = null;
    /// <summary>
    /// Maps act indices 1 to 5 to their title strings; any other value gives an empty title.
    /// </summary>
    string getGatherTitle(int gatherIndex)
    {
        if (gatherIndex == 1)
            return "第一幕 启蒙";
        if (gatherIndex == 2)
            return "第二幕 成长";
        if (gatherIndex == 3)
            return "第三幕 名家名篇";
        if (gatherIndex == 4)
            return "第四幕 唐诗精选";
        if (gatherIndex == 5)
            return "第五幕 宋词精选";

        return "";
    }
    void Start()
    {
        m_beikeAtlas = Resources.Load<SpriteAtlas>("beike");
        // Spins the vortex 270 degrees per second around z, looping forever with incremental loops
        // so the rotation keeps accumulating instead of snapping back.
        GameObject.Find("Canvas/SelectKeyword/xuanwo").transform.DOLocalRotate(new Vector3(0.0f, 0.0f, 270f), 1, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        showKeywords();
    }
    public void showKeywords()
    {
        GameObject.Find("Canvas/SelectKeyword/Title").GetComponent<Text>().text= getGatherTitle(UserData.g_shsbcurrGather);
        getAllKeyWords();
        m_currIndex = 0;
        // Shows page 0 and leaves m_currIndex at 1, so the first exchange click shows page 1.
        showKeywords(m_currIndex++);
        if (Global.g_bTestMode)
            Invoke("AutoSelectForTest", 3);
    }
    void AutoSelectForTest()
    {
        GameObject obj=GameObject.Find("Canvas/SelectKeyword/kwPanel/kw1");
        if(obj.activeSelf)
            obj.GetComponent<Button>().onClick.Invoke();
    }
    // Update is called once per frame
    void Update()
    {
     
    }
    void getAllKeyWords()
    {
        List<KEYWORD> rawData = DBHandler.getRawKeywords(UserData.g_shsbcurrGather);
        List<string> finishedID = UserDBHandler.readFinishedSHSBID();
        List<KEYWORD> finishedKeyWords = new List<KEYWORD>();
        for (int i = 0; i < rawData.Count; i++)
        {
            // Matches are collected first and removed after the scan, so rawData is not shrunk
            // while it is being walked by index.
            if(finishedID.Contains(rawData[i].shsbID))
            {
                finishedKeyWords.Add(rawData[i]);
            }
        }
        finishedKeyWords.ForEach((item) => {
            rawData.Remove(item);
        });
        List<KEYWORD> allKeywords = new List<KEYWORD>();
        KEYWORD keyWordInfo = new KEYWORD();
        for (int i = 0; i < rawData.Count; i++)
        {
            // A row's keyword field may hold several keywords separated by '|'; each piece becomes
            // its own entry carrying the row's IDs.
            string[] arr = rawData[i].keyword.Split('|');
            for(int j = 0; j < arr.Length; j++)
            {
                keyWordInfo.shsbID = rawData[i].shsbID;
                keyWordInfo.gather_index = rawData[i].gather_index;
                keyWordInfo.timuID = rawData[i].timuID;
                keyWordInfo.poemid = rawData[i].poemid;
                keyWordInfo.keyword = arr[j];
                allKeywords.Add(keyWordInfo);
                Debug.Log(keyWordInfo.keyword);
            }
        }
        int count = allKeywords.Count;
        int[] shuffledIndex = new int[count];
        for (int i = 0; i < count; i++)
        {
            shuffledIndex[i] = i;
        }
        // The identity index array is shuffled, and the keywords are copied in shuffled order, so
        // each listing shows the keywords in a fresh random order.
        Global.g_randomArr(ref shuffledIndex, count);
        m_keywordList.Clear();
        for (int i = 0; i < allKeywords.Count; i++)
        {
            m_keywordList.Add(allKeywords[shuffledIndex[i]]);
        }

    }
    List<KEYWORD> getKeywords(int page)
    {
        int countForPerPage = 8;
        List<KEYWORD> arr = new List<KEYWORD>();
        if (m_keywordList.Count == 0)
            return arr;
        // Wraps the page into the range of ceil(count / 8) pages. For example, 20 keywords give 3
        // pages, so page 4 becomes page 1, which shows indices 8 to 15. The early return above
        // keeps this from dividing by zero when the list is empty.
        page %= (m_keywordList.Count + countForPerPage - 1) / countForPerPage;
        for (int i = page * countForPerPage; i < (page + 1) * countForPerPage && i< m_keywordList.Count; i++)
        {
            arr.Add(m_keywordList[i]);
        }
        return arr;
    }
    void sureHandle()
    {


    }
    public void showKeywords(int page)
    {
      List<KEYWORD>  pageKeywords= getKeywords(page);
        if (pageKeywords.Count == 0)
        {
            // An empty page means every keyword of this act is finished; the test-mode auto click
            // is cancelled so it does not fire on a hidden button.
            CommonUI.showMessageBoxSure("本章题目已经全部完成。你可以在【我的口袋】->【解锁诗词】里再次赏玩。", sureHandle);
            if (Global.g_bTestMode)
                CancelInvoke("AutoSelectForTest");
        }
        Transform kwPanel = GameObject.Find("Canvas/SelectKeyword/kwPanel").transform;
        int i = 0;
        m_bPlayingAnimation = true;
        // Children of kwPanel are matched to keywords in sibling order; extra children are hidden
        // and i counts only the shown ones.
        foreach (Transform child in kwPanel)
        {
            GameObject objButton = child.gameObject;
            if (i >= pageKeywords.Count)
            {
                objButton.SetActive(false);
            }
            else
            {
            objButton.SetActive(true);
            Vector3 targetPos = objButton.transform.localPosition;
            // Staggers the buttons by 0.1 s after a 0.2 s lead, so the fourth button (i = 3)
            // starts at 0.5 s.
            float delayTime = 0.2f + i * 0.1f;
            // Each button starts at the vortex's world position at zero scale and tweens back to
            // its own saved local position while growing to full size.
            objButton.transform.position = GameObject.Find("Canvas/SelectKeyword/xuanwo").transform.position;
            objButton.transform.localScale = Vector3.zero;
            objButton.transform.DOScale(1, 0.5f).SetDelay(delayTime);
            objButton.transform.DOLocalMove(targetPos, 0.5f).SetDelay(delayTime);
            if (i == pageKeywords.Count - 1)
            {
                objButton.transform.DOLocalMove(targetPos, 0.5f).SetDelay(delayTime).OnComplete(() =>
                {
                    m_bPlayingAnimation = false;
                });
            }
            else
            {
                objButton.transform.DOLocalMove(targetPos, 0.5f).SetDelay(delayTime);
            }

                // The int overload of Random.Range excludes its upper bound, so the background is
                // one of sprites b1 to b12.
                string bkSpriteName = string.Format("b{0}", Random.Range(1,13));
              objButton.transform.GetComponent<KeywordBtn>().init(pageKeywords[i], m_beikeAtlas.GetSprite(bkSpriteName));
                i++;
            }
        }
    }
 


    public void OnExchangeBtnClick()
    {
        if (m_bPlayingAnimation)
            return;
        showKeywords(m_currIndex++);
    }
    public void rtnClick()
    {
        Global.g_playSound("btn_click");
        SceneManager.LoadScene("SelectBookSHSB");
    }
}
