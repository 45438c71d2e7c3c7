// 测试基类：每个测试用一个新的持久数据目录，重置引擎与游戏的静态量，
// 然后像玩家一样开场景、点按、等待，从屏幕、PlayerPrefs 或用户数据库读结果
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base class for the tests here. The constructor gives each test its own temporary data folder and
/// static state as it is at startup. Dispose closes both databases and deletes that folder. Because
/// that state and the one engine host are shared, the assembly attribute above runs the tests one
/// at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Prefix for the failure dialog's children; callers append a name such as "restartBtn" or
    /// "backBtn".
    /// </summary>
    protected const string Fail = "Canvas/scpp/FAIL_DLG/";

    /// <summary>
    /// A new GUID goes into the name, so files saved by one test cannot reach the next one.
    /// </summary>
    protected readonly string m_dataDir;

    protected GameTest()
    {
        // Both databases are closed before the data folder changes, so no connection made in the
        // previous test's folder stays in use.
        UserDBHandler.closeDB();
        DBHandler.closeDB();
        m_dataDir = Path.Combine(Path.GetTempPath(), "poemgame-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_dataDir);
        // Set before the engine is reset and before any scene loads.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_dataDir);
        EngineHost.Reset();
        // 游戏的静态量（UserData、Global、PrizeSystem……）回到初值，如同重新启动：
        // 先清成默认值，再重跑静态初始化（TypeInitializer.Invoke 在 .NET 上什么也不做，所以用动态方法直接调用它）
        foreach (Type t in typeof(Global).Assembly.GetTypes())
        {
            // Open generic types are skipped because their static fields cannot be read or set
            // without type arguments.
            if (t.ContainsGenericParameters)
            {
                continue;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Constants and readonly statics are left as they are. Every other static goes to
                // its default first, for example an int at 7 becomes 0 and a list becomes null.
                // The initializer rerun below then puts back whatever values it assigns, so the
                // order of these two steps matters.
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
            }
            if (t.TypeInitializer != null)
            {
                // The dynamic method is attached to the type's module and skips visibility checks,
                // so it can call a private static constructor. Its body is only a call to that
                // constructor followed by a return.
                DynamicMethod rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, t.Module, true);
                ILGenerator il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                ((Action)rerun.CreateDelegate(typeof(Action)))();
            }
        }
    }

    public void Dispose()
    {
        // Databases are closed before the folder is deleted so their files are released first. A
        // delete that fails with IOException is ignored and does not fail the test.
        UserDBHandler.closeDB();
        DBHandler.closeDB();
        try { Directory.Delete(m_dataDir, true); } catch (IOException) { }
    }

    // 像玩家一样从开始场景进入
    protected void StartGame()
    {
        Open("StartScene");
    }

    protected void Open(string scene)
    {
        // One frame runs after the load so the scene's startup code has run before any errors are
        // checked.
        EngineHost.LoadScene(scene);
        EngineHost.Step();
        NoErrors();
    }

    // 点一下，再让一帧过去（销毁与换场景在帧末生效）
    protected void Tap(string path)
    {
        // A non-null result from Click is treated as a failed click and fails the test, with the
        // returned value shown.
        Assert.Null(EngineHost.Click(path));
        EngineHost.Step();
        NoErrors();
    }

    protected void Wait(float seconds)
    {
        EngineHost.Wait(seconds);
        NoErrors();
    }

    protected void Drag(string from, string to)
    {
        Assert.Null(EngineHost.Drag(from, to));
        EngineHost.Step();
        NoErrors();
    }

    protected static string Screen()
    {
        // The engine's text dump of the scene. It serves as a failure message and is also parsed
        // for object paths and their positions.
        return EngineHost.ScreenText();
    }

    protected static GameObject Obj(string path)
    {
        // Fails with the screen dump when nothing is found, so callers never receive null.
        GameObject obj = EngineHost.Find(path);
        Assert.True(obj != null, "no object at " + path + "\n" + Screen());
        return obj;
    }

    // 对象在屏幕上印出的路径（同名兄弟中第 k 个写作 name#k）
    protected static string PathOf(GameObject go)
    {
        // Builds the path from the object up to the root. At each level it counts the earlier
        // siblings with the same name. For example, the third child named "item" has k = 2 and
        // gives "item#3", while the first gives plain "item". The root has no parent, so it is
        // never numbered.
        Transform t = go.transform;
        string path = null;
        while (t != null)
        {
            int k = 0;
            if (t.parent != null)
            {
                for (int i = 0; i < t.parent.childCount && t.parent.GetChild(i) != t; i++)
                {
                    if (t.parent.GetChild(i).name == t.name) k++;
                }
            }
            string seg = k > 0 ? t.name + "#" + (k + 1) : t.name;
            path = path == null ? seg : seg + "/" + path;
            t = t.parent;
        }
        return path;
    }

    static List<Blank> OpenBlanks()
    {
        List<Blank> list = new List<Blank>();
        // Only blanks still in the OPTION state count as open, and they are kept in the order of
        // m_blankList.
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

    // 像玩家一样两下点击交换方块解完一局诗词题（答案读自谜面自己的 Blank.m_txt、Block.m_str）：
    // 有飞花方块先把它送到它的字的格子，否则把第一个没填对的格子里的方块和放着它该有的字的方块交换；
    // 每次等交换做完（选中的方块清掉）再点下一对
    protected void SwapUntilSolved()
    {
        // The open list is rebuilt after every swap, so the loop ends once no blank is left in
        // OPTION. For example, if the first open blank expects "月", the holder is another open
        // blank whose block shows "月", and tapping both swaps them.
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
            // Waits up to 90 frames for the selection list to empty, which is the sign that the
            // swap animation has finished, before the next pair is chosen.
            for (int i = 0; i < 90 && UserData.g_currTimu.m_selectedBlockList.Count > 0; i++)
            {
                EngineHost.Step();
            }
            NoErrors();
        }
    }

    // 来回换两个放哪边都不对的方块，直到失败对话框出来
    protected void RunOutOfSteps(int swaps)
    {
        List<Blank> open = OpenBlanks();
        // Takes the first pair where neither block fits either blank. Swapping them back and forth
        // therefore never fixes a cell and only uses up steps.
        Blank[] pair = (from a in open from b in open
                        where a != b && new[] { BlockIn(a).m_str, BlockIn(b).m_str }.All(t => t != a.m_txt && t != b.m_txt)
                        select new[] { a, b }).First();
        for (int i = 0; i < swaps; i++)
        {
            Tap(PathOf(BlockIn(pair[0]).gameObject));
            Tap(PathOf(BlockIn(pair[1]).gameObject));
            Wait(1);
        }
        // After the last swap there are two more seconds for the failure dialog to open.
        Wait(2);
        Assert.True(Shown(Fail + "restartBtn"), Screen());
    }

    static Block BlockIn(Blank blank)
    {
        return blank.transform.Find("block").GetComponent<Block>();
    }

    protected static bool Shown(string path)
    {
        return EngineHost.Find(path) != null;
    }

    protected static string TextAt(string path)
    {
        return Obj(path).GetComponent<Text>().text;
    }

    protected static void NoErrors()
    {
        // On failure, all errors the engine has collected are shown, one per line.
        Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
    }
}
