// Part of the stand-in for the Unity engine: the host side that the player and the tests share (build a scene,
// let time pass, tap, drag, print the screen as text, and the caught script errors).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        // 脚本回调里接住的异常：`类型: 消息` 加最上面一帧
        public static List<string> Errors { get; } = new List<string>();

        // OpenURL 和 Android 替身的调用记录
        public static List<string> Log { get; } = new List<string>();

        internal static void Write(string line)
        {
            Console.Error.WriteLine(line);
            Log.Add(line);
        }

        // 销毁所有对象，清掉待办，时间归零，重读 persistentDataPath 和 PlayerPrefs，清空 Errors 和 Log
        public static void Reset() => Engine.ResetAll();

        // 立即搭好场景（如 SceneManager.LoadScene 在帧末所做）
        public static void LoadScene(string name) => Engine.LoadSceneNow(name);

        // 一帧 1/30 秒
        public static void Step() => Engine.Step();

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Engine.DeltaTime - 1e-3);
            for (int i = 0; i < frames; i++) Engine.Step();
        }

        public static GameObject Find(string path)
        {
            GameObject found = null;
            Walk((go, p) => { if (found == null && p == path) found = go; });
            return found;
        }

        // 调用按钮的 onClick；成功返回 null，否则一行说明。不等待
        public static string Click(string path)
        {
            GameObject go = Find(path);
            if (go == null) return $"no object at {path}";
            Button b = go.GetComponent<Button>();
            if (b == null) return $"{path} has no button";
            Engine.Guard(b.onClick.Invoke);
            return null;
        }

        // 在第一个对象的屏幕点按下，分几帧拖到第二个对象，再抬起（OnGUI 事件，坐标从顶端量起）
        public static string Drag(string fromPath, string toPath)
        {
            GameObject a = Find(fromPath), b = Find(toPath);
            if (a == null) return $"no object at {fromPath}";
            if (b == null) return $"no object at {toPath}";
            Vector2 p0 = ScreenPoint(a), p1 = ScreenPoint(b);
            Engine.SendEvent(EventType.MouseDown, p0);
            Engine.Step();
            const int steps = 6;
            for (int i = 1; i <= steps + 1; i++)
            {
                Engine.SendEvent(EventType.MouseDrag, Vector2.Lerp(p0, p1, i / (float)steps));
                Engine.Step();
            }
            Engine.SendEvent(EventType.MouseUp, p1);
            return null;
        }

        // 每个有 Text 或 Button 的激活对象一行：`PATH (x,y) text`，y 从顶端量起
        public static string ScreenText()
        {
            var sb = new StringBuilder();
            Walk((go, path) =>
            {
                Text text = go.GetComponent<Text>();
                Button button = go.GetComponent<Button>();
                if (text == null && button == null) return;
                Vector2 p = ScreenPoint(go);
                sb.Append(path).Append(" (").Append((int)Math.Round(p.x, MidpointRounding.AwayFromZero)).Append(',')
                  .Append((int)Math.Round(p.y, MidpointRounding.AwayFromZero)).Append(')');
                if (button != null) sb.Append(" [button]");
                if (text != null && !string.IsNullOrEmpty(text.text))
                    sb.Append(' ').Append(text.text.Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n"));
                sb.Append('\n');
            });
            return sb.ToString();
        }

        static Vector2 ScreenPoint(GameObject go)
        {
            Vector2 s = RectTransformUtility.WorldToScreenPoint(null, go.transform.position);
            return new Vector2(s.x, Screen.height - s.y);
        }

        // 按层级顺序走遍激活的对象；同名兄弟中第 k 个（k>=2）写作 name#k
        static void Walk(Action<GameObject, string> visit)
        {
            var roots = new List<Transform>();
            foreach (GameObject g in Engine.Roots) roots.Add(g.transform);
            Walk(roots, null, visit);
        }

        static void Walk(List<Transform> siblings, string prefix, Action<GameObject, string> visit)
        {
            var seen = new Dictionary<string, int>();
            foreach (Transform t in siblings.ToArray())
            {
                GameObject go = t.m_gameObject;
                seen[go.m_name] = seen.TryGetValue(go.m_name, out int k) ? k + 1 : 1;
                if (!go.m_activeSelf) continue;
                string seg = seen[go.m_name] >= 2 ? go.m_name + "#" + seen[go.m_name] : go.m_name;
                string path = prefix == null ? seg : prefix + "/" + seg;
                visit(go, path);
                Walk(t.m_children, path, visit);
            }
        }
    }
}
