/*
 * Tests for the 偶得佳句 puzzle built on the shared puzzle helpers. They check grid size against
 * answer length, the given cells on even levels, tip and restart, the shake that blocks a wrong
 * fill, and the coin and unlock counts in player prefs. The last test checks that level 200 pays
 * and reports completion once, and that replaying it pays nothing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TelrevanTests : PoemPuzzleTest
{
    const string Dlg = "Canvas/telrevan/FINISH_DLG/BG/";

    /// <summary>
    /// Counts the distinct x positions of the tiles, which gives the number of columns; twelve
    /// tiles laid out 4×3 give 4.
    /// </summary>
    static int GridWidth()
    {
        return Tiles().Select(t => t.transform.localPosition.x).Distinct().Count();
    }

    [Fact]
    public void TelrevanOddLevelGridOfLineAndExtrasThenEvenLevelWithGivenCellsEachSolvedToFinish()
    {
        // Unlocks levels 1 and 2, so finishing level 1 must leave this count at 2.
        PlayerPrefs.SetInt("telrevanEnableNum", 2);
        Play("Canvas/menu/telrevanBtn", 1);
        Assert.Equal("偶得佳句   第1关", TextAt(PassNum));
        Assert.Contains("在下方的宫格里寻找诗句", TextAt("Canvas/messageBox/rect/Text"));
        Tap("Canvas/messageBox/rect/sureBtn");

        // 单数关：一句无标点，不给字；字块是这句加补字，3×3，多于 5 字 4×3
        RAW_TELREVAN_TIMU_DATA data = Obj("Canvas").GetComponent<GM_TELREVAN>().m_timuData;
        Assert.Equal(data.answer.Length, Cells().Count);
        Assert.All(Cells(), c => Assert.Equal("", CellText(c)));
        // A 5-character line gives 3 columns and 9 tiles; a 7-character line gives 4 columns and
        // 12 tiles. The tiles hold the answer characters plus the extras in opt.
        int width = data.answer.Length <= 5 ? 3 : 4;
        Assert.Equal(width * 3, Tiles().Count);
        Assert.Equal(width, GridWidth());
        Assert.Equal((data.answer + data.opt).OrderBy(c => c), Tiles().SelectMany(t => t.m_str).OrderBy(c => c));

        KTCS_Blank cell = Focus();
        TapTile(cell.m_txt);
        Assert.Equal(cell.m_txt, CellText(cell));
        Tap("Canvas/BG/toolPanel/restartBtn");
        Assert.Equal("", CellText(cell));
        Tap("Canvas/BG/toolPanel/tipBtn");
        Wait(0.2f);
        Assert.Equal(cell.m_txt, CellText(cell));
        // This 45 is also why the test ends at 50: level 1 adds 0 and level 2 adds 5.
        Assert.Equal("45", TextAt(Jinbi));

        FillRest();
        Wait(3.5f);
        Assert.Equal("关卡：1", TextAt(Dlg + "Panel1/Text"));
        Assert.Equal("获得金币：0", TextAt(Dlg + "Panel1/coinTxt"));
        Assert.Equal(2, PlayerPrefs.GetInt("telrevanEnableNum"));
        Tap(Dlg + "nextBtn");
        Wait(2f);

        // 双数关：带标点的句子，先给 1-3 个字；宫格按要填的字数 3×3、4×3 或 4×4
        Assert.Equal("偶得佳句   第2关", TextAt(PassNum));
        Assert.False(Shown("Canvas/messageBox"));
        string answer = Obj("Canvas").GetComponent<GM_TELREVAN>().m_timuData.answer;
        Assert.Contains("。", answer);
        Assert.Contains(Obj("Canvas/BG/timuPanel/blankRect").GetComponentsInChildren<KTCS_Blank>(),
            b => b.m_type == KTCS_Blank.BLANK_TYPE.SYMBOL && CellText(b) == b.m_txt);
        // m_bOK marks cells the level pre-filled; only the remaining cells count toward the grid
        // width below.
        int given = Cells().Count(c => c.m_bOK);
        Assert.InRange(given, 1, 3);
        Assert.All(Cells().Where(c => c.m_bOK), c => Assert.Equal(c.m_txt, CellText(c)));
        int toFill = Cells().Count - given;
        Assert.Equal(toFill <= 5 ? 3 : 4, GridWidth());

        FillRest();
        Wait(3.5f);
        Assert.Equal("关卡：2", TextAt(Dlg + "Panel1/Text"));
        Assert.Equal("获得金币：5", TextAt(Dlg + "Panel1/coinTxt"));
        Assert.Equal(3, PlayerPrefs.GetInt("telrevanEnableNum"));
        Assert.Equal(50, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void TelrevanWrongFillShakesAndDoesNotFinishUntilTheTileIsTakenBackAndReplaced()
    {
        Play("Canvas/menu/telrevanBtn", 1);
        Tap("Canvas/messageBox/rect/sureBtn");
        string answer = Obj("Canvas").GetComponent<GM_TELREVAN>().m_timuData.answer;
        KTCS_Blank first = Focus();
        // Puts a character that is not in the answer into the first cell, so the board is full but
        // wrong once FillRest runs.
        TapTile(Tiles().First(t => !answer.Contains(t.m_str)).m_str);
        FillRest();

        bool shook = false;
        // Steps one frame at a time because the shake is brief; a single long Wait could pass over
        // it, and any cell scale other than one counts as a shake.
        for (int i = 0; i < 5; i++)
        {
            EngineHost.Step();
            shook |= Cells().Any(c => c.transform.localScale != Vector3.one);
        }
        Assert.True(shook);
        Wait(4f);
        Assert.False(Shown("Canvas/telrevan/FINISH_DLG"));
        Assert.Equal(1, PlayerPrefs.GetInt("telrevanEnableNum", 1));

        // Tapping the wrongly filled cell focuses it again and takes its tile back, which leaves
        // the cell empty for the right character.
        Tap(PathOf(first.gameObject));
        Assert.Same(first, Focus());
        Assert.Equal("", CellText(first));
        TapTile(first.m_txt);
        Wait(3.5f);
        Assert.Equal("获得金币：5", TextAt(Dlg + "Panel1/coinTxt"));
        Assert.Equal(2, PlayerPrefs.GetInt("telrevanEnableNum"));
    }

    [Fact]
    public void TelrevanLastLevelPaysAndSaysAllDoneOnceAndItsReplayPaysNothing()
    {
        // Level 200 is the last one; the market flag stops a rating prompt from covering the
        // dialogs checked below.
        PlayerPrefs.SetInt("telrevanEnableNum", 200);
        PlayerPrefs.SetInt("bool_market", 1); // 已评过分：不会再弹评分框
        Play("Canvas/menu/telrevanBtn", 200);
        FillRest();
        Wait(3.5f);
        Assert.Equal("偶得佳句 200关全部完成", TextAt("Canvas/messageBox/rect/Text"));
        Assert.Equal("获得金币：5", TextAt(Dlg + "Panel1/coinTxt"));
        Tap("Canvas/messageBox/rect/sureBtn");
        Tap(Dlg + "nextBtn");
        Wait(0.1f);
        Assert.Equal("偶得佳句   第200关", TextAt(PassNum));
        FillRest();
        Wait(3.5f);
        Assert.Equal("获得金币：0", TextAt(Dlg + "Panel1/coinTxt"));
        Assert.False(Shown("Canvas/messageBox"));
        // The 55 holds only one 5-coin reward, since the replay below paid 0.
        Assert.Equal(55, PlayerPrefs.GetInt("money"));

        // 选关界面仍到第 200 关为止
        Tap(Dlg + "returnBtn");
        Wait(0.1f);
        Tap("Canvas/menu/telrevanBtn");
        Wait(0.1f);
        Assert.True(Shown("Canvas/BG/levelPanel/level200"));
        // Finishing level 200 unlocks nothing past it.
        Assert.False(Shown("Canvas/BG/levelPanel/level201"));
    }
}
