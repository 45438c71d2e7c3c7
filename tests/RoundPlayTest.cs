// 几个测试文件共用的走法：解完一局诗词题等结束对话框，飞花令界面的路径，和背景音乐是否在放
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public abstract class RoundPlayTest : GameTest
{
    /// <summary>
    /// First ling patch in the picker; appending a number to LingRow gives that row of the poem
    /// list.
    /// </summary>
    protected const string Ling = "Canvas/BG/rectSelLing/bottom_Panel/ScrollViewVertical/Viewport/Content/lingPatch(Clone)";
    protected const string LingRow = "Canvas/BG/rectLingList/bottom_Panel/ScrollViewVertical/Viewport/Content/item";
    protected const string Finish = "Canvas/scpp/FINISH_DLG";
    protected const string MsgBox = "Canvas/messageBox";

    // 先看 5 秒（宝物在第 5 秒出来），再解完，等结束对话框弹出
    protected void SolveRound()
    {
        Wait(5);
        SwapUntilSolved();
        // Six seconds after the last swap are allowed for the finish dialog; if it is missing, the
        // screen dump is shown.
        Wait(6);
        Assert.True(Shown(Finish), Screen());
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
            // Only a looping source that is playing counts, so one-shot sounds are ignored; the
            // first such source wins.
            if (source.loop && source.isPlaying)
            {
                return source.clip.name;
            }
        }
        return null;
    }
}
