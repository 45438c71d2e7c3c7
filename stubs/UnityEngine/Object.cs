// Part of the stand-in for the Unity engine: UnityEngine.Object (null-equality of destroyed objects,
// Instantiate with a deep clone of the hierarchy, Destroy at the end of the frame, DontDestroyOnLoad).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get => m_name; set => m_name = value; }

        // 被销毁的对象与 null 相等，转成 bool 为 false
        static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);
        /// <summary>
        /// This compares references only, so a destroyed object does not equal null here, unlike
        /// Unity, whose Equals treats a destroyed object as equal to null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => m_destroyed ? "null" : $"{name} ({GetType().FullName})";

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => CloneOf(original, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
            => Place(CloneOf(original, parent), position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)CloneOf(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)CloneOf(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Place(CloneOf(original, null), position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Place(CloneOf(original, parent), position, rotation);

        static Object Place(Object clone, Vector3 position, Quaternion rotation)
        {
            Transform t = clone is GameObject g ? g.transform : ((Component)clone).transform;
            t.position = position;
            t.eulerAngles = rotation.eulerAngles;
            return clone;
        }

        // 克隆整棵层级：名字、激活状态、变换、各组件的字段；指向被克隆层级内的引用改指克隆体
        static Object CloneOf(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original is GameObject go ? go : (original as Component)?.gameObject;
            // A source that has no GameObject comes back as the same instance, unlike Unity, which
            // returns a new copy of such an object.
            if (srcRoot == null) return original; // 资源（Sprite 等）原样返回
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject root = CloneObjects(srcRoot, map, pairs);
            root.m_name = srcRoot.m_name + "(Clone)";
            // Every field of each script is copied, including private and unserialized ones,
            // dictionaries and delegates, unlike Unity, which copies only the fields it
            // serializes.
            foreach (var (src, dst) in pairs)
                foreach (FieldInfo f in CopiedFields(src.GetType()))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
            if ((object)parent != null) root.transform.SetParent(parent, false);
            else Engine.Roots.Add(root);
            return (Object)map[original];
        }

        static GameObject CloneObjects(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_name, false);
            go.m_activeSelf = src.m_activeSelf;
            Transform st = src.transform, t = go.transform;
            t.m_localPosition = st.m_localPosition;
            t.m_localScale = st.m_localScale;
            t.m_localEuler = st.m_localEuler;
            ((RectTransform)t).sizeDelta = ((RectTransform)st).sizeDelta;
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component n = (Component)c.MemberwiseCloneInternal();
                n.m_gameObject = go;
                if (n is MonoBehaviour mb) mb.m_started = false;
                go.m_components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in st.m_children)
            {
                GameObject cc = CloneObjects(child.gameObject, map, pairs);
                cc.transform.m_parent = t;
                t.m_children.Add(cc.transform);
            }
            return go;
        }

        internal object MemberwiseCloneInternal() => MemberwiseClone();

        static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();
        // 只取游戏脚本和 UI 组件自己声明的字段，引擎基类的内部字段不算
        static List<FieldInfo> CopiedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            s_fields[type] = list;
            return list;
        }

        static List<FieldInfo> AllFields(Type type)
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return list;
        }

        static readonly MethodInfo s_memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // 复制一个字段值：集合复制成新集合，层级内的引用换成克隆体
        internal static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            Type type = v.GetType();
            if (v is Object || v is string || type.IsValueType) return v;
            if (v is Delegate d) return RetargetDelegate(d, map);
            if (v is Events.UnityEventBase ev) return ev.CloneWith(map);
            if (v is Array arr)
            {
                Array copy = (Array)arr.Clone();
                map[v] = copy;
                if (arr.Rank == 1)
                    for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (v is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                map[v] = copy;
                foreach (DictionaryEntry e in dict) copy.Add(CopyValue(e.Key, map), CopyValue(e.Value, map));
                return copy;
            }
            if (v is IEnumerable seq && type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                MethodInfo add = Array.Find(type.GetMethods(), m => m.Name == "Add" && m.GetParameters().Length == 1);
                if (add != null)
                {
                    object copy = Activator.CreateInstance(type);
                    map[v] = copy;
                    foreach (object item in seq) add.Invoke(copy, new[] { CopyValue(item, map) });
                    return copy;
                }
            }
            if (type.Assembly.GetName().Name == "Assembly-CSharp")
            {
                // 游戏自己的普通类：复制一份，各克隆体不共用
                object copy = s_memberwise.Invoke(v, null);
                map[v] = copy;
                foreach (FieldInfo f in AllFields(type)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
                return copy;
            }
            return v;
        }

        internal static Delegate RetargetDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate one in d.GetInvocationList())
            {
                Delegate n = one;
                if (one.Target != null && map.TryGetValue(one.Target, out object t) && one.Target is Object)
                    n = Delegate.CreateDelegate(one.GetType(), t, one.Method);
                result = Delegate.Combine(result, n);
            }
            return result;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine.PendingDestroy.Add(obj);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Engine.TimedDestroy.Add((obj, Engine.Now + t));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : (target as Component)?.gameObject;
            // Any object gets marked, child or root, unlike Unity, which keeps only root objects
            // across loads and warns when given a child.
            if (go != null) go.m_dontDestroy = true;
        }
    }
}
