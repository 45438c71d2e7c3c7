/*
 * Checks the start menu against saved player prefs. The first test opens each mode's scene from
 * its menu button, checks one label there and backs out. The second test checks that the settings
 * window matches the saved music and sound flags, and that the single AudioManager survives scene
 * changes without being duplicated.
 */
using UnityEngine;
using Xunit;

public class StartTests : RoundPlayTest
{
    [Fact]
    public void StartShowsSavedCoinsPlaysMusicAndEachModeButtonOpensItsScene()
    {
        PlayerPrefs.SetInt("money", 12345);
        StartGame();
        // The saved 12345 is not printed raw: the menu shows this abbreviated coin label instead,
        // and it is checked again at the end after every scene round trip.
        Assert.Equal("1两黄金...", TextAt("Canvas/menu/moneyTxt"));
        Assert.Equal("sound/start", MusicPlaying());

        Tap("Canvas/menu/shsbBtn");
        Wait(1);
        Assert.Equal("启蒙", TextAt("Canvas/SelectBook/rect/bottom_Panel/ScrollViewVertical/Viewport/Content/prizeListItem(Clone)/name"));
        Tap("Canvas/SelectBook/rect/backBtn");
        Wait(1);

        Tap("Canvas/menu/feihuaBtn");
        Wait(1);
        Assert.Equal("月", TextAt(Ling + "/Text"));
        Tap("Canvas/BG/rectSelLing/backBtn");
        Wait(1);

        // Each entry pairs a menu button name with the title its level-select scene must show; all
        // three games must open with level 1 listed.
        string[][] levelGames = { new[] { "ktcsBtn", "看图猜诗" }, new[] { "telrevanBtn", "偶得佳句" }, new[] { "wtBtn", "成语与诗词" } };
        foreach (string[] game in levelGames)
        {
            Tap("Canvas/menu/" + game[0]);
            Wait(1);
            Assert.Equal(game[1], TextAt("Canvas/BG/titleText"));
            Assert.Equal("1", TextAt("Canvas/BG/levelPanel/level1/Text"));
            Tap("Canvas/BG/backBtn");
            Wait(1);
        }
        Assert.Equal("1两黄金...", TextAt("Canvas/menu/moneyTxt"));
    }

    [Fact]
    public void StartReadsSavedSettingsAndKeepsOneAudioManagerAcrossScenes()
    {
        PlayerPrefs.SetInt("music", 0);
        PlayerPrefs.SetInt("sound", 1);
        PlayerPrefs.SetInt("money", 0);
        StartGame();
        Assert.Equal("0文铜钱", TextAt("Canvas/menu/moneyTxt"));
        // With the music pref at 0, no track is playing on the start screen.
        Assert.Null(MusicPlaying());
        Tap("Canvas/menu/settingBtn");
        Assert.Equal("关闭", TextAt("Canvas/SettingWindow/rect/bottom_Panel/musicBtn/btnImg/Text"));
        Assert.Equal("开启", TextAt("Canvas/SettingWindow/rect/bottom_Panel/soundBtn/btnImg/Text"));
        Tap("Canvas/SettingWindow/rect/backBtn");

        // 声音管理跟着换场景留下，回到开始界面也不再多造一个
        Tap("Canvas/menu/feihuaBtn");
        Wait(1);
        Assert.True(Shown("AudioManager"));
        Tap("Canvas/BG/rectSelLing/backBtn");
        Wait(1);
        Assert.True(Shown("AudioManager"));
        // A second object with the same name would show up under the "#2" suffix, so its absence
        // means the start scene did not create another manager.
        Assert.False(Shown("AudioManager#2"));
    }
}
