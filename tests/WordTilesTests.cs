/*
 * Tests for the 成语与诗词 word-grid game, driven by drags on tile paths. They read the handler's
 * private term list to know which terms exist and whether each is found. If no term lies straight,
 * the grid is reshuffled with the paid replace button until one does. The tests cover the tip,
 * replace and renew tools, wrong drags, the treasure bonus on the newest level and refusal when
 * coins run short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WordTilesTests : PoemPuzzleTest
{
    const string Dlg = "Canvas/wordTiles/FINISH_DLG/BG/";
    const string WtJinbi = "Canvas/BG/TitlePanel/jinbi/Text";

    static WT_GameHandler Gm()
    {
        return Obj("Canvas/BG/timuPanel/gridPanel").GetComponent<WT_GameHandler>();
    }

    // 题目自己的词条（WT_GameHandler 的私有表）
    static List<TERM> Terms()
    {
        // Reads the private field by reflection. ToList returns a new list, but it holds the same
        // TERM objects, so their m_bfinish flags stay live.
        FieldInfo f = typeof(WT_GameHandler).GetField("m_terms", BindingFlags.NonPublic | BindingFlags.Instance);
        return ((List<TERM>)f.GetValue(Gm())).ToList();
    }

    // 词的字块在一行或一列上连着，才能一笔拖过
    static bool Straight(TERM t)
    {
        // Needs at least two tiles. The first step must move exactly one cell in x or y, and every
        // later step must repeat it: (2,1),(2,2),(2,3) passes, while (0,0),(1,1) fails with
        // |1|+|1|=2.
        List<Vector2Int> p = t.m_tileList.Select(o => o.GetComponent<Tile>().m_gridPos).ToList();
        int dx = p[1].x - p[0].x, dy = p[1].y - p[0].y;
        if (Math.Abs(dx) + Math.Abs(dy) != 1) return false;
        for (int i = 2; i < p.Count; i++)
        {
            if (p[i].x - p[i - 1].x != dx || p[i].y - p[i - 1].y != dy) return false;
        }
        return true;
    }

    void DragTerm(TERM t, bool backwards = false)
    {
        // Drags from the first tile to the last, or the other way when backwards is true.
        string a = PathOf(t.m_tileList[0]), b = PathOf(t.m_tileList[t.m_tileList.Count - 1]);
        Drag(backwards ? b : a, backwards ? a : b);
        Wait(1f);
    }

    // 拖出一个连着的词；没有就花 10 文重排，直到 pick 选中的词连着
    TERM FindStraight(Func<TERM, bool> pick)
    {
        // Each retry taps replace, which costs 10 coins, so tests that call this seed enough money
        // first; after 60 retries it throws with the screen dump.
        for (int i = 0; i < 60; i++)
        {
            TERM t = Terms().FirstOrDefault(x => !x.m_bfinish && pick(x) && Straight(x));
            if (t != null) return t;
            Tap("Canvas/BG/toolPanel/replaceBtn");
            Wait(0.5f);
        }
        throw new Exception("no straight term\n" + Screen());
    }

    void SolveAll()
    {
        // Stops after 20 drags even if terms remain; the assertion below then fails and shows
        // which terms are still unfound.
        for (int i = 0; i < 20 && Terms().Any(t => !t.m_bfinish); i++)
        {
            DragTerm(FindStraight(t => true));
        }
        Assert.All(Terms(), t => Assert.True(t.m_bfinish));
    }

    static Treasure TreasureOnGrid()
    {
        // Returns null when the grid has no treasure.
        return Obj("Canvas/BG/timuPanel/gridPanel").GetComponentsInChildren<Treasure>().FirstOrDefault();
    }

    void PlayWt(int level)
    {
        Play("Canvas/menu/wtBtn", level);
        Wait(2f);
        if (Shown("Canvas/messageBox")) Tap("Canvas/messageBox/rect/sureBtn");
    }

    [Fact]
    public void WtDragFindsTermTipReplaceRenewAndFindingAllOpensFinishWithRewardAndNext()
    {
        PlayerPrefs.SetInt("money", 500);
        PlayWt(1);
        Assert.Equal("成语与诗词  第1关", TextAt("Canvas/BG/TitlePanel/titleText"));
        Assert.Equal("500", TextAt(WtJinbi));

        Tap("Canvas/BG/toolPanel/tipBtn");
        TERM first = Terms().First(t => !t.m_bfinish);
        Assert.Equal(Color.green, first.m_tileList[0].GetComponent<Image>().color);
        Assert.Equal("-5", TextAt("Canvas/BG/toolPanel/tipBtn/Text(Clone)"));
        // 500 minus 5 for the tip gives 495; the replace below takes 10 more, leaving 485.
        Assert.Equal(495, PlayerPrefs.GetInt("money"));

        List<Vector3> before = Terms().SelectMany(t => t.m_tileList).Select(o => o.transform.localPosition).ToList();
        Tap("Canvas/BG/toolPanel/replaceBtn");
        Assert.Equal("-10", TextAt("Canvas/BG/toolPanel/replaceBtn/Text(Clone)"));
        Assert.Equal(485, PlayerPrefs.GetInt("money"));
        List<Vector3> after = Terms().SelectMany(t => t.m_tileList).Select(o => o.transform.localPosition).ToList();
        Assert.NotEqual(before, after);
        // After the reshuffle each tile still has its own position, with no two stacked.
        Assert.Equal(after.Count, after.Distinct().Count());

        TERM term = FindStraight(t => true);
        DragTerm(term);
        Assert.True(term.m_bfinish);
        // A found term hides its tiles and adds a BlankTerm label with the term's text to the
        // blank panel.
        Assert.All(term.m_tileList, o => Assert.False(o.activeSelf));
        Assert.Contains("blankPanel/BlankTerm(Clone)/Text (", Screen());
        Assert.Contains(") " + term.m_str + "\n", Screen());

        List<TERM> old = Terms();
        Tap("Canvas/BG/toolPanel/renewBtn");
        Wait(3f);
        Assert.DoesNotContain("BlankTerm", Screen());
        Assert.All(Terms(), t => Assert.False(t.m_bfinish));
        // Renew destroys the old tiles, and Unity's == reports destroyed objects as null.
        Assert.All(old, t => Assert.True(t.m_tileList[0] == null));

        SolveAll();
        // At 1.2 s the finish dialog is not yet shown; money is read here so the 5-coin reward can
        // be checked after the dialog appears.
        Wait(1.2f);
        int money = UserData.g_money;
        Assert.False(Shown("Canvas/wordTiles/FINISH_DLG"));
        Wait(2f);
        Assert.Equal("关卡：1", TextAt(Dlg + "Panel1/Text"));
        Assert.Equal("获得金币：5", TextAt(Dlg + "Panel1/coinTxt"));
        Assert.Equal(2, PlayerPrefs.GetInt("cyscEnableNum"));
        Assert.Equal(money + 5, PlayerPrefs.GetInt("money"));
        Tap(Dlg + "nextBtn");
        Wait(0.1f);
        Assert.Equal("成语与诗词  第2关", TextAt("Canvas/BG/TitlePanel/titleText"));
    }

    [Fact]
    public void WtWrongDragsFindNothing()
    {
        PlayerPrefs.SetInt("money", 5000);
        PlayWt(1);
        // The first and last characters must differ so that the reversed text below cannot equal
        // the term.
        TERM term = FindStraight(t => t.m_str.First() != t.m_str.Last());
        DragTerm(term, true);
        Assert.False(term.m_bfinish);
        // A backwards drag builds the reversed string in combText without counting as a find.
        Assert.Equal(new string(term.m_str.Reverse().ToArray()), TextAt("Canvas/BG/timuPanel/combText"));

        // 从第二个字拖起也不算
        Drag(PathOf(term.m_tileList[1]), PathOf(term.m_tileList[term.m_tileList.Count - 1]));
        Wait(1f);
        Tap("Canvas/BG/toolPanel/checkBtn");
        Assert.All(Terms(), t => Assert.False(t.m_bfinish));
        Assert.True(term.m_tileList[0].activeSelf);
        Assert.DoesNotContain("BlankTerm", Screen());
    }

    [Fact]
    public void WtTreasureOnNewestLevelGivesTwoCoinsWithItsTerm()
    {
        PlayerPrefs.SetInt("money", 5000);
        PlayerPrefs.SetInt("telrevanEnableNum", 5);
        PlayWt(1);
        Treasure tr = TreasureOnGrid();
        Assert.NotNull(tr);
        Assert.True(tr.m_bAppear);
        TERM term = FindStraight(t => t.m_tileList.Contains(tr.m_bind_object));
        int money = UserData.g_money;
        DragTerm(term);
        Wait(0.5f);
        // The term holding the treasure tile pays 2 coins, seen both in prefs and in the coin
        // label.
        Assert.Equal(money + 2, PlayerPrefs.GetInt("money"));
        Assert.Equal((money + 2).ToString(), TextAt(WtJinbi));
    }

    [Fact]
    public void WtTreasureLeavesAfter32SecondsAndNeverShowsOnOlderLevelWhereFinishPaysNothing()
    {
        PlayerPrefs.SetInt("money", 5000);
        PlayWt(1);
        Treasure tr = TreasureOnGrid();
        GameObject tile = tr.m_bind_object;
        // 33 seconds is past the treasure's 32-second stay; leaving clears its bind object, so the
        // same term then pays nothing.
        Wait(33f);
        Assert.False(tr.m_bAppear);
        Assert.Null(tr.m_bind_object);
        TERM term = FindStraight(t => t.m_tileList.Contains(tile));
        int money = UserData.g_money;
        DragTerm(term);
        Wait(0.5f);
        Assert.Equal(money, PlayerPrefs.GetInt("money"));

        // With 3 levels unlocked, level 1 is an older level: no treasure appears, finishing pays 0
        // and the unlock count stays at 3.
        PlayerPrefs.SetInt("cyscEnableNum", 3);
        PlayWt(1);
        Assert.Null(TreasureOnGrid());
        SolveAll();
        money = UserData.g_money;
        Wait(3.5f);
        Assert.Equal("获得金币：0", TextAt(Dlg + "Panel1/coinTxt"));
        Assert.Equal(money, UserData.g_money);
        Assert.Equal(3, PlayerPrefs.GetInt("cyscEnableNum"));
    }

    [Fact]
    public void WtHelpsDoNothingDuringIntroAndRefuseWithTooFewCoins()
    {
        // With 9 coins, a tip during the intro does nothing. After the intro, replace at 10 is
        // refused, one tip at 5 leaves 4, and a second tip is refused.
        PlayerPrefs.SetInt("money", 9);
        StartGame();
        Tap("Canvas/menu/wtBtn");
        Wait(0.1f);
        Tap("Canvas/BG/levelPanel/level1");
        Wait(0.1f);
        Tap("Canvas/BG/toolPanel/tipBtn");
        Assert.False(Shown("Canvas/BG/toolPanel/tipBtn/Text(Clone)"));
        Assert.Equal(9, PlayerPrefs.GetInt("money"));
        Wait(5f);
        Tap("Canvas/messageBox/rect/sureBtn");

        Tap("Canvas/BG/toolPanel/replaceBtn");
        Assert.Equal("金钱不够了~", TextAt("Canvas/messageBox/rect/Text"));
        Tap("Canvas/messageBox/rect/sureBtn");
        Assert.Equal(9, PlayerPrefs.GetInt("money"));
        Tap("Canvas/BG/toolPanel/tipBtn");
        Assert.Equal(4, PlayerPrefs.GetInt("money"));
        Tap("Canvas/BG/toolPanel/tipBtn");
        Assert.Equal("金钱不够了~", TextAt("Canvas/messageBox/rect/Text"));
        Assert.Equal(4, PlayerPrefs.GetInt("money"));
        Assert.Equal("4", TextAt(WtJinbi));
    }
}
