/*
 * Drives the ling picker screen by tapping scene paths and checks shown text, lock icons, the
 * saved lingPaiEnableNum and the finished-poem ids. It covers unlocking by count, a poem list that
 * marks finished poems with 已完成, replaying a finished poem, and a flower round that ends before
 * the prize would appear. A round is played by tapping a row of a ling's list, letting time pass,
 * solving it, and pressing the finish panel's nextBtn, which returns to that ling's list.
 */
using UnityEngine;
using Xunit;

public class FeihuaTests : RoundPlayTest
{
    [Fact]
    public void LingPickerUnlocksSavedCountAndAPoemPlaysAFlowerRoundThenShowsItFinished()
    {
        // A saved count of 2 leaves entries one and two open and three and four locked, as the
        // asserts below check.
        PlayerPrefs.SetInt("lingPaiEnableNum", 2);
        OpenLingPicker();
        Assert.Equal("花", TextAt(Ling + "#2/Text"));
        Assert.False(Shown(Ling + "/Image/lock"));
        Assert.False(Shown(Ling + "#2/Image/lock"));
        Assert.True(Shown(Ling + "#3/Image/lock"));
        Assert.True(Shown(Ling + "#4/Image/lock"));
        Tap(Ling + "#3");
        // Tapping a locked entry must not open the poem list panel.
        Assert.False(Shown("Canvas/BG/rectLingList"));

        Tap(Ling + "#2");
        Assert.Equal("花", TextAt("Canvas/BG/rectLingList/top_Panel/Text"));
        Assert.Equal("花落知多少", TextAt(LingRow + "1/zhaiYao"));
        Assert.Equal("误入藕花深处", TextAt(LingRow + "2/zhaiYao"));
        Assert.Equal("", TextAt(LingRow + "1/finishTxt"));
        Tap("Canvas/BG/rectLingList/backBtn");
        Assert.False(Shown("Canvas/BG/rectLingList"));
        Assert.True(Shown(Ling + "#2"));

        Tap(Ling + "#2");
        Tap(LingRow + "1");
        Wait(1);
        Assert.Equal("春晓", UserData.g_currTimu.m_shichi.m_title);
        // Row 1 of this ling is the poem 春晓, and its round must offer at least one TYPE_HUA block
        // among the options.
        Assert.Contains(UserData.g_currTimu.getOptionBlockList(), b => b.GetComponent<Block>().m_type == Block.BLOCK_TYPE.TYPE_HUA);
        SolveRound();
        Tap(Finish + "/nextBtn");
        Wait(1);

        // 回到这个令的列表，做完的那首标上“已完成”；只做了一首，下一个令还锁着
        Assert.Equal("已完成", TextAt(LingRow + "1/finishTxt"));
        Assert.Equal("", TextAt(LingRow + "2/finishTxt"));
        // Only the id of the one poem played is recorded as finished, so the second row stays
        // blank and entry three stays locked.
        Assert.Equal(new[] { "3" }, UserDBHandler.readFinishedFeiHuaID());
        Tap("Canvas/BG/rectLingList/backBtn");
        Assert.True(Shown(Ling + "#3/Image/lock"));
    }

    [Fact]
    public void FinishingAllPoemsOfTheNewestLingUnlocksTheNextButReplayingAnOlderLingDoesNot()
    {
        OpenLingPicker();
        Tap(Ling);
        PlayLingPoem(1);
        PlayLingPoem(2);
        Assert.Equal(2, PlayerPrefs.GetInt("lingPaiEnableNum"));
        Tap("Canvas/BG/rectLingList/backBtn");
        Assert.False(Shown(Ling + "#2/Image/lock"));
        Assert.True(Shown(Ling + "#3/Image/lock"));

        // 再玩“月”里已做完的一首：不出宝物，也不再多解锁
        Tap(Ling);
        Tap(LingRow + "1");
        // Six seconds pass the time at which a prize would show, so a finished poem that is played
        // again must show none.
        Wait(6);
        Assert.False(Shown("Canvas/prize_container/prize_item"));
        SolveRound();
        Tap(Finish + "/nextBtn");
        Wait(1);
        Tap("Canvas/BG/rectLingList/backBtn");
        Assert.True(Shown(Ling + "#3/Image/lock"));
        Assert.Equal(2, PlayerPrefs.GetInt("lingPaiEnableNum"));
    }

    [Fact]
    public void AFlowerRoundFinishedBeforeThePrizeTimeShowsNoPrizeAndRaisesNoError()
    {
        OpenLingPicker();
        Tap(Ling);
        Tap(LingRow + "1");
        EngineHost.Step();
        SwapUntilSolved();
        // The round must be solved before its counter reaches 5, so the wait below passes the
        // prize time after the round has already ended.
        Assert.True(UserData.g_currTimu.m_timeCounter < 5);
        Wait(6);
        Assert.True(Shown(Finish));
        Assert.False(Shown("Canvas/prize_container/prize_item"));
    }
}
