// 几个测试文件共用的走法：像玩家一样两下点击交换方块解完一局诗词题（答案读自谜面自己的 Blank.m_txt、Block.m_str），
// 飞花令界面的路径，和背景音乐是否在放
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public abstract class RoundPlayTest : GameTest
{
    protected const string Ling = "Canvas/BG/rectSelLing/bottom_Panel/ScrollViewVertical/Viewport/Content/lingPatch(Clone)";
    protected const string LingRow = "Canvas/BG/rectLingList/bottom_Panel/ScrollViewVertical/Viewport/Content/item";
    protected const string Finish = "Canvas/scpp/FINISH_DLG";
    protected const string MsgBox = "Canvas/messageBox";

    static List<Blank> OpenBlanks()
    {
        List<Blank> list = new List<Blank>();
        foreach (GameObject obj in UserData.g_currTimu.m_blankList)
        {
            Blank blank = obj.GetComponent<Blank>();
            if (blank.m_status == Blank.BLANK_STATE.OPTION)
            {
                list.Add(blank);
            }
        }
        return list;
    }

    // 先看 5 秒（宝物在第 5 秒出来），再解完，等结束对话框弹出
    protected void SolveRound()
    {
        Wait(5);
        SwapUntilSolved();
        Wait(6);
        Assert.True(Shown(Finish), Screen());
    }

    // 有飞花方块先把它送到它的字的格子，否则把第一个没填对的格子里的方块和放着它该有的字的方块交换；
    // 每次等交换做完（选中的方块清掉）再点下一对
    protected void SwapUntilSolved()
    {
        for (List<Blank> open = OpenBlanks(); open.Count > 0; open = OpenBlanks())
        {
            Blank target = open[0];
            Blank holder = open.Find(b => BlockIn(b).m_type == Block.BLOCK_TYPE.TYPE_HUA);
            if (holder != null)
            {
                target = open.Find(b => b != holder && b.m_txt == BlockIn(holder).m_str);
            }
            else
            {
                holder = open.Find(b => b != target && BlockIn(b).m_str == target.m_txt);
            }
            Tap(PathOf(BlockIn(target).gameObject));
            Tap(PathOf(BlockIn(holder).gameObject));
            for (int i = 0; i < 90 && UserData.g_currTimu.m_selectedBlockList.Count > 0; i++)
            {
                EngineHost.Step();
            }
            NoErrors();
        }
    }

    static Block BlockIn(Blank blank)
    {
        return blank.transform.Find("block").GetComponent<Block>();
    }

    // 开飞花令选令界面（从开始界面）
    protected void OpenLingPicker()
    {
        StartGame();
        Tap("Canvas/menu/feihuaBtn");
        Wait(1);
    }

    // 从令的列表点第 row 首诗，解完，点“下一个”回到列表
    protected void PlayLingPoem(int row)
    {
        Tap(LingRow + row);
        Wait(1);
        SolveRound();
        Tap(Finish + "/nextBtn");
        Wait(1);
    }

    // 正在循环播放的背景音乐的名字，没有则 null
    protected static string MusicPlaying()
    {
        foreach (AudioSource source in Global.g_audioManager.GetComponents<AudioSource>())
        {
            if (source.loop && source.isPlaying)
            {
                return source.clip.name;
            }
        }
        return null;
    }
}
