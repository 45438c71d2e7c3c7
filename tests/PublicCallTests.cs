/*
 * Calls the game's public static methods and user-database calls directly and checks what they
 * return or store. It sets up one appreciation round by writing the round parameters and opening
 * GameScene. The tests cover loved poems, platform calls recorded in the engine log, the
 * once-a-day coin, UserData.writeData into PlayerPrefs, unlocked-poem and prize lists after real
 * rounds, and the text shown for coin amounts and knowledge levels at the edges of their ranges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PublicCallTests : RoundPlayTest
{
    [Fact]
    public void ShangxiRoundFinishShowsReturnInsteadOfNextAndSavesNothingAndFailBackGoesToStart()
    {
        StartGame();
        // Writing the round parameters before loading GameScene picks the round without going
        // through the menus; id "3" gives the poem whose title is checked below.
        UserData.g_currTimuPara.mode = TIMU_MODE.MODE_SHANGXI;
        UserData.g_currTimuPara.timuID = "3";
        Open("GameScene");
        Assert.Equal("登鹳雀楼", UserData.g_currTimu.m_shichi.m_title);
        SolveRound();
        Assert.True(Shown(Finish + "/returnBtn"));
        Assert.False(Shown(Finish + "/nextBtn"));
        Assert.Equal("+0", TextAt(Finish + "/Panel2/knum/v"));
        // Substring(1) drops the leading "+" of the reward text, so the stored money is the
        // starting 50 plus the amount shown. Knowledge points stay at 1 and nothing is saved to
        // the database.
        Assert.Equal(50 + int.Parse(TextAt(Finish + "/Panel2/money/v").Substring(1)), PlayerPrefs.GetInt("money"));
        Assert.Equal(1, PlayerPrefs.GetInt("knum", 1));
        Assert.Empty(UserDBHandler.readFinishedSHSBID());
        Assert.Empty(UserDBHandler.readFinishedFeiHuaID());
        Assert.Empty(UserDBHandler.queryUserPrize());
        Tap(Finish + "/returnBtn");
        Wait(1);
        Assert.True(Shown("Canvas/menu/shsbBtn"));

        Open("GameScene");
        // The same round parameters are still set, so GameScene opens the same poem again;
        // swapping m_bushu times uses up every step.
        RunOutOfSteps(UserData.g_currTimu.m_bushu);
        Tap(Fail + "backBtn");
        Wait(1);
        Assert.True(Shown("Canvas/menu/shsbBtn"), Screen());
    }

    [Fact]
    public void LovedPoemsAndroidCallsDailyCheckAndSavedSettingsWorkAsCalls()
    {
        StartGame();
        RAW_POEM poem = DBHandler.getPoem("9");
        poem.timuID = "9";
        Assert.False(UserDBHandler.queryLoveShici("9"));
        UserDBHandler.saveLovePoem(poem);
        // Saving the same poem twice still leaves only one loved entry.
        UserDBHandler.saveLovePoem(poem);
        Assert.True(UserDBHandler.queryLoveShici("9"));
        List<RAW_POEM> loved = UserDBHandler.queryLovePomeInfo();
        Assert.Single(loved);
        // poemid comes back as the int 9, while timuID is the string "9".
        Assert.Equal(new object[] { 9, "9", "枫桥夜泊", "张继", "唐" }, new object[] { loved[0].poemid, loved[0].timuID, loved[0].name, loved[0].author, loved[0].age });
        UserDBHandler.delFromLoveShici("9");
        Assert.False(UserDBHandler.queryLoveShici("9"));
        Assert.Empty(UserDBHandler.queryLovePomeInfo());

        Global.g_feedback();
        Assert.Contains("currentActivity.Call(feedback)", EngineHost.Log);
        Global.g_marketClick();
        Assert.Contains(EngineHost.Log, line => line.Contains("startActivity") && line.Contains("market://details?id=com.example.poemgame"));
        Global.g_myAppClick();
        Assert.Contains("OpenURL(market://details?id=com.example.otherapp)", EngineHost.Log);

        // The first call of the day returns true and stores today's date as yyyy-MM-dd; a second
        // call on the same day returns false.
        Assert.True(Global.g_dailyAddCoin());
        Assert.False(Global.g_dailyAddCoin());
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), PlayerPrefs.GetString("DATE"));

        UserData.g_music = false;
        UserData.g_languageType = MyLanguageType.LAN_TYPE_CH_TR;
        UserData.g_bMarket = 1;
        UserData.writeData();
        Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
        // Sound is not changed here and is written as 1; LAN_TYPE_CH_TR is written as "CH_TR".
        Assert.Equal(1, PlayerPrefs.GetInt("sound", 0));
        Assert.Equal("CH_TR", PlayerPrefs.GetString("language"));
        Assert.Equal(1, PlayerPrefs.GetInt("bool_market"));
        NoErrors();
    }

    [Fact]
    public void UnlockedPoemsAndPrizeListsFollowFinishedRounds()
    {
        OpenLingPicker();
        Tap(Ling);
        PlayLingPoem(1);
        Open("StartScene");
        Tap("Canvas/menu/shsbBtn");
        Wait(1);
        // "#2" selects the second list item with that name, so this is the second entry of the
        // book list.
        Tap("Canvas/SelectBook/rect/bottom_Panel/ScrollViewVertical/Viewport/Content/prizeListItem(Clone)#2");
        Tap("Canvas/SelectKeyword/kwPanel/kw1");
        Wait(2);
        Tap(MsgBox + "/rect/sureBtn");
        string keywordPoem = UserData.g_currTimu.m_shichi.m_poemInfo.name;
        SolveRound();

        // One ling round and one keyword round have been played. Category 0 (with true) holds only
        // the ling poem with timuID "1", category 2 holds only the keyword poem, and category 1 is
        // empty.
        List<RAW_POEM> feihua = UserDBHandler.queryUnlockPomeInfo(0, true);
        Assert.Equal(new[] { "静夜思" }, feihua.ConvertAll(p => p.name));
        Assert.Equal("1", feihua[0].timuID);
        Assert.Equal(new[] { keywordPoem }, UserDBHandler.queryUnlockPomeInfo(2, false).ConvertAll(p => p.name));
        Assert.Empty(UserDBHandler.queryUnlockPomeInfo(1, false));

        List<string> codes = UserDBHandler.queryUserPrize();
        Assert.NotEmpty(codes);
        string[] kinds = { "book", "people", "culture" };
        for (int type = 1; type <= 3; type++)
        {
            // Types 1, 2 and 3 match codes containing "book", "people" and "culture", in the same
            // order as queryUserPrize returns them.
            List<RAW_PRIZE> list = UserDBHandler.getPrizeItemListByType(type.ToString());
            List<string> expected = codes.FindAll(c => c.Contains(kinds[type - 1]));
            Assert.Equal(expected, list.ConvertAll(p => p.code));
            foreach (RAW_PRIZE prize in list)
            {
                Assert.Equal(DBHandler.queryPrizeName(prize.code), prize.name);
            }
        }
    }

    [Fact]
    public void CoinAndLevelTextsAtTheirBoundaries()
    {
        Assert.Equal("0文铜钱", Global.g_coinChangeToDisplayTxt(0, true));
        Assert.Equal("0文铜钱", Global.g_coinChangeToDisplayTxt(0, false));
        Assert.Equal("345文铜钱", Global.g_coinChangeToDisplayTxt(345, true));
        // With true, only the largest unit is shown, and "..." is added when a remainder exists:
        // 10000 gives "1两黄金" and 12345 gives "1两黄金...".
        Assert.Equal("1两黄金", Global.g_coinChangeToDisplayTxt(10000, true));
        Assert.Equal("1两黄金...", Global.g_coinChangeToDisplayTxt(12345, true));
        Assert.Equal("1两黄金, 2两白银, 345文铜钱", Global.g_coinChangeToDisplayTxt(12345, false));
        // With false, units that are zero are skipped: 1005 is 1 silver and 5 copper, and 10001 is
        // 1 gold and 1 copper.
        Assert.Equal("1两白银, 5文铜钱", Global.g_coinChangeToDisplayTxt(1005, false));
        Assert.Equal("1两黄金, 1文铜钱", Global.g_coinChangeToDisplayTxt(10001, false));

        Assert.Equal("初学乍练", Global.g_knumChangeToDisplayTxt(0));
        Assert.Equal("初学乍练", Global.g_knumChangeToDisplayTxt(1));
        Assert.Equal("初学乍练", Global.g_knumChangeToDisplayTxt(20));
        // The level names change between 20 and 21 and again between 163940 and 163941.
        Assert.Equal("略知一二", Global.g_knumChangeToDisplayTxt(21));
        Assert.Equal("深不可测", Global.g_knumChangeToDisplayTxt(163940));
        Assert.Equal("返璞归真", Global.g_knumChangeToDisplayTxt(163941));
    }
}
