// 闯天关：选书、选关键词、返回路径、一幕的最后一首；ShsbGameTest 放两边共用的走法
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class ShsbGameTest : GameTest
{
    /// <summary>
    /// Path of the first book card; cards for later books use the same path with a "#n" suffix, as
    /// CardOf builds it.
    /// </summary>
    protected const string Card = "Canvas/SelectBook/rect/bottom_Panel/ScrollViewVertical/Viewport/Content/prizeListItem(Clone)";
    protected const string Kw = "Canvas/SelectKeyword/kwPanel/kw";
    protected const string Board = "Canvas/BG/timuPanel";
    protected const string Steps = "Canvas/BG/topPanel/userInfoRect/bushuTxt";
    protected const string Coins = "Canvas/BG/topPanel/userInfoRect/jinbi/Text";
    protected const string Box = "Canvas/messageBox/rect/";
    protected const string Finish = "Canvas/scpp/FINISH_DLG/";
    protected const string Prize = "Canvas/prize_container/prize_item";

    // 换场景的点按：新场景的 Start 在下一帧
    protected void Go(string path)
    {
        Tap(path);
        Wait(0.1f);
    }

    /// <summary>
    /// Book 1 maps to the bare path, and any other book appends its number, so book 3 gives Card +
    /// "#3".
    /// </summary>
    protected static string CardOf(int book) { return book == 1 ? Card : Card + "#" + book; }

    protected void OpenBook(int book)
    {
        StartGame();
        Go("Canvas/menu/shsbBtn");
        Tap(CardOf(book));
    }

    protected static List<string> ShownKeywords()
    {
        List<string> list = new List<string>();
        for (int i = 1; i <= 8; i++)
        {
            if (Shown(Kw + i)) list.Add(TextAt(Kw + i + "/Text"));
        }
        return list;
    }

    // 一本书各首诗的关键词（timuID → 词）
    protected static Dictionary<string, string[]> BookWords(int book)
    {
        // Each keyword string is split on '|', so "a|b|c" gives three words; a repeated timuID
        // would make ToDictionary throw.
        return DBHandler.getRawKeywords(book).ToDictionary(k => k.timuID, k => k.keyword.Split('|'));
    }

    // 点一个关键词开一局，关掉本书第一局的玩法说明
    protected void PlayKeyword(string kwPath)
    {
        Tap(kwPath);
        Wait(2);
        if (Shown(Box + "sureBtn")) Tap(Box + "sureBtn");
    }

    /// <summary>
    /// Looked up again on every access, so after a scene change it returns the current board's
    /// Timu.
    /// </summary>
    protected static Timu Round { get { return Obj(Board).GetComponent<Timu>(); } }
    protected static Blank B(GameObject g) { return g.GetComponent<Blank>(); }
    protected static string BlockText(GameObject blank) { return blank.transform.Find("block").GetComponent<Block>().m_str; }

    protected static List<GameObject> OpenCells()
    {
        // Only cells in the OPTION state count, meaning those whose blocks can still be swapped.
        return Round.m_blankList.Where(b => B(b).m_status == Blank.BLANK_STATE.OPTION).ToList();
    }

    /// <summary>
    /// Splits on the full-width colon and the slash, so "步数：7/9" gives ["步数","7","9"] and returns
    /// 7.
    /// </summary>
    protected static int StepsLeft() { return int.Parse(TextAt(Steps).Split('：', '/')[1]); }

    // 像玩家一样点两个方块，等它们换完
    protected void Swap(GameObject a, GameObject b)
    {
        Tap(PathOf(a.gameObject) + "/block");
        Tap(PathOf(b.gameObject) + "/block");
        Wait(1);
    }

    // 把 target 格的正确方块从别的格换过来
    protected void Fix(GameObject target)
    {
        // Target must hold a wrong block: when the only matching block is already in target, First
        // finds no other cell and throws.
        Swap(target, OpenCells().First(b => b != target && BlockText(b) == B(target).m_txt));
    }

    // 换到全对，等结束对话框弹出
    protected void SolveAll()
    {
        SwapUntilSolved();
        // Six seconds leave time for the finish dialog to open before its difficulty mark is
        // checked.
        Wait(6);
        Assert.True(Shown(Finish + "Panel2/diffLevel/v"), Screen());
    }
}

public class ShsbTests : ShsbGameTest
{
    [Fact]
    public void BookPickerShowsFiveBooksWithCountsAndABookOpensItsKeywords()
    {
        StartGame();
        Go("Canvas/menu/shsbBtn");
        string[] names = { "启蒙", "成长", "名家名篇", "唐诗精选", "宋词精选" };
        // Fresh-save counts in finished/total form, one per book in the same order as names.
        string[] counts = { "0/4", "0/4", "0/3", "0/3", "0/2" };
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(names[i], TextAt(CardOf(i + 1) + "/name"));
            Assert.Equal(counts[i], TextAt(CardOf(i + 1) + "/count"));
        }

