// 玩家入口：在 Unity 替身上启动游戏，从标准输入一行一条命令地玩，每条命令后过 1 秒并打印屏幕。
// The player: starts the game on the Unity stand-in and reads typed (or piped) commands from stdin.
using System;
using UnityEngine;

static class Program
{
    const string Usage = "commands: click PATH | drag PATH PATH | wait SECONDS | show | quit";

    static void PrintScreen()
    {
        Console.WriteLine("----");
        string screen = EngineHost.ScreenText();
        // Adds a newline only when the screen text is not empty and lacks one, so the next "----"
        // starts its own line; e.g. "A\nB" prints as "A\nB\n".
        Console.Write(screen == "" || screen.EndsWith("\n") ? screen : screen + "\n");
        Console.Out.Flush();
    }

    static void Main()
    {
        EngineHost.Reset();
        EngineHost.LoadScene("StartScene");
        EngineHost.Wait(1);
        PrintScreen();

        string line;
        // The loop ends at the end of input, where ReadLine gives null, or on quit; blank lines
        // are skipped and do not advance time.
        while ((line = Console.ReadLine()) != null) {
            line = line.Trim();
            if (line == "") continue;
            // Only the first space or tab separates the verb, so "click a b" clicks the single
            // path "a b".
            int sp = line.IndexOfAny(new[] { ' ', '\t' });
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            if (cmd == "quit") break;

            string msg = null;
            // Used only by drag, which needs exactly two whitespace-separated paths; "drag a" or
            // "drag a b c" falls through to the usage line.
            string[] p = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (cmd == "click" && arg != "") {
                msg = EngineHost.Click(arg);
            } else if (cmd == "drag" && p.Length == 2) {
                msg = EngineHost.Drag(p[0], p[1]);
            } else if (cmd == "wait" && float.TryParse(arg, System.Globalization.NumberStyles.Float,
                                                       System.Globalization.CultureInfo.InvariantCulture, out float sec) && sec >= 0) {
                EngineHost.Wait(sec);   // 先等指定的秒数，下面再照常过 1 秒
            } else if (cmd != "show") {
                // Also reached by a known verb with bad arguments, e.g. "wait -1", "wait abc" or
                // "click" with no path; "show" only advances one second and reprints.
                msg = Usage;   // 不认识的命令：一行用法提示
            }
            if (msg != null) Console.WriteLine(msg);   // 找不到对象 / 没有按钮 / 用法：一行提示，游戏照常
            EngineHost.Wait(1);
            PrintScreen();
        }
    }
}
