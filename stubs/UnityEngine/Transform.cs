// Part of the stand-in for the Unity engine: Transform and RectTransform (every object has a RectTransform,
// as on a UI canvas). World position = parent's world position + parent's world scale * local position; rotation
// is kept but never enters the sum.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Vector3 m_localScale = Vector3.one;
        internal Vector3 m_localEuler;

        internal Transform() { }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localEuler; set => m_localEuler = value; }

        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set
            {
                if (m_parent == null) { m_localPosition = value; return; }
                Vector3 p = m_parent.position, s = m_parent.lossyScale, d = value - p;
                m_localPosition = new Vector3(Div(d.x, s.x, m_localPosition.x), Div(d.y, s.y, m_localPosition.y), Div(d.z, s.z, m_localPosition.z));
            }
        }

        public Vector3 eulerAngles
        {
            // Parent and local Euler angles are added axis by axis in this stub, where Unity
            // composes the rotations as quaternions.
            get => m_parent == null ? m_localEuler : m_parent.eulerAngles + m_localEuler;
            set => m_localEuler = m_parent == null ? value : value - m_parent.eulerAngles;
        }

        static float Div(float a, float b, float keep) => b == 0 ? keep : a / b;

        /// <summary>
        /// Only position and scale enter here. Unity's TransformPoint also applies the rotation,
        /// which this stub ignores.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);

        public Transform parent { get => m_parent; set => SetParent(value, true); }

        public void SetParent(Transform p) => SetParent(p, true);

        // 默认保持世界坐标和世界缩放不变
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.m_destroyed) p = null;
            if (p == m_parent && (p != null || Engine.Roots.Contains(m_gameObject))) return;
            Vector3 wp = position, ws = lossyScale, we = eulerAngles;
            if (m_parent != null) m_parent.m_children.Remove(this);
            else Engine.Roots.Remove(m_gameObject);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else Engine.Roots.Add(m_gameObject);
            if (!worldPositionStays) return;
            position = wp;
            eulerAngles = we;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            m_localScale = new Vector3(Div(ws.x, ps.x, m_localScale.x), Div(ws.y, ps.y, m_localScale.y), Div(ws.z, ps.z, m_localScale.z));
        }

        // 按路径找子对象，激活和隐藏的都找
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.m_children)
                    if (c.m_gameObject.m_name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public int GetSiblingIndex() => m_parent != null ? m_parent.m_children.IndexOf(this) : Engine.Roots.IndexOf(m_gameObject);

        public void SetSiblingIndex(int index)
        {
            if (m_parent != null) Move(m_parent.m_children, this, index);
            else Move(Engine.Roots, m_gameObject, index);
        }

        static void Move<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), item);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // 如 Unity：按下标逐个取，遍历中改动子对象也不会抛异常
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_children.Count; i++) yield return m_children[i];
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        /// <summary>
        /// The rect is always centred on the object, which Unity gives only for a pivot of 0.5,
        /// 0.5.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition
        {
            // Anchors are ignored: this stub reads the local x and y, unlike Unity, which measures
            // from the anchor reference point.
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }
    }
}
