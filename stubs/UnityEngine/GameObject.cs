// Part of the stand-in for the Unity engine: GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public override string name
        {
            get => (object)m_gameObject != null ? m_gameObject.m_name : m_name;
            set { if ((object)m_gameObject != null) m_gameObject.m_name = value; else m_name = value; }
        }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroy;
        readonly Transform m_transform;

        // 新建的对象是场景的根对象
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            m_name = name;
            // Every object gets a RectTransform, even outside any canvas, unlike Unity, where a
            // plain new GameObject has only a Transform.
            m_transform = new RectTransform { m_gameObject = this };
            m_components.Add(m_transform);
            if (inScene) Engine.Roots.Add(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            if (!value) Engine.StopInactiveCoroutines();
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        // 默认只找激活的对象
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_transform.m_children)
                if (includeInactive || child.m_gameObject.m_activeSelf) Collect(child.m_gameObject, includeInactive, list);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            return c;
        }

        // 名字不带 '/'：找一个激活的同名对象。带 '/'：从第一段所指的根对象（否则任一激活的同名对象）
        // 照 Transform.Find 往下找，所以路径末端的对象即使隐藏也能找到
        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            if (slash < 0) return Engine.FindActive(name);
            string first = name.Substring(0, slash), rest = name.Substring(slash + 1);
            foreach (GameObject root in Engine.Roots.ToArray())
            {
                if (root.m_name != first) continue;
                Transform t = root.m_transform.Find(rest);
                if (t != null) return t.m_gameObject;
            }
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (go.m_name != first) continue;
                Transform t = go.m_transform.Find(rest);
                if (t != null) return t.m_gameObject;
            }
            return null;
        }
    }
}
