/*
 * Connects the scene's buttons to the WT_GameHandler found on the grid panel at startup, and
 * charges coins for the tip and replace helpers. Both paid actions do nothing while the handler's
 * m_bforbidAction is set and check the balance first. They then run the handler call, and
 * costMoney deducts the price, saves it to PlayerPrefs under "money", refreshes the handler's
 * display and floats a "-N" label above the button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class WT_GM : MonoBehaviour
{
    /// <summary>
    /// Resolved in Start by a scene path lookup, so it is null until Start has run, and every
    /// handler below dereferences it.
    /// </summary>
    public WT_GameHandler m_gm;

    public RAW_TELREVAN_TIMU_DATA getTimuData()
    {
        return m_gm.m_timuData;
    }

    // Start is called before the first frame update
    void Start()
    {
        m_gm = GameObject.Find("Canvas/BG/timuPanel/gridPanel").GetComponent<WT_GameHandler>();
        Global.g_playSound2("telrevan_start");
        Global.g_playBGMusic("niaojiao", 1.0f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onCheckClick()
    {
        m_gm.checkTerm();
    }

    public void onRenNewClick()
    {
        m_gm.renew();
    }

    public void OnMoneyBtn()
    {
        Global.g_createPrefabWnd("moneyWindow");
    }

    /// <summary>
    /// Clones the button's child named Text so the floating label keeps its font and style, and
    /// places the clone 50 units above it. It then tweens up another 50 over one second and
    /// destroys itself when the tween completes. SetAsFirstSibling makes it draw behind the
    /// button's other children.
    /// </summary>
    private void costMoney(int money, GameObject btn)
    {
        var objBase = btn.transform.Find("Text").gameObject;
        GameObject costTextObj = Instantiate(objBase) ;
        costTextObj.transform.SetParent(objBase.transform.parent);
        costTextObj.transform.localPosition = objBase.transform.localPosition + new Vector3(0, 50, 0);
        costTextObj.transform.localScale = new Vector3(1, 1, 1);
        costTextObj.GetComponent<UnityEngine.UI.Text>().text = string.Format("-{0}",money);

        UserData.g_money -= money;
        PlayerPrefs.SetInt("money",UserData.g_money);
        Global.g_playSound("money");
        m_gm.updateMoneyDisplay();

        costTextObj.transform.SetAsFirstSibling();
        costTextObj.transform.DOLocalMoveY(costTextObj.transform.localPosition.y + 50, 1f).OnComplete(() => {
            Destroy(costTextObj); });

    }

    void emptyHandler()
    {

    }

    public void onTipClick()
    {
        if (m_gm.m_bforbidAction)
        {
            return;
        }

        // The check allows spending down to zero: with 5 coins, 5 - 5 = 0 passes and leaves a
        // balance of 0.
        int tipCost = 5;
        if (UserData.g_money - tipCost < 0)
        {
            Global.g_playSound("alert");
            CommonUI.showMessageBoxSure("金钱不够了~", emptyHandler);
            return;
        }
        // The hint is applied first and the coins are taken right after.
        tip();
        costMoney(tipCost, GameObject.Find("Canvas/BG/toolPanel/tipBtn"));
    }

    public void tip()
    {
        m_gm.tip();
    }

    public void onReplaceClick()
    {
        if (m_gm.m_bforbidAction)
        {
            return;
        }

        int replaceCost = 10;
        if (UserData.g_money - replaceCost < 0)
        {
            Global.g_playSound("alert");
            CommonUI.showMessageBoxSure("金钱不够了~", emptyHandler);
            return;
        }
        m_gm.replace();
        costMoney(replaceCost, GameObject.Find("Canvas/BG/toolPanel/replaceBtn"));
    }

    public void OnReturnClick()
    {
        Global.g_playSound("btn_click");
        SceneManager.LoadScene("SelectLevel");
    }
}
