// 闯天关的一局（Timu）：交换、步数、结束与失败对话框、各种帮助、宝物
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Keyword-mode rounds started from book 1, keyword 1. Money is put into PlayerPrefs first, and
/// coins, steps and the database are checked afterwards.
/// </summary>
public class RoundTests : ShsbGameTest
{
    const string Tool = Board + "/toolRect/";
    const string Title = Board + "/titleRect/";
    const string MeanTip = "Canvas/BG/topPanel/meanTipRect/ScrollRect/content";

    void StartRound(int money = 50)
    {
        // Money is stored before any scene opens, so the round's coin text starts from this value.
        PlayerPrefs.SetInt("money", money);
        OpenBook(1);
        PlayKeyword(Kw + "1");
    }

    /// <summary>
    /// Counts screen lines that end with the text; toast messages are counted this way.
    /// </summary>
    static int Count(string text) { return Screen().Split('\n').Count(l => l.EndsWith(text)); }

    [Fact]
    public void SwapsFixCellsAndSolvingThePoemOpensFinishDialogThatPaysAndSaves()
    {
        StartRound();
        int total = OpenCells().Count;
        GameObject cell = OpenCells()[0];
        Fix(cell);
        // The step count starts equal to the number of open cells, and one correct swap uses one
        // step.
        Assert.Equal("步数：" + (total - 1) + "/" + total, TextAt(Steps));
        Assert.Equal(B(cell).m_txt, TextAt(PathOf(cell.gameObject) + "/Text"));
        Assert.False(Shown(PathOf(cell.gameObject) + "/block"));

        // 一行全部换对：整行显示原文，再没有可点的方块
        Line line = cell.transform.parent.GetComponent<Line>();
        foreach (GameObject b in line.m_blankList)
        {
            if (B(b).m_status == Blank.BLANK_STATE.OPTION) Fix(b);
        }
        string linePath = PathOf(line.gameObject);
        Assert.Equal(string.Concat(line.m_blankList.Select(b => B(b).m_txt)),
                     string.Concat(line.m_blankList.Select(b => TextAt(PathOf(b.gameObject) + "/Text"))));
        // Dump lines look like "path (x,y)", so "/block " with a space matches the block objects
        // themselves; no block may be left under the finished line.
        Assert.DoesNotContain(Screen().Split('\n'), l => l.StartsWith(linePath + "/") && l.Contains("/block "));
        Assert.True(line.checkFinish());

        SolveAll();
        int left = StepsLeft();
        Assert.Equal("容易", TextAt(Finish + "Panel2/diffLevel/v"));
        Assert.Equal(left + "/" + total, TextAt(Finish + "Panel2/bushu/v"));
        // On the easy level the reward is 5 plus the steps left, so money is 55 + left from the
        // start of 50. Knowledge points go from 1 to 2, or to 3 if the prize was also won.
        Assert.Equal("+" + (5 + left), TextAt(Finish + "Panel2/money/v"));
        int points = Shown(Finish + "Panel1/gongxiPrize/Image") ? 2 : 1;       // 宝物另算一点
        Assert.Equal("+" + points, TextAt(Finish + "Panel2/knum/v"));
        Assert.Equal(55 + left, PlayerPrefs.GetInt("money", 0));
        Assert.Equal(1 + points, PlayerPrefs.GetInt("knum", 0));
        Assert.Single(UserDBHandler.readFinishedSHSBID());
        // The finished round is saved once and counts toward book 1.
        Assert.Equal(1, UserDBHandler.getFinishedSHSBGatherNum(1));

        Tap(Finish + "closeBtn");
        Assert.False(Shown(Finish + "nextBtn"));
        Assert.Empty(OpenCells());
    }

