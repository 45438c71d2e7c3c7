/*
 * Holds the player's settings and progress as static fields and loads or saves them through
 * PlayerPrefs. readData fills the fields from stored keys with defaults; money and knum are saved
 * at once by addMoney and addKNum, while writeData saves only music, sound, language and the
 * market flag.
 */
using System;
using UnityEngine;

/// <summary>
/// Per-run state that is never saved; readData resets ling to empty.
/// </summary>
public class UserRunningData
{
    public string ling;
    public bool bFinished_feihuaTimu;
    public UserRunningData()
    {
    }
}

[System.Serializable]
public class UserData
{
    
    public static bool g_music = true;
    public static bool g_sound = true;
    public static PassInfo g_currPassInfo;
    public static TimuPara g_currTimuPara = new TimuPara();
    public static TIMU_DIFF g_timuDefaultDiffLevel = TIMU_DIFF.DIFF_EASY;

    public static MyLanguageType g_languageType;
    public static int g_money = 0;
    public static int g_knum;
    public static bool g_bFirstRun = false;
    /// <summary>
    /// 0 until the player goes to the store from the rating prompt, then 1; saved under
    /// "bool_market".
    /// </summary>
    public static int g_bMarket = 0;
    public static string g_lastLoginDay = "";
    public static Timu g_currTimu = null;
    public static int g_bFirstActive = 1;  //游戏是否是第一次被激活 0已经激活过了 1没有激活过


    public static int g_lingPaiEnableNum = 1;  //令牌当前剩余的可用个数

    public static int g_shsbcurrGather = 1; //闯天关选的是第几套书

    public static int g_bmark = 0; //中途增加了几个书本

	public static int g_ktcsEnableNum = 1;       //看图猜诗已开放到第几关
	public static int g_telrevanEnableNum = 1;       //偶得佳句已开放到第几关
    public static int g_cyscEnableNum = 1;       //成语与诗词已开放到第几关

    public static UserRunningData g_runningData = new UserRunningData();

    /// <summary>
    /// Each setting falls back to a default when its key is missing: sound, music and firstRun on,
    /// money 50, knum 1, each unlocked level count 1.
    /// </summary>
    public static void readData()
    {
        //音效
        int intSound = PlayerPrefs.GetInt("sound", 1);
        if(intSound == 1) {
            g_sound = true;
        } else {
            g_sound = false;
        }
        //音乐
        int intMusic = PlayerPrefs.GetInt("music", 1);
        if(intMusic == 1) {
            g_music = true;
        } else {
            g_music = false;
        }
        int firstRun = PlayerPrefs.GetInt("firstRun",1);
        if(firstRun == 1) {
            g_bFirstRun = true;
        } else {
            g_bFirstRun = false;
        }
        //语言版本
        string language = PlayerPrefs.GetString("language");
        //有语言版本数据
        if(language == "CH") {
            // A stored "CH" or "CH_TR" wins; any other value, including the empty default, falls
            // back to the system language.
            g_languageType = MyLanguageType.LAN_TYPE_CH;
        } else if(language == "CH_TR") {
            g_languageType = MyLanguageType.LAN_TYPE_CH_TR;
        } else {
            g_languageType = Global.g_getCurrLanguageType();
        } 
        g_lastLoginDay = PlayerPrefs.GetString("LastLoginDay", "");
        //钱
        g_money = PlayerPrefs.GetInt("money", 50);        
        //等级
        g_knum = PlayerPrefs.GetInt("knum", 1);
        //第一次激活
        g_bFirstActive = PlayerPrefs.GetInt("first_active", 1);
        //弹出五星评论
        g_bMarket = PlayerPrefs.GetInt("bool_market", 0);
        //令牌剩余个数
        g_lingPaiEnableNum = PlayerPrefs.GetInt("lingPaiEnableNum", 1);
        //看图猜诗开放的关卡
        g_ktcsEnableNum = PlayerPrefs.GetInt("ktcsEnableNum", 1);
        //偶得佳句开放的关卡
        g_telrevanEnableNum = PlayerPrefs.GetInt("telrevanEnableNum", 1);
        //成语与诗词开放的关卡
        g_cyscEnableNum = PlayerPrefs.GetInt("cyscEnableNum", 1);

        g_bmark = PlayerPrefs.GetInt("bmark", 0);

        g_runningData.ling = "";
    }

    public static void saveLastLoginDay(string daystr) {
        g_lastLoginDay = daystr;
        PlayerPrefs.SetString("LastLoginDay", g_lastLoginDay);
    }

    /// <summary>
    /// Booleans are stored as 1 or 0; any language other than LAN_TYPE_CH is stored as "CH_TR".
    /// </summary>
    public static void writeData()
    {
        //保存音乐
        if(g_music) {
            PlayerPrefs.SetInt("music", 1);
        } else { 
            PlayerPrefs.SetInt("music", 0);
        }
        //保存音效
        if( g_sound) { 
            PlayerPrefs.SetInt("sound", 1);
        } else {
            PlayerPrefs.SetInt("sound", 0);
        }
        //保存语言版本
        if(g_languageType == MyLanguageType.LAN_TYPE_CH) {
            PlayerPrefs.SetString("language", "CH");
        } else {
            PlayerPrefs.SetString("language", "CH_TR");
        }   

        PlayerPrefs.SetInt("bool_market", g_bMarket);
    }

    //金钱+-
    public static void addMoney(int num) {
        // A negative num subtracts; the new total is saved immediately and has no lower bound.
        g_money += num;
        saveMoney();
    }

    //等级+-
    public static void addKNum(int num) {
        g_knum += num;
        saveKNum();
    }

    //金钱保存
    public static void saveMoney() {
        PlayerPrefs.SetInt("money", g_money);
    }

    //等级保存
    public static void saveKNum() {
        PlayerPrefs.SetInt("knum", g_knum);
    }

    public static void setCurrTimu(Timu tm) {
        g_currTimu = tm;
    }

    /// <summary>
    /// Stores 0 so the next readData sets g_bFirstRun false; the in-memory flag is left unchanged.
    /// </summary>
    public static void modifyFirstRunFlag() {
        PlayerPrefs.SetInt("firstRun", 0);
    }
}
