/*
 * Shared static helpers and settings for the game: sound and music playback through one
 * AudioManager object, UI helpers that create windows and toasts under the Canvas, Android calls
 * for feedback and store pages, and text conversions for coins and levels. g_randomArr shuffles
 * index arrays that the level scripts use to randomize layouts. Several helpers read UserData
 * flags (sound, music, market) and persist small values in PlayerPrefs. The sound and music play
 * helpers do nothing until g_audioManager is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
//RequestPermission 是安卓的
public delegate void MessageBoxHandler();
/// <summary>
/// Pairs the confirm and cancel callbacks of a message box.
/// </summary>
public class MessageBoxData {
	public MessageBoxHandler m_sure;
	public MessageBoxHandler m_cancle;
}
public class Global {

	
	


	public static bool g_bEncrypte = false;

	/// <summary>
	/// Counts checkMarketComment calls during this run; it is never reset.
	/// </summary>
	private static int s_queryMarketNumber = 0;

	
	public static GameObject g_audioManager;
	
	
	public static Vector3 FAR_AWAY = new Vector3(10000, 10000, 0);
	

	/// <summary>
	/// Set and cleared only by g_myTimePause and g_myTimeResume.
	/// </summary>
	public static bool g_onTimePause = false;

	public static bool g_bRunning = false;

	public static int TIMU_MAGIC_BLOCK_JILV = 5; //幸运猫出来的概率(1/5)

	public static bool g_bTestMode = false;

	public static GameObject g_jinbiTxtObj;

    /// <summary>
    /// Seeds System.Random from four cryptographic random bytes, so two shuffles started at the
    /// same moment still differ.
    /// </summary>
    private static int GetRandomSeed()
    {
        System.Byte[] bytes = new System.Byte[4];
        System.Security.Cryptography.RNGCryptoServiceProvider rng =
			new System.Security.Cryptography.RNGCryptoServiceProvider();
		rng.GetBytes(bytes);
        return BitConverter.ToInt32(bytes, 0);
    }

	// 乱序算法
	public static void g_randomArr(ref int[] arr, int num)
    {
        //获得随机种子生成器
        System.Random ran = new System.Random(GetRandomSeed());

        //开始随机算法
        int index = 0, k = 0, temp = 0;
        for (index = 0; index < num; ++index)
        {
            // k is drawn from [index, num-1]; ran.Next() is non-negative, so the modulo stays in
            // range. E.g. num 4, index 1: k is 1, 2 or 3. Only the first num entries take part.
            k = ran.Next() % (num - index) + index;
            temp = arr[index];
            arr[index] = arr[k];
            arr[k] = temp;
        }
    }

	public static void g_feedback() {
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			jc.GetStatic<AndroidJavaObject>("currentActivity").Call("feedback");
	}
	//应用市场点击
	
    public static void g_marketClick()
    {
    	// Builds an ACTION_VIEW Intent for the store URI through Java reflection and starts it
    	// from the current Unity activity; works only on Android.
    	AndroidJavaClass oc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");//第一步也是通过安卓启动器方式
		AndroidJavaClass ocintent = new AndroidJavaClass("android.content.Intent");
		AndroidJavaClass ocuri = new AndroidJavaClass("android.net.Uri");
		//由于java与C#的语法差异,不能在C#中直接创建类和引用参数,需要借用Java提供的反射机制
		AndroidJavaObject jo = oc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject joString = new AndroidJavaObject("java.lang.String", "market://details?id=com.example.poemgame");
	    AndroidJavaObject joIntent = new AndroidJavaObject("android.content.Intent",ocintent.GetStatic<AndroidJavaObject>("ACTION_VIEW"),ocuri.CallStatic<AndroidJavaObject>("parse",joString));
	    jo.Call("startActivity", joIntent);
    	
  	}
  	
  	//推荐我们的应用
    public static void g_myAppClick()
    {
    	UnityEngine.Application.OpenURL("market://details?id=com.example.otherapp");
  	}

  	//分享
  	public static void g_shareClick() {

  	}

	//获取当前的系统语言
	public static MyLanguageType g_getCurrLanguageType()
	{
		// Any system language other than Chinese or ChineseSimplified, including English and
		// ChineseTraditional, maps to LAN_TYPE_CH_TR.
		MyLanguageType type = MyLanguageType.LAN_TYPE_CH;
		if(Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
		{
			type = MyLanguageType.LAN_TYPE_CH;
		}
		else {
			type = MyLanguageType.LAN_TYPE_CH_TR;
		}
		return type;
	}
	//播放音效
	public static void g_playSound(string name)
	{
		// Plays nothing when the audio manager is missing or sound is turned off in UserData.
		if(g_audioManager && UserData.g_sound)
		{
			g_audioManager.GetComponent<AudioManager>().PlayAudioEffect(name); 
		}
	}

	public static void g_playSound2(string name) {
		if(g_audioManager && UserData.g_sound)
		{
			g_audioManager.GetComponent<AudioManager>().PlayAudioEffect2(name); 
		}
	}

	//播放BG
	public static void g_playBGMusic(string name, float volume = 1.0f)
	{
		if(UserData.g_music && g_audioManager)
		{
			g_audioManager.GetComponent<AudioManager>().PlayBGaudio(name); 
		}
	}

	public static void g_pauseBGMusic() {
		g_audioManager.GetComponent<AudioManager>().DOPause(); 

	}

	public static void g_stopBGMusic() {
		g_audioManager.GetComponent<AudioManager>().StopBGAudio();
	}
	
	/// <summary>
	/// Five punctuation marks; unlike the private check in GM_KTCS, '|' is not a symbol here.
	/// </summary>
	public static bool g_bIsSymobl(string txt)
    {
        if ((txt == "。") || (txt == "！") || (txt == "？")
            || (txt == "，") || (txt == "；"))
        {
            return true;
        }
		return false;
    }

	//检查是否是一天内第一次登陆
	public static bool g_dailyAddCoin() {
		// The first call on a new day, or the first ever with the empty default, stores today and
		// returns true; later calls the same day return false.
		string currDay = DateTime.Now.ToString("yyyy-MM-dd");
		string lastDay = PlayerPrefs.GetString("DATE", "");
		if(currDay != lastDay) {
			PlayerPrefs.SetString("DATE", currDay);
			return true;
		}
		return false;
	}

	public static void g_myTimePause() {
		g_onTimePause = true;
	}

	public static void g_myTimeResume() {
		g_onTimePause = false;
	}

	
    //根据屏幕比例自动调整菜单的布局
    public static void g_adjustMenuByScreen(Transform obj)
    {
        float min = 1920f / 1080;
        float max = 2340f / 1080;
        // Maps height/width linearly so height 1920 by width 1080 (about 1.78) gives 0 and 2340 by
        // 1080 (about 2.17) gives 100; e.g. 2160 by 1080 gives ratio 2.0 and (2.0 - 1.778) / 0.389
        // * 100 ≈ 57. Wider screens clamp to 0; taller ones exceed 100.
        int adjust = (int)(( (Screen.height * 1f / Screen.width) - min) / (max - min) * 100);
        if (adjust < 0)
        {
            adjust = 0;
        }
        obj.localPosition += new Vector3(0, adjust, 0);
    }

	
    // 根据屏幕比例自动调整navbar的高
    public static int g_getAdjustMenuByScreen()
    {
        float min = 1920f / 1080;
        float max = 2340f / 1080;
        // Same formula as g_adjustMenuByScreen, returned instead of applied to a transform.
        int adjust = (int)(((Screen.height * 1f / Screen.width) - min) / (max - min) * 100);
        if (adjust < 0)
        {
            adjust = 0;
        }
        return adjust;
    }

	public static string g_replaceBreakingSpace(string text)
    {
        string ret = text;
        if (text.Contains(" "))
        {
            // Swaps ordinary spaces for U+00A0 no-break spaces so UI Text does not wrap lines at
            // them.
            ret = text.Replace(" ", "\u00A0");
        }
        return ret;
    }

	//显示toast
	public static void g_showToast(string str, Vector3 pos) {
		// Spawns the toast under Canvas/toastPanel, floats it 150 units up over 3 seconds, and
		// moves the panel last among its siblings so it draws above other UI.
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("prefabs/toast") as GameObject , 
			pos, Quaternion.Euler(0,0,0), GameObject.Find("Canvas/toastPanel").transform);
		obj.GetComponent<ToastHandler>().m_str = str;
		obj.transform.DOLocalMoveY(obj.transform.localPosition.y + 150, 3);
		GameObject.Find("Canvas/toastPanel").transform.SetAsLastSibling();
	}

	//弹出窗口
	public static GameObject g_createPrefabWnd(string wndName) {
		// Reuses a window already under Canvas with this name; otherwise instantiates
		// prefabs/<wndName> and names it so a later Find can match. Either way it is recentred and
		// moved to the top of the draw order.
		GameObject wnd = GameObject.Find("Canvas/" + wndName);
		if(wnd == null) {
			wnd = UnityEngine.Object.Instantiate(Resources.Load("prefabs/" + wndName) as GameObject);
			wnd.transform.parent = GameObject.Find("Canvas").transform;
			wnd.transform.localScale = Vector3.one;
			wnd.name = wndName;
		}
		wnd.transform.localPosition = Vector3.zero;
		wnd.transform.SetAsLastSibling();
		wnd.transform.DOLocalMove(Vector3.zero, 0.5f);
		return wnd;
	}

	public static void cleanChildrenObj(GameObject obj) {
		// Destroy removes the children at the end of the frame, so they still count as children
		// until then.
		foreach(Transform tr in obj.transform) {
			GameObject.Destroy(tr.gameObject);
		}
	}

	//把铜钱数换算成两两银金
	public static string g_coinChangeToDisplayTxt(int coinNum, bool bShort){
		// 10000 coins make one 黄金 and 1000 one 白银, with the remainder in 铜钱; 白银 wraps at 10. E.g.
		// 12345 gives 1, 2 and 345: the full text lists all three separated by ', ', the short
		// text keeps only the first unit plus '...'.
		int jin = coinNum / (1000*10);
		int yin = (coinNum/1000) % 10;
		int tongqian = coinNum % 1000;
		List<string> arr = new List<string>();
		string ret = "";
		if( jin != 0) {
			arr.Add(String.Format("{0}两黄金", jin));
		}
		if(yin != 0) {
			arr.Add(String.Format("{0}两白银", yin));
		}

		//修复：如果是0文铜钱显示不出来的问题
		if(tongqian != 0 || (coinNum==0 && tongqian == 0)) {
			arr.Add(String.Format("{0}文铜钱", tongqian));
		}

		if(!bShort) {
			for(int i = 0; i < arr.Count; ++i) {
				ret += arr[i];			
				if(i != arr.Count-1)
					ret += ", ";
			}
		} else {
			if(arr.Count > 1) {
				ret = arr[0] + "...";
			} else {
				ret = arr[0];
			}
		}
		if(arr.Count == 0) {
			ret = "0文铜钱，没钱啦~~";
		}
		return ret;
	}

	// 将等级数换算成描述文字
	public static string g_knumChangeToDisplayTxt(int knum) {
		string[] arrTypeName = {  "初学乍练", "略知一二", "粗通皮毛", "半生不熟", "马马虎虎",
                                    "略有小成", "驾轻就熟", "豁然贯通", "出类拔萃", "登峰造极",
                                    "举世无双", "一代天骄", "震古铄今", "深不可测", "返璞归真" };
		int[] arrLevelLimits = { 0, 20, 40, 80, 160, 320, 640, 1280, 2560, 5120, 10240, 20480, 40960, 81920, 163940};
		int levelIndex = 0;
		// Finds the first limit knum does not exceed and names the band below it: knum 30 passes 0
		// and 20, stops at 40 with levelIndex 2, and returns arrTypeName[1]. Values up to 20,
		// including 0 and negatives, give arrTypeName[0]; above the last limit levelIndex reaches
		// 15 and gives arrTypeName[14].
		for(int i = 0; i < 15; ++i) {
			if(knum <= arrLevelLimits[levelIndex]) {
				break;
			}
			levelIndex++;
		}
        return arrTypeName[Mathf.Max(levelIndex-1, 0)];
	}

	public static bool checkMarketComment() {
		s_queryMarketNumber++;
		// Prompts on the 3rd, 7th, 11th and so on call while the market flag is 0; doMarketComment
		// sets the flag to 1 and saves it, which stops further prompts.
		if(s_queryMarketNumber % 4 == 3 && UserData.g_bMarket == 0) {
			CommonUI.showMarketMessageBox(doMarketComment, cancelHandler);
			return true;
		}
		return false;
	}
	private static void cancelHandler(){}
	private static void doMarketComment() {
		Global.g_marketClick();
		UserData.g_bMarket = 1;
		PlayerPrefs.SetInt("bool_market", UserData.g_bMarket);
	}

    static public IEnumerator g_requestPermission()
    {
        yield return new WaitForSeconds(0.1f);
    }

	//广告看完中给的奖励
	public static void g_CSJ_RewardADOverToInvoke(string rewardName) {
		// Only "reward_money" is handled: it adds 50 coins, saved by addMoney, and refreshes
		// Canvas/moneyWindow, which must exist at that point.
		if(rewardName == "reward_money") {
			UserData.addMoney(50);
			GameObject.Find("Canvas/moneyWindow").GetComponent<MoneyWnd>().updateMoney();
		}
	}


	/// <summary>
	/// Empty callback for message boxes that need no action on confirm.
	/// </summary>
	public static void noHandle() {

	}


}