        Tap(CardOf(5));
        Assert.Equal("第五幕 宋词精选", TextAt("Canvas/SelectKeyword/Title"));
        // Screen() lists elements with positions; the title at (540,960) shows the keyword panel
        // has moved into view.
        Assert.Contains("Canvas/SelectKeyword/Title (540,960)", Screen());      // 关键词面板移到眼前
        Assert.False(Shown(Box + "Text"), Screen());
        // 两首词各三个词：六个按钮，多余的两个藏起来
        List<string> expected = BookWords(5).Values.SelectMany(w => w).OrderBy(w => w).ToList();
        Assert.Equal(expected, ShownKeywords().OrderBy(w => w).ToList());
        Assert.False(Shown(Kw + "7"));
    }

    [Fact]
    public void KeywordPickerPagesRoundTheBookAndAKeywordOpensItsPoem()
    {
        OpenBook(1);
        Dictionary<string, string[]> words = BookWords(1);
        List<string> all = words.Values.SelectMany(w => w).ToList();
        List<string> page1 = ShownKeywords();
        Assert.Equal(8, page1.Distinct().Count());
        Assert.Empty(page1.Except(all));

        Wait(2);            // 飞入的动画放完才能换一页
        Tap("Canvas/SelectKeyword/exchangeBtn");
        List<string> page2 = ShownKeywords();
        // Page 2 holds exactly the words page 1 left out; with slot 5 hidden, it carries at most
        // four.
        Assert.Equal(all.OrderBy(w => w), page1.Concat(page2).OrderBy(w => w));
        Assert.False(Shown(Kw + "5"));

        Wait(2);            // 短页之后又从第一页起，八个按钮都能点
        Tap("Canvas/SelectKeyword/exchangeBtn");
        // The third tap wraps to page 1 with the same words in the same slots.
        Assert.Equal(page1, ShownKeywords());
        string word = TextAt(Kw + "8/Text");
        PlayKeyword(Kw + "8");
        // The poem is found as the timuID whose word list contains the tapped word.
        string timuID = words.First(p => p.Value.Contains(word)).Key;
        // Joins every line's cells' expected characters, which must equal the poem text with its
        // '|' separators removed.
        string board = string.Concat(Round.m_lineList.SelectMany(l => l.GetComponent<Line>().m_blankList).Select(b => B(b).m_txt));
        Assert.Equal(DBHandler.getTimu(timuID).content.Replace("|", ""), board);
        // A fresh round starts with as many steps as there are open cells, on both sides of the
        // slash.
        Assert.Equal("步数：" + OpenCells().Count + "/" + OpenCells().Count, TextAt(Steps));
    }

    [Fact]
    public void BackButtonsGoFromRoundToKeywordsToBooksToStart()
    {
        OpenBook(2);
        PlayKeyword(Kw + "1");
        Go("Canvas/BG/topPanel/backBtn");
        Assert.Equal("第二幕 成长", TextAt("Canvas/SelectKeyword/Title"));
        Assert.Equal(8, ShownKeywords().Count);
        Go("Canvas/SelectKeyword/backBtn");
        // Leaving a round unfinished does not change the book's count.
        Assert.Equal("0/4", TextAt(CardOf(2) + "/count"));
        Go("Canvas/SelectBook/rect/backBtn");
        Assert.True(Shown("Canvas/menu/shsbBtn"), Screen());
    }

    [Fact]
    public void FinishDialogNextLeadsToTheRestOfTheBookAndItsLastPoemSaysAllDoneThenAnotherBookOpens()
    {
        OpenBook(5);
        Dictionary<string, string[]> words = BookWords(5);
        PlayKeyword(Kw + "1");
        // Book 5 has two poems, so the second one is found below with Single as the key that is
        // not this one.
        string first = Round.m_shichi.m_poemInfo.timuID;
        SolveAll();
        Assert.True(Shown(Finish + "nextBtn"));
        // A first poem that does not finish the book shows next but not return, and no completion
        // box.
        Assert.False(Shown(Finish + "returnBtn"));
        Assert.False(Shown(Box + "Text"), Screen());

        Tap(Finish + "lookPoemBtn");
        Assert.Equal(Round.m_shichi.m_poemInfo.name, TextAt("Canvas/poemDetailWin/rect/name"));
        Tap("Canvas/poemDetailWin/rect/closeBtn");
        Go(Finish + "nextBtn");
        // 只剩另一首的词
        string second = words.Keys.Single(k => k != first);
        Assert.Equal(words[second].OrderBy(w => w), ShownKeywords().OrderBy(w => w));

        PlayKeyword(Kw + "1");
        SolveAll();
        // Solving the second poem finishes book 5 and brings up the completion box.
        Assert.Equal("恭喜你，这一幕已经全部完成！", TextAt(Box + "Text"));
        Tap(Box + "sureBtn");
        Go(Finish + "nextBtn");
        // Next on a finished book lists no keywords and shows a notice instead.
        Assert.Empty(ShownKeywords());
        Assert.StartsWith("本章题目已经全部完成", TextAt(Box + "Text"));
        Tap(Box + "sureBtn");
        Go("Canvas/SelectKeyword/backBtn");
        Assert.Equal("2/2", TextAt(CardOf(5) + "/count"));
        // The saved finished count must agree with the 2/2 on the card.
        Assert.Equal(2, UserDBHandler.getFinishedSHSBGatherNum(5));
        Tap(CardOf(2));
        Assert.Equal("第二幕 成长", TextAt("Canvas/SelectKeyword/Title"));
        Assert.Equal(8, ShownKeywords().Count);
    }
}
