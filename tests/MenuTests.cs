/*
 * Tests the menu windows and the settings that last across scenes. It uses RoundPlayTest's ling
 * paths and SolveRound. Each setting switch changes its label, its PlayerPrefs key and the looping
 * background music. The agreement and privacy windows log an OpenURL call to pages that ship with
 * the game. The test panel turns on self-playing rounds and empties the user database. The coins
 * window shows amounts in three units and grows with a rewarded ad. The rating prompt follows a
 * count of finished rounds until the player says yes.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : RoundPlayTest
{
    const string Setting = "Canvas/SettingWindow/rect/";

    [Fact]
    public void SettingsSwitchesShowAndSaveTheirStateStopOrStartMusicAndOpenTheInfoWindows()
    {
        StartGame();
        Tap("Canvas/menu/settingBtn");
        Assert.Equal("开启", TextAt(Setting + "bottom_Panel/musicBtn/btnImg/Text"));
        Tap(Setting + "bottom_Panel/musicBtn");
        Assert.Equal("关闭", TextAt(Setting + "bottom_Panel/musicBtn/btnImg/Text"));
        // The fallback is the opposite of the expected value, so the assertion passes only if the
        // key was actually written.
        Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
        Assert.Null(MusicPlaying());
        Tap(Setting + "bottom_Panel/musicBtn");
        Assert.Equal("开启", TextAt(Setting + "bottom_Panel/musicBtn/btnImg/Text"));
        Assert.Equal(1, PlayerPrefs.GetInt("music", 0));
        Assert.Equal("sound/start", MusicPlaying());
        Tap(Setting + "bottom_Panel/soundBtn");
        Assert.Equal("关闭", TextAt(Setting + "bottom_Panel/soundBtn/btnImg/Text"));
        Assert.Equal(0, PlayerPrefs.GetInt("sound", 1));

        // 协议、隐私两页用 OpenURL 打开随游戏带的页面；反馈、关于是纯文字窗口；各自的关闭按钮关掉它
        string[][] windows = {
            new[] { "agreementBtn", "AgreementWnd", "agreement.html", "用户协议已在浏览器中打开。" },
            new[] { "privacyBtn", "PrivacyWnd", "privacy.html", "隐私政策已在浏览器中打开。" },
            new[] { "feedbackBtn", "FeedbackWnd", null, "如有问题或建议" },
            new[] { "aboutBtn", "AboutWnd", null, "诗词小游戏" } };
        // Each row lists the button, the window, the page file (or null for text-only windows) and
        // the start of the window's text.
        foreach (string[] w in windows)
        {
            Tap(Setting + "bottom_Panel/" + w[0]);
            Assert.StartsWith(w[3], TextAt("Canvas/" + w[1] + "/rect/Text"));
            if (w[2] != null)
            {
                string page = Path.Combine(Application.streamingAssetsPath, w[2]);
                Assert.Contains("OpenURL(file://" + page + ")", EngineHost.Log);
                Assert.True(File.Exists(page));
            }
            Tap("Canvas/" + w[1] + "/rect/closeBtn");
            Assert.False(Shown("Canvas/" + w[1]));
        }
        Tap(Setting + "backBtn");
        Assert.False(Shown("Canvas/SettingWindow"));
    }

    [Fact]
    public void MusicAndSoundSwitchedOffStayOffInARound()
    {
        StartGame();
        Tap("Canvas/menu/settingBtn");
        Tap(Setting + "bottom_Panel/musicBtn");
        Tap(Setting + "bottom_Panel/soundBtn");
        Tap(Setting + "backBtn");
        Tap("Canvas/menu/feihuaBtn");
        Wait(1);
        // Opens the first ling and then the first poem in its list.
        Tap(Ling);
        Tap(LingRow + "1");
        Wait(1);
        Assert.Null(MusicPlaying());
        Tap(PathOf(UserData.g_currTimu.getOptionBlockList()[0]));
        foreach (AudioSource source in Global.g_audioManager.GetComponents<AudioSource>())
        {
            // The check passes if no source holds a clip named "sound/select", so tapping a block
            // makes no select sound.
            Assert.True(source.clip == null || source.clip.name != "sound/select");
        }
    }

    [Fact]
    public void TestPanelAutoTestPlaysKeywordAndFeihuaRoundsByThemselvesAndClearingEmptiesTheUserData()
    {
        UserDBHandler.cleanUserData(); // 用户库还没打开时也能清
        PlayerPrefs.SetInt("money", 10000);
        StartGame();
        Tap("Canvas/menu/testBtn");
        Assert.Equal("Global.g_bTestMode = false", TextAt("Canvas/TestWnd/rect/top_Panel/autoTestBtn/Text"));
        Tap("Canvas/TestWnd/rect/top_Panel/autoTestBtn");
        Assert.Equal("Global.g_bTestMode = true", TextAt("Canvas/TestWnd/rect/top_Panel/autoTestBtn/Text"));
        Tap("Canvas/TestWnd/rect/backBtn");
        Assert.False(Shown("Canvas/TestWnd"));

        Tap("Canvas/menu/shsbBtn");
        Wait(60);
        // With test mode on, sixty seconds in the keyword mode must finish at least two rounds
        // without any taps; the same holds for the ling mode below.
        Assert.True(UserDBHandler.readFinishedSHSBID().Count >= 2);
        Open("StartScene");
        Tap("Canvas/menu/feihuaBtn");
        Wait(60);
        Assert.True(UserDBHandler.readFinishedFeiHuaID().Count >= 2);

        // 自动局只用答案提示，不收宝物：宝物和收藏的诗用游戏自己的调用存进去
        UserDBHandler.savePrize("book_01", "诗经", "1");
        UserDBHandler.saveLovePoem(DBHandler.getPoem("1"));
        Open("StartScene");
        Tap("Canvas/menu/testBtn");
        Tap("Canvas/TestWnd/rect/top_Panel/autoTestBtn");
        // A second tap switches test mode off again before the database is cleared.
        Assert.Equal("Global.g_bTestMode = false", TextAt("Canvas/TestWnd/rect/top_Panel/autoTestBtn/Text"));
        Tap("Canvas/TestWnd/rect/top_Panel/cleanUserDBBtn");
        Wait(1);
        // Clearing also closes the test window and returns to the menu; all four user-data queries
        // come back empty.
        Assert.False(Shown("Canvas/TestWnd"));
        Assert.True(Shown("Canvas/menu/shsbBtn"));
        Assert.Empty(UserDBHandler.readFinishedSHSBID());
        Assert.Empty(UserDBHandler.readFinishedFeiHuaID());
        Assert.Empty(UserDBHandler.queryUserPrize());
        Assert.Empty(UserDBHandler.queryLovePomeInfo());
    }

    [Fact]
    public void CoinsWindowOpensFromEachGameAndTheRewardAdAddsFiftyCoins()
    {
        PlayerPrefs.SetInt("money", 12345);
        StartGame();
        Tap("Canvas/menu/feihuaBtn");
        Wait(1);
        Tap(Ling);
        Tap(LingRow + "1");
        Wait(1);
        Tap("Canvas/BG/topPanel/moneyBtn");
        // 12345 coins split as 1 × 10000 (gold), 2 × 1000 (silver) and 345 (copper).
        Assert.Equal("1两黄金, 2两白银, 345文铜钱", TextAt("Canvas/moneyWindow/rect/moneyTxt"));
        // The ad callback with the tag "reward_money" adds 50 and refreshes the open window; any
        // other tag adds nothing.
        Global.g_CSJ_RewardADOverToInvoke("reward_money");
        NoErrors();
        Assert.Equal("1两黄金, 2两白银, 395文铜钱", TextAt("Canvas/moneyWindow/rect/moneyTxt"));
        Assert.Equal(12395, PlayerPrefs.GetInt("money"));
        Global.g_CSJ_RewardADOverToInvoke("reward_other");
        Assert.Equal(12395, PlayerPrefs.GetInt("money"));
        Tap("Canvas/moneyWindow/rect/closeBtn");
        Assert.False(Shown("Canvas/moneyWindow"));

        string[][] games = { new[] { "ktcsBtn", "topPanel" }, new[] { "telrevanBtn", "topPanel" }, new[] { "wtBtn", "TitlePanel" } };
        foreach (string[] game in games)
        {
            Open("StartScene");
            Tap("Canvas/menu/" + game[0]);
            Wait(1);
            Tap("Canvas/BG/levelPanel/level1");
            Wait(1);
            // The third mode's coin button sits under TitlePanel rather than topPanel.
            Tap("Canvas/BG/" + game[1] + "/moneyBtn");
            Assert.Equal("1两黄金, 2两白银, 395文铜钱", TextAt("Canvas/moneyWindow/rect/moneyTxt"));
            Tap("Canvas/moneyWindow/rect/closeBtn");
            Assert.False(Shown("Canvas/moneyWindow"));
        }
    }

    [Fact]
    public void MarketPromptAsksOnTheThirdFinishAndEveryFourthAfterUntilYesSendsTheMarketAddress()
    {
        OpenLingPicker();
        Tap(Ling);
        for (int n = 1; n <= 11; n++)
        {
            Tap(LingRow + "1");
            Wait(1);
            SolveRound();
            // The prompt must appear after finishes 3 and 7 and after no others, which is the
            // third finish and then every fourth. After the yes at 7, it is gone at 11.
            Assert.True((n == 3 || n == 7) == Shown(MsgBox), "finish " + n);
            if (n == 3)
            {
                Assert.Contains("应用市场", TextAt(MsgBox + "/rect/Text"));
                Tap(MsgBox + "/rect/cancelBtn");
                // Cancel sends nothing to the market.
                Assert.DoesNotContain(EngineHost.Log, line => line.Contains("market://"));
            }
            if (n == 7)
            {
                Tap(MsgBox + "/rect/sureBtn");
                Assert.Contains(EngineHost.Log, line => line.Contains("startActivity") && line.Contains("market://details?id=com.example.poemgame"));
                // Yes starts the market activity and saves bool_market = 1, which is what stops
                // the prompt at finish 11.
                Assert.Equal(1, PlayerPrefs.GetInt("bool_market"));
            }
            Tap(Finish + "/nextBtn");
            Wait(1);
        }
    }

    [Fact]
    public void MarketPromptIsNotAskedAgainAfterASavedYes()
    {
        // A saved yes suppresses the prompt even on the third finish.
        PlayerPrefs.SetInt("bool_market", 1);
        OpenLingPicker();
        Tap(Ling);
        for (int n = 1; n <= 3; n++)
        {
            Tap(LingRow + "1");
            Wait(1);
            SolveRound();
            Assert.False(Shown(MsgBox));
            Tap(Finish + "/nextBtn");
            Wait(1);
        }
    }
}