    [Fact]
    public void RunningOutOfStepsOpensFailDialogWhoseCloseRestartAndBackWork()
    {
        StartRound();
        int total = OpenCells().Count;
        // Each swap of a pair that never fits uses one step, so total swaps bring the count to 0
        // and no cell is fixed.
        RunOutOfSteps(total);
        Assert.Equal("容易", TextAt(Fail + "Panel/diffLevel/v"));
        Assert.Equal("步数：0/" + total, TextAt(Steps));
        Assert.Equal(total, OpenCells().Count);

        Tap(Fail + "closeBtn");
        Assert.False(Shown(Fail + "restartBtn"));
        RunOutOfSteps(1);                   // 没步数了再换一次，又失败
        Tap(Fail + "restartBtn");
        Assert.False(Shown(Fail + "restartBtn"));
        Assert.Equal("步数：" + total + "/" + total, TextAt(Steps));
        // The restart from the failure dialog costs 10 (50 → 40) and restores every step.
        Assert.Equal("40文铜钱", TextAt(Coins));

        RunOutOfSteps(total);
        Go(Fail + "backBtn");
        Assert.Equal("第一幕 启蒙", TextAt("Canvas/SelectKeyword/Title"));
        // A failed round saves nothing for the book.
        Assert.Equal(0, UserDBHandler.getFinishedSHSBGatherNum(1));
    }

    [Fact]
    public void MoreDifficultReplaysThePoemHarderWithoutPrizeAndPaysMore()
    {
        StartRound();
        // 挖空数：容易留 60% 原字，一般留 30%，困难不留（洗牌时碰巧放对的同字格也算对）
        int cells = Round.m_blankList.Count;
        int easy = OpenCells().Count;
        // Example: with 20 cells, easy keeps 12 and opens at most 8, medium keeps 6 and opens at
        // most 14, and hard may open all 20. Each higher level must open more cells than the one
        // before.
        Assert.InRange(easy, 1, cells - (int)(cells * 0.6f));
        SolveAll();

        Tap(Finish + "moreDiffBtn");
        Assert.False(Shown(Finish + "nextBtn"));
        int medium = OpenCells().Count;
        Assert.InRange(medium, easy + 1, cells - (int)(cells * 0.3f));
        Assert.Equal("步数：" + medium + "/" + medium, TextAt(Steps));
        Wait(6);
        Assert.False(Shown(Prize));         // 宝物只在容易难度出现
        int money = PlayerPrefs.GetInt("money", 0);
        SolveAll();
        int left = StepsLeft();
        Assert.Equal("一般", TextAt(Finish + "Panel2/diffLevel/v"));
        // Medium pays 10 plus the steps left. Knowledge points stay at +0 because this poem has
        // already been saved.
        Assert.Equal("+" + (10 + left), TextAt(Finish + "Panel2/money/v"));
        Assert.Equal("+0", TextAt(Finish + "Panel2/knum/v"));       // 这首已经存过
        Assert.Equal(money + 10 + left, PlayerPrefs.GetInt("money", 0));

        Tap(Finish + "moreDiffBtn");
        int hard = OpenCells().Count;
        Assert.InRange(hard, medium + 1, cells);
        Assert.Equal("步数：" + hard + "/" + hard, TextAt(Steps));
    }

