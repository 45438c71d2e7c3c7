// Part of the stand-in for the Unity engine: the frame loop (Start, Update, Invoke, coroutines, OnGUI events,
// end-of-frame destroys and scene loads), the scene's root objects, and the catching of script exceptions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>
        /// Each Step advances time by a fixed 1/30 second; in Unity the frame time varies with the
        /// real time between frames.
        /// </summary>
        internal const float DeltaTime = 1f / 30f;
        const double Eps = 1e-4;
        internal static double Now;
        internal static int Frame;

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<(Object obj, double due)> TimedDestroy = new List<(Object, double)>();
        internal static string PendingScene;

        internal class InvokeCall
        {
            internal MonoBehaviour owner;
            internal string name;
            internal MethodInfo method;
            internal double due;
            internal float rate;
            internal bool repeat;
        }
        internal static readonly List<InvokeCall> Invokes = new List<InvokeCall>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();

        // ---- 一帧 ----
        internal static void Step()
        {
            Frame++;
            Now += DeltaTime;
            // 帧开始时的快照：这一帧里新建的对象下一帧才 Start
            List<MonoBehaviour> list = CollectBehaviours();
            foreach (MonoBehaviour b in list)
                if (!b.m_started && Runnable(b))
                {
                    b.m_started = true;
                    CallMessage(b, "Start");
                }
            // This step has no LateUpdate pass after Update, unlike a Unity frame.
            foreach (MonoBehaviour b in list)
                if (b.m_started && Runnable(b)) CallMessage(b, "Update");
            RunInvokes();
            RunCoroutines();
            EndOfFrame();
        }

        static bool Runnable(MonoBehaviour b) => !b.m_destroyed && b.m_enabled && b.m_gameObject.activeInHierarchy;

        internal static List<MonoBehaviour> CollectBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in ActiveObjects())
                foreach (Component c in go.m_components)
                    if (c is MonoBehaviour mb && !mb.m_destroyed) list.Add(mb);
            return list;
        }

        // 场景里所有激活的对象，按层级顺序
        internal static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject root in Roots) AddActive(root, list);
            return list;
        }

        static void AddActive(GameObject go, List<GameObject> list)
        {
            if (!go.m_activeSelf) return;
            list.Add(go);
            foreach (Transform child in go.transform.m_children) AddActive(child.m_gameObject, list);
        }

        internal static GameObject FindActive(string name)
        {
            foreach (GameObject go in ActiveObjects())
                if (go.m_name == name) return go;
            return null;
        }

        static void RunInvokes()
        {
            List<InvokeCall> due = Invokes.Where(i => i.due <= Now + Eps).OrderBy(i => i.due).ToList();
            foreach (InvokeCall inv in due)
            {
                if (!Invokes.Contains(inv)) continue;
                if (inv.owner.m_destroyed) { Invokes.Remove(inv); continue; }
                if (inv.repeat && inv.rate > 0) inv.due += inv.rate;
                else Invokes.Remove(inv);
                Guard(() => Call(inv.owner, inv.method));
            }
        }

        static bool Alive(Coroutine c) =>
            !c.owner.m_destroyed && ((object)c.owner.m_gameObject == null || c.owner.m_gameObject.activeInHierarchy);

        static void RunCoroutines()
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c)) { c.done = true; continue; }
                if (Frame < c.resumeFrame || Now + Eps < c.resumeAt || (c.waitFor != null && !c.waitFor.done)) continue;
                Advance(c);
            }
            Coroutines.RemoveAll(c => c.done);
        }

        // 跑到下一个 yield：WaitForSeconds 按时间，其余（null）下一帧
        internal static void Advance(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more) { c.done = true; return; }
            object y = c.routine.Current;
            c.resumeFrame = Frame + 1;
            c.resumeAt = y is WaitForSeconds w ? Now + w.m_seconds : 0;
            c.waitFor = y as Coroutine;
        }

        // 对象被隐藏时，它的协程结束
        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine c in Coroutines)
                if (!c.done && !Alive(c)) c.done = true;
        }

        static void EndOfFrame()
        {
            foreach (var td in TimedDestroy.ToArray())
                if (td.due <= Now + Eps) { TimedDestroy.Remove(td); PendingDestroy.Add(td.obj); }
            FlushDestroys();
            if (PendingScene != null)
            {
                string name = PendingScene;
                PendingScene = null;
                try { LoadSceneNow(name); }
                catch (Exception e) { Report(e); }
            }
        }

        internal static void FlushDestroys()
        {
            while (PendingDestroy.Count > 0)
            {
                Object[] list = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            Invokes.RemoveAll(i => i.owner.m_destroyed);
            Coroutines.RemoveAll(c => c.owner.m_destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject g)
            {
                Transform t = g.transform;
                if ((object)t.m_parent != null) t.m_parent.m_children.Remove(t);
                else Roots.Remove(g);
                MarkDestroyed(g);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently skipped here; Unity also refuses it, but logs
                // an error.
                if (c is Transform) return;
                c.m_gameObject?.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else o.m_destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            g.m_destroyed = true;
            foreach (Component c in g.m_components) c.m_destroyed = true;
            foreach (Transform child in g.transform.m_children) MarkDestroyed(child.m_gameObject);
        }

        // 换场景：除 DontDestroyOnLoad 的对象外全部销毁，再按清单搭新场景
        internal static void LoadSceneNow(string name)
        {
            foreach (GameObject root in Roots.ToArray())
                if (!root.m_dontDestroy) DestroyNow(root);
            FlushDestroys();
            SceneLoader.BuildScene(name);
        }

        internal static void SendEvent(EventType type, Vector2 mousePosition)
        {
            Event.current = new Event { type = type, mousePosition = mousePosition };
            foreach (MonoBehaviour b in CollectBehaviours())
                if (b.m_started && Runnable(b)) CallMessage(b, "OnGUI");
            Event.current = null;
        }

        internal static void ResetAll()
        {
            foreach (GameObject root in Roots.ToArray()) DestroyNow(root);
            Roots.Clear();
            PendingDestroy.Clear();
            TimedDestroy.Clear();
            PendingScene = null;
            Invokes.Clear();
            Coroutines.Clear();
            Now = 0;
            Frame = 0;
            Event.current = null;
            Resources.ClearCache();
            Application.ReadPaths();
            PlayerPrefs.Load();
            EngineHost.Errors.Clear();
            EngineHost.Log.Clear();
        }

        // ---- 反射调用 ----
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        // 按名字找实例方法（公有私有都算，含基类），同名取参数最少的
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && (found == null || m.GetParameters().Length < found.GetParameters().Length))
                        found = m;
            s_methods[(type, name)] = found;
            return found;
        }

        static void CallMessage(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            Guard(() =>
            {
                object r = Call(b, m);
                if (r is System.Collections.IEnumerator e && name == "Start") b.StartCoroutine(e);
            });
        }

        // 可选参数取默认值；异常不包装，原样抛出
        internal static object Call(object target, MethodInfo m)
        {
            ParameterInfo[] ps = m.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue
                        : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // 像 Unity 一样：脚本回调里的异常被接住、写到标准错误、记进 EngineHost.Errors，然后继续
        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            string top = e.StackTrace?.Split('\n')[0].Trim();
            Console.Error.WriteLine(e.ToString());
            EngineHost.Errors.Add($"{e.GetType().Name}: {e.Message}" + (string.IsNullOrEmpty(top) ? "" : " " + top));
        }

        internal static void ReportMessage(string message)
        {
            Console.Error.WriteLine(message);
            EngineHost.Errors.Add(message);
        }
    }
}
