/*
 * Tests the three character-tile puzzle modes. PoemPuzzleTest enters a mode's level from the start
 * scene and works with the level's text cells, its loose tiles and the focused cell. KtcsTests
 * plays the picture mode: filling and restarting, the hint and its price, finishing with the
 * reward and unlock, replays, the last level, too few coins and the level-select screens. Unlock
 * counts and coins are put into PlayerPrefs before the game starts, and the outcome is read back
 * from the screen and from PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// 看图猜诗、偶得佳句、成语与诗词共用：格子（KTCS_Blank）和字块（KTCS_Block）的操作
public abstract class PoemPuzzleTest : GameTest
{
    /// <summary>
    /// Text of the top bar's coin count.
    /// </summary>
    protected const string Jinbi = "Canvas/BG/topPanel/userInfoRect/jinbi/Text";
    /// <summary>
    /// Title that shows the mode name and the level number.
    /// </summary>
    protected const string PassNum = "Canvas/BG/topPanel/userInfoRect/passNum";

    protected void Play(string modeBtn, int level)
    {
        StartGame();
        Tap(modeBtn);
        // The first pause lets the level panel appear; the two-second pause lets the board get
        // built.
        Wait(0.1f);
        Tap("Canvas/BG/levelPanel/level" + level);
        // The level button must already be on screen, so the level cannot be above the mode's
        // unlock count.
        Wait(2f);
    }

    protected static KTCS_Blank Focus()
    {
        GM_KTCS k = Obj("Canvas").GetComponent<GM_KTCS>();
        // The Canvas holds either GM_KTCS or GM_TELREVAN; whichever is present supplies the
        // focused cell.
        return k != null ? k.m_currFocusBlank : Obj("Canvas").GetComponent<GM_TELREVAN>().m_currFocusBlank;
    }

    protected static List<KTCS_Blank> Cells()
    {
        return Obj("Canvas/BG/timuPanel/blankRect").GetComponentsInChildren<KTCS_Blank>()
            .Where(b => b.m_type == KTCS_Blank.BLANK_TYPE.TXT).ToList();
    }

    protected static List<KTCS_Block> Tiles()
    {
        return Obj("Canvas/BG/timuPanel/optRect").GetComponentsInChildren<KTCS_Block>().ToList();
    }

    protected static string CellText(KTCS_Blank cell)
    {
        return cell.transform.Find("Text").GetComponent<Text>().text;
    }

    // 点一个写着 ch 的字块，等它飞进焦点格
    protected void TapTile(string ch)
    {
        // First throws if no loose tile shows ch. The 0.2-second wait covers the tile's flight
        // into the cell.
        Tap(PathOf(Tiles().First(t => t.m_str == ch).gameObject));
        Wait(0.2f);
    }

    // 按焦点顺序把空格都填上正确的字
    protected void FillRest()
    {
        // Relies on focus moving to the next empty cell after each fill. The cap of 40 taps keeps
        // a stuck focus from looping forever, and the assertion after the loop catches that case.
        for (int i = 0; i < 40 && Cells().Any(c => CellText(c) == ""); i++)
        {
            TapTile(Focus().m_txt);
        }
        Assert.DoesNotContain(Cells(), c => CellText(c) == "");
    }
}

public class KtcsTests : PoemPuzzleTest
{
    const string Dlg = "Canvas/ktcs/FINISH_DLG/BG/";

    [Fact]
    public void KtcsTileFillsFocusedCellRestartEmptiesHintCostsFiveAndSolvingRewardsOnceThenNext()
    {
        Play("Canvas/menu/ktcsBtn", 1);
        Assert.Equal("看图猜诗   第1关", TextAt(PassNum));
        KTCS_Blank cell = Focus();
        int tiles = Tiles().Count;
        Assert.Equal("", CellText(cell));
        // A correct tile fills the cell, moves the focus away and leaves the grid with one tile
        // fewer.
        TapTile(cell.m_txt);
        Assert.Equal(cell.m_txt, CellText(cell));
        Assert.NotSame(cell, Focus());
        Assert.Equal(tiles - 1, Tiles().Count);

        // Restart empties the cell, gives the focus back to it and returns the tile to the grid.
        Tap("Canvas/BG/toolPanel/restartBtn");
        Assert.Equal("", CellText(cell));
        Assert.Same(cell, Focus());
        Assert.Equal(tiles, Tiles().Count);

        Tap("Canvas/BG/toolPanel/tipBtn");
        Wait(0.2f);
        Assert.Equal(cell.m_txt, CellText(cell));
        // The hint fills the focused cell for 5 coins, so the starting 50 becomes 45 on screen and
        // in PlayerPrefs.
        Assert.Equal("45", TextAt(Jinbi));
        Assert.Equal(45, PlayerPrefs.GetInt("money"));

        // 焦点格的字错放进另一格后，提示只用宫格里还在的字块
        KTCS_Blank focus = Focus();
        // The chosen cell is empty, not a given cell, not the focused one, and expects a different
        // character, so putting the focused cell's character there is a wrong placement.
        KTCS_Blank other = Cells().First(c => c.m_block == null && !c.m_bOK && c != focus && c.m_txt != focus.m_txt);
        Tap(PathOf(other.gameObject));
        TapTile(focus.m_txt);
        Assert.Same(focus, Focus());
        // The hint can only fill the focused cell if another tile with the same character is still
        // loose in the grid. The tile that was misplaced stays in the other cell.
        bool spare = Tiles().Any(t => t.m_str == focus.m_txt);
        Tap("Canvas/BG/toolPanel/tipBtn");
        Wait(0.2f);
        Assert.Equal(spare ? focus.m_txt : "", CellText(focus));
        Assert.Equal(focus.m_txt, CellText(other));
        Tap(PathOf(other.gameObject));
        // Tiles are conserved: loose tiles plus tiles sitting in cells equals the count at the
        // start of the level.
        Assert.Equal(tiles, Tiles().Count + Cells().Count(c => c.m_block != null));

        FillRest();
        Wait(1f);
        Assert.False(Shown("Canvas/ktcs/FINISH_DLG"));
        Wait(2.5f);
        // The dialog is not up one second after the last fill but is up 3.5 seconds after it. At
        // this point the stored money is still 45 and the next level is unlocked (ktcsEnableNum
        // becomes 2).
        Assert.Equal("关卡：1", TextAt(Dlg + "Panel1/Text"));
        Assert.Equal("获得金币：5", TextAt(Dlg + "Panel1/coinTxt"));
        Assert.Equal(45, PlayerPrefs.GetInt("money"));
        Assert.Equal(2, PlayerPrefs.GetInt("ktcsEnableNum"));

        Tap(Dlg + "detailBtn");
        string name = TextAt("Canvas/poemDetailWin/rect/name");
        Assert.NotEmpty(name);
        // The poem name in the detail window also appears in the dialog's content text.
        Assert.Contains(name, TextAt(Dlg + "Panel2/content"));

        Tap(Dlg + "nextBtn");
        Wait(0.1f);
        Assert.Equal("看图猜诗   第2关", TextAt(PassNum));
        Assert.False(Shown("Canvas/ktcs/FINISH_DLG"));
    }

    [Fact]
    public void KtcsReplayedLevelGivesNoCoinsNorUnlockThenRestartAndReturn()
    {
        // Level 1 has already been passed (three levels unlocked), so finishing it pays nothing
        // and unlocks nothing. The fallback of 50 stands for untouched money.
        PlayerPrefs.SetInt("ktcsEnableNum", 3);
        Play("Canvas/menu/ktcsBtn", 1);
        FillRest();
        Wait(3.5f);
        Assert.Equal("获得金币：0", TextAt(Dlg + "Panel1/coinTxt"));
        Assert.Equal(50, PlayerPrefs.GetInt("money", 50));
        Assert.Equal(3, PlayerPrefs.GetInt("ktcsEnableNum"));

        // Restarting from the finish dialog rebuilds the same level with empty cells.
        Tap(Dlg + "restartBtn");
        Wait(1.5f);
        Assert.False(Shown("Canvas/ktcs/FINISH_DLG"));
        Assert.Equal("看图猜诗   第1关", TextAt(PassNum));
        Assert.Contains(Cells(), c => CellText(c) == "");
        FillRest();
        Wait(3.5f);
        Tap(Dlg + "returnBtn");
        Wait(0.1f);
        Assert.True(Shown("Canvas/menu/ktcsBtn"));
    }

    [Fact]
    public void KtcsLastLevelSaysAllDoneStillPaysAndNextStaysOnIt()
    {
        PlayerPrefs.SetInt("ktcsEnableNum", 123);
        PlayerPrefs.SetInt("bool_market", 1); // 已评过分：不会再弹评分框盖住这句
        Play("Canvas/menu/ktcsBtn", 123);
        FillRest();
        Wait(3.5f);
        Assert.Equal("看图猜诗 123关全部完成", TextAt("Canvas/messageBox/rect/Text"));
        Assert.Equal("获得金币：5", TextAt(Dlg + "Panel1/coinTxt"));
        // Finishing the last level still pays 5 and raises the unlock count past the number of
        // levels, while Next keeps the player on level 123.
        Assert.Equal(124, PlayerPrefs.GetInt("ktcsEnableNum"));
        Tap(Dlg + "nextBtn");
        Wait(0.1f);
        Assert.Equal("看图猜诗   第123关", TextAt(PassNum));
    }

    [Fact]
    public void KtcsHintWithTooFewCoinsSaysSoGivenCellIgnoresTapsAndAQuickSecondTapKeepsItsTile()
    {
        // With 4 coins the 5-coin hint is refused, and neither the cell, the stored money nor the
        // coin text changes.
        PlayerPrefs.SetInt("money", 4);
        Play("Canvas/menu/ktcsBtn", 1);
        KTCS_Blank cell = Focus();
        Tap("Canvas/BG/toolPanel/tipBtn");
        Wait(0.2f);
        Assert.Equal("金钱不够了~", TextAt("Canvas/messageBox/rect/Text"));
        Assert.Equal("", CellText(cell));
        Assert.Equal(4, PlayerPrefs.GetInt("money"));
        Assert.Equal("4", TextAt(Jinbi));

        KTCS_Blank given = Cells().First(c => c.m_bOK);
        // Tapping a given cell does not take the focus, and its text stays as it is.
        Tap(PathOf(given.gameObject));
        Assert.Same(cell, Focus());
        Assert.Equal(given.m_txt, CellText(given));

        // 第一个字块还在飞向焦点格时点第二个：格里是第一个字，第二个留在宫格
        int tiles = Tiles().Count;
        KTCS_Block first = Tiles()[0], second = Tiles()[1];
        Tap(PathOf(first.gameObject));
        // Each Tap runs only one frame, so the second tile is tapped while the first is still
        // flying toward the cell.
        Tap(PathOf(second.gameObject));
        Wait(0.2f);
        Assert.Equal(first.m_str, CellText(cell));
        Assert.True(second.gameObject.activeSelf);
        Assert.Equal(tiles, Tiles().Count + Cells().Count(c => c.m_block != null));
    }

    [Fact]
    public void SelectLevelShowsOneButtonPerUnlockedLevelOfEachGameOnTheScreenAndBack()
    {
        PlayerPrefs.SetInt("ktcsEnableNum", 6);
        PlayerPrefs.SetInt("telrevanEnableNum", 2);
        StartGame();
        string[] games = { "ktcsBtn", "telrevanBtn", "wtBtn" };
        string[] titles = { "看图猜诗", "偶得佳句", "成语与诗词" };
        // Unlocks are 6 and 2 from the values set above and 1 for the third mode, which has no
        // value set.
        int[] unlocked = { 6, 2, 1 };
        for (int g = 0; g < 3; g++)
        {
            Tap("Canvas/menu/" + games[g]);
            Wait(0.1f);
            Assert.Equal(titles[g], TextAt("Canvas/BG/titleText"));
            for (int i = 1; i <= unlocked[g]; i++)
            {
                Assert.Equal(i.ToString(), TextAt("Canvas/BG/levelPanel/level" + i + "/Text"));
                // 五列都在 1080 × 1920 的屏幕上
                string line = Screen().Split('\n').First(l => l.StartsWith("Canvas/BG/levelPanel/level" + i + " ("));
                // A dump line reads "path (x,y)". Splitting on the parentheses gives "x,y": for
                // example "…/level3 (540,800)" gives 540 and 800.
                int[] xy = line.Split('(', ')')[1].Split(',').Select(int.Parse).ToArray();
                Assert.InRange(xy[0], 0, 1080);
                Assert.InRange(xy[1], 0, 1920);
            }
            Assert.False(Shown("Canvas/BG/levelPanel/level" + (unlocked[g] + 1)));
            Assert.False(Shown("Canvas/BG/levelPanel/levelBtn"));
            // Only the first two modes go back to the menu; the third stays on its level list so
            // that level 1 can be entered.
            if (g < 2)
            {
                Tap("Canvas/BG/backBtn");
                Wait(0.1f);
                Assert.True(Shown("Canvas/menu/ktcsBtn"));
            }
        }
        Tap("Canvas/BG/levelPanel/level1");
        Wait(0.1f);
        Assert.Equal("成语与诗词  第1关", TextAt("Canvas/BG/TitlePanel/titleText"));
    }
}