    [Fact]
    public void HelpsChargeTheirPriceAndShowTheirHelp()
    {
        StartRound();
        Tap(Tool + "tipBtn");               // 先得选一个方块
        // The answer hint without a selected block shows one toast and charges nothing.
        Assert.Equal(1, Count("请先选择一个位置"));
        Assert.Equal("50文铜钱", TextAt(Coins));

        GameObject cell = OpenCells()[0];
        Tap(PathOf(cell.gameObject) + "/block");
        Tap(Tool + "tipBtn");
        Wait(1);
        Assert.Equal(B(cell).m_txt, TextAt(PathOf(cell.gameObject) + "/Text"));
        // 正确的方块换了进来：余下的格子里的方块正好是它们缺的字
        Assert.Equal(OpenCells().Select(c => B(c).m_txt).OrderBy(t => t), OpenCells().Select(BlockText).OrderBy(t => t));
        Assert.Equal("45文铜钱", TextAt(Coins));

        Tap(Title + "titleTipBtn");
        Shici poem = Round.m_shichi;
        Assert.Equal(poem.m_title, TextAt(Title + "realTitle/title"));
        Assert.Equal(poem.m_author + "（" + poem.m_dynasty + "）", TextAt(Title + "realTitle/author"));
        // The title hint costs 2 (45 → 43) and shows the title and "author（dynasty）".
        Assert.Equal("43文铜钱", TextAt(Coins));

        Tap(Board + "/mainRect/sentence1/tipBtn");
        // The tip on sentence 1 costs 2 and shows that sentence's explanation after a newline.
        Assert.Equal("\n" + poem.m_explainSentenceList[1], TextAt(MeanTip));
        Assert.Equal("41文铜钱", TextAt(Coins));

        int total = Round.m_bushu;
        Fix(OpenCells()[0]);
        Tap(Tool + "restartBtn");
        Assert.Equal("重新来一次需要花费 10 文。", TextAt(Box + "Text"));
        Tap(Box + "cancelBtn");
        Assert.Equal("41文铜钱", TextAt(Coins));
        // Cancelling the 10-coin restart keeps both the coins and the step already used;
        // confirming it charges 10 and restores every step and open cell.
        Assert.Equal("步数：" + (total - 1) + "/" + total, TextAt(Steps));
        Tap(Tool + "restartBtn");
        Tap(Box + "sureBtn");
        Assert.Equal("31文铜钱", TextAt(Coins));
        Assert.Equal("步数：" + total + "/" + total, TextAt(Steps));
        Assert.Equal(total, OpenCells().Count);
        Assert.Equal(31, PlayerPrefs.GetInt("money", 0));
    }

    [Fact]
    public void StudyShowsThePoemAndStopsTheRoundClockUntilClosed()
    {
        StartRound();
        Tap(Tool + "studyBtn");
        Assert.Equal("学习研究需要花费 10 文。", TextAt(Box + "Text"));
        Tap(Box + "sureBtn");
        Assert.Equal("40文铜钱", TextAt(Coins));
        Assert.Equal(Round.m_shichi.m_poemInfo.name, TextAt("Canvas/poemDetailWin/rect/name"));
        Assert.Equal(Round.m_shichi.m_poemInfo.content, TextAt("Canvas/poemDetailWin/rect/content"));
        Wait(8);
        // Eight seconds with the study window open bring no prize, but four seconds after closing
        // it do, so time spent in the window does not count toward the prize.
        Assert.False(Shown(Prize));         // 钟停着，5 秒的宝物不来
        Tap("Canvas/poemDetailWin/rect/closeBtn");
        Wait(4);
        Assert.True(Shown(Prize), Screen());
    }

    [Fact]
    public void WithTooFewCoinsEachHelpToastsAndChargesNothing()
    {
        // One coin is too little for every help. Fixing a cell first makes a restart visible if
        // one happened.
        StartRound(1);
        int total = Round.m_bushu;
        Fix(OpenCells()[0]);
        GameObject cell = OpenCells()[0];
        Tap(PathOf(cell.gameObject) + "/block");
        Tap(Tool + "tipBtn");
        Tap(Title + "titleTipBtn");
        Tap(Board + "/mainRect/sentence0/tipBtn");
        Tap(Tool + "restartBtn");
        Tap(Box + "sureBtn");
        Tap(Tool + "studyBtn");
        Tap(Box + "sureBtn");
        // Five toasts come from the hint, title, sentence tip, restart and study; afterwards
        // nothing has changed or been charged.
        Assert.Equal(5, Count("钱财不够"));
        Wait(1);
        Assert.Equal("1文铜钱", TextAt(Coins));
        Assert.Equal(1, PlayerPrefs.GetInt("money", 0));
        Assert.Equal(Blank.BLANK_STATE.OPTION, B(cell).m_status);
        Assert.False(Shown(Title + "realTitle/title"));
        Assert.Equal("", TextAt(MeanTip));
        Assert.Equal("步数：" + (total - 1) + "/" + total, TextAt(Steps));
        Assert.False(Shown("Canvas/poemDetailWin/rect/name"));
    }

