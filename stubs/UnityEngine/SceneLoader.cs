// Part of the stand-in for the Unity engine: builds scenes and prefabs from the plain lists embedded in this
// assembly (Scenes/<name>.txt, Resources/<path>.txt), and Resources.Load / SceneManager.LoadScene on top of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneLoader
    {
        static Dictionary<string, string> s_resources;

        // 资源名不分大小写（如 Unity 的 Resources.Load）
        static string[] ReadList(string logicalName)
        {
            if (s_resources == null)
            {
                s_resources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string n in typeof(SceneLoader).Assembly.GetManifestResourceNames())
                    s_resources[n.Replace('\\', '/')] = n;
            }
            if (!s_resources.TryGetValue(logicalName, out string real)) return null;
            using (Stream s = typeof(SceneLoader).Assembly.GetManifestResourceStream(real))
            using (var r = new StreamReader(s))
                return r.ReadToEnd().Split('\n');
        }

        internal static void BuildScene(string name)
        {
            string[] lines = ReadList("Scenes/" + name + ".txt");
            if (lines == null) throw new ArgumentException($"Scene '{name}' couldn't be loaded: no list Scenes/{name}.txt");
            Build(lines, null, "scene " + name);
        }

        internal static GameObject BuildPrefab(string path)
        {
            string[] lines = ReadList("Resources/" + path + ".txt");
            if (lines == null) return null;
            var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
            Build(lines, root, "prefab " + path);
            return root;
        }

        class Entry
        {
            public GameObject go;
            public string click;
            public bool inactive;
        }

        // 每行：PATH | COMPONENTS | OPTIONS
        static void Build(string[] lines, GameObject prefabRoot, string what)
        {
            var byPath = new Dictionary<string, GameObject>();
            var listed = new HashSet<GameObject>();
            var entries = new List<Entry>();
            if (prefabRoot != null) byPath["."] = prefabRoot;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = line.Split('|', 3);
                string path = parts[0].Trim();
                string comps = parts.Length > 1 ? parts[1].Trim() : "";
                string opts = parts.Length > 2 ? parts[2].Trim() : "";

                GameObject go;
                if (byPath.TryGetValue(path, out go) && !listed.Contains(go)) { }
                else go = Create(path, prefabRoot, byPath);
                listed.Add(go);
                var e = new Entry { go = go };
                entries.Add(e);

                foreach (string c in comps.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    Type t = ComponentType(c);
                    if (t == null) throw new InvalidOperationException($"{what}: unknown component type '{c}' at {path}");
                    go.AddComponent(t);
                }

                string text = null;
                int ti = opts.StartsWith("text=") ? 0 : opts.IndexOf(" text=");
                if (ti >= 0)
                {
                    text = opts.Substring(opts.IndexOf("text=", ti) + 5);
                    opts = opts.Substring(0, ti);
                }
                foreach (string o in opts.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (o == "inactive") e.inactive = true;
                    else if (o.StartsWith("size=")) { float[] v = Floats(o); go.GetComponent<RectTransform>().sizeDelta = new Vector2(v[0], v[1]); }
                    else if (o.StartsWith("pos=")) { float[] v = Floats(o); go.transform.localPosition = new Vector3(v[0], v[1], 0); }
                    else if (o.StartsWith("scale=")) { float s = Floats(o)[0]; go.transform.localScale = new Vector3(s, s, 1); }
                    else if (o.StartsWith("click=")) e.click = o.Substring(6);
                    else throw new InvalidOperationException($"{what}: unknown option '{o}' at {path}");
                }
                if (text != null) (go.GetComponent<UI.Text>() ?? go.AddComponent<UI.Text>()).text = text;
                if (e.click != null && go.GetComponent<UI.Button>() == null) go.AddComponent<UI.Button>();
            }

            // 按钮的持久调用：在本对象或其上方最近的、有该方法的组件
            foreach (Entry e in entries)
            {
                if (e.click == null) continue;
                Component target = null;
                MethodInfo method = null;
                for (Transform t = e.go.transform; t != null && target == null; t = t.m_parent)
                    foreach (Component c in t.m_gameObject.m_components)
                    {
                        method = Engine.FindMethod(c.GetType(), e.click);
                        if (method != null) { target = c; break; }
                    }
                if (target == null) throw new InvalidOperationException($"{what}: no component at or above {e.go.name} has a method {e.click}");
                e.go.GetComponent<UI.Button>().onClick.AddPersistent(target, method);
            }
            foreach (Entry e in entries)
                if (e.inactive) e.go.m_activeSelf = false;
        }

        static GameObject Create(string path, GameObject prefabRoot, Dictionary<string, GameObject> byPath)
        {
            int slash = path.LastIndexOf('/');
            string parentPath = slash < 0 ? (prefabRoot != null ? "." : null) : path.Substring(0, slash);
            var go = new GameObject(path.Substring(slash + 1), false);
            if (parentPath == null) Engine.Roots.Add(go);
            else
            {
                if (!byPath.TryGetValue(parentPath, out GameObject parent)) parent = Create(parentPath, prefabRoot, byPath);
                go.transform.m_parent = parent.transform;
                parent.transform.m_children.Add(go.transform);
            }
            byPath[path] = go;
            return go;
        }

        static float[] Floats(string option) =>
            option.Substring(option.IndexOf('=') + 1).Split(',')
                  .Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        // 按简单类型名在 UnityEngine 和 Assembly-CSharp 里找组件类型
        static Type ComponentType(string name)
        {
            if (s_types.TryGetValue(name, out Type found)) return found;
            Assembly game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp")
                            ?? Assembly.Load("Assembly-CSharp");
            foreach (Assembly a in new[] { typeof(SceneLoader).Assembly, game })
                foreach (Type t in a.GetTypes())
                    if (t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) { found = t; break; }
            s_types[name] = found;
            return found;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Type, string), Object> s_assets = new Dictionary<(Type, string), Object>();

        internal static void ClearCache()
        {
            s_prefabs.Clear();
            s_assets.Clear();
        }

        // 预制体每次都是同一个资源对象，它不在场景里
        public static Object Load(string path)
        {
            if (!s_prefabs.TryGetValue(path, out GameObject go))
            {
                go = SceneLoader.BuildPrefab(path);
                if (go != null) s_prefabs[path] = go;
            }
            return go;
        }

        // 图片、声音、图集没有实物：给一个以路径为名的空白替身
        public static T Load<T>(string path) where T : Object
        {
            Type t = typeof(T);
            if (t == typeof(Object) || t == typeof(GameObject)) return Load(path) as T;
            // Any type other than Object, GameObject, Sprite, AudioClip or SpriteAtlas gives null
            // in this stub, unlike Unity, which loads an asset of any type stored at the path.
            if (t != typeof(Sprite) && t != typeof(AudioClip) && t != typeof(U2D.SpriteAtlas)) return null;
            if (!s_assets.TryGetValue((t, path), out Object o))
            {
                // A Sprite, AudioClip or SpriteAtlas is made for any path, even one with no asset,
                // where Unity gives null. It is a blank object named after the path and is reused
                // for later loads of the same type and path.
                o = (Object)Activator.CreateInstance(t);
                o.m_name = path;
                s_assets[(t, path)] = o;
            }
            return (T)o;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // 在本帧结束时生效
        public static void LoadScene(string sceneName) => Engine.PendingScene = sceneName;
    }
}