    [Fact]
    public void PrizeAppearsOnAnUnfinishedSentenceAndFinishingItWinsSavesAndShowsIt()
    {
        StartRound();
        Wait(3);
        Assert.True(Shown(Prize), Screen());
        // The prize is placed on a sentence that is not finished yet; tapping it only shows how to
        // win it.
        Assert.False(Obj(Prize).GetComponent<PrizeItem>().m_relatedSentence.GetComponent<Sentence>().checkFinish());
        Tap(Prize);
        Assert.Equal(1, Count("完成所在诗句即可获得此宝物！"));

        SolveAll();
        Assert.True(Shown(Finish + "Panel1/gongxiPrize/Image"));
        // Winning the prize adds one more knowledge point (+2 instead of +1) and saves exactly one
        // prize code.
        Assert.Equal("+2", TextAt(Finish + "Panel2/knum/v"));
        string code = Assert.Single(UserDBHandler.queryUserPrize());
        Tap(Finish + "Panel1/gongxiPrize/lookPrizeBtn");
        Assert.Equal(DBHandler.queryPrizeName(code), TextAt("Canvas/prizeDetail/rect/name"));
        Assert.Equal(DBHandler.queryPrizeInfo(code).review, TextAt("Canvas/prizeDetail/rect/review"));
    }

    [Fact]
    public void PrizeGoesOnlyToTheSentenceNotYetFinished()
    {
        // 500 coins pay for the answer hints at 5 each over the three rounds.
        PlayerPrefs.SetInt("money", 500);
        for (int round = 0; round < 3; round++)     // 两句里随机选一句：多玩几局
        {
            OpenBook(1);
            Tap(Kw + "1");
            Wait(0.1f);
            // 用答案提示赶在 5 秒前做完空格少的那一句
            Sentence done = Round.m_sentenceList.Select(s => s.GetComponent<Sentence>())
                .OrderBy(s => OpenCells().Count(c => c.transform.parent.parent == s.transform)).First();
            foreach (GameObject c in OpenCells().Where(c => c.transform.parent.parent == done.transform).ToList())
            {
                if (B(c).m_status != Blank.BLANK_STATE.OPTION) continue;        // 魔法方块带对的
                Tap(PathOf(c.gameObject) + "/block");
                Tap(Tool + "tipBtn");
                Wait(0.6f);
            }
            Assert.True(done.checkFinish());
            Assert.False(Shown(Prize));
            Wait(5);
            Assert.True(Shown(Prize), Screen());
            Assert.NotSame(done.gameObject, Obj(Prize).GetComponent<PrizeItem>().m_relatedSentence);
        }
    }

    [Fact]
    public void UncollectedPrizeVanishesAndOwnedPrizesAreNotOfferedAgain()
    {
        StartRound();
        Wait(4);
        Assert.True(Shown(Prize), Screen());
        // A prize left untapped for 32 more seconds disappears, and the finished round then saves
        // no prize.
        Wait(32);
        Assert.False(Shown(Prize));
        SolveAll();
        Assert.False(Shown(Finish + "Panel1/gongxiPrize/Image"));
        Assert.Equal("+1", TextAt(Finish + "Panel2/knum/v"));
        Assert.Empty(UserDBHandler.queryUserPrize());

        foreach (string type in new[] { "book", "people", "culture" })
        {
            // Once every prize of the three types is owned, a new round offers none, even after 6
            // seconds.
            foreach (string code in DBHandler.getAllPrize(type)) UserDBHandler.savePrize(code, DBHandler.queryPrizeName(code), "1");
        }
        StartRound();
        Wait(6);
        Assert.False(Shown(Prize));
    }
}
