// Part of the stand-in for the Unity engine: UI components (Text, Image, Button, ScrollRect), UnityEvent,
// sprites and atlases, camera, particles, and the OnGUI input event.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        // Unity 的持久调用：场景或预制体里给定的目标组件和方法
        internal List<(Object target, MethodInfo method)> m_persistent = new List<(Object, MethodInfo)>();

        internal void AddPersistent(Object target, MethodInfo method) => m_persistent.Add((target, method));

        internal abstract UnityEventBase CloneWith(Dictionary<object, object> map);
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_calls.Add(call);
        public void RemoveListener(UnityAction call) => m_calls.Remove(call);
        public void RemoveAllListeners() => m_calls.Clear();

        public void Invoke()
        {
            foreach (var (target, method) in m_persistent.ToArray())
                if (target) Engine.Call(target, method);
            foreach (UnityAction call in m_calls.ToArray()) call();
        }

        // 克隆时目标若在被克隆的层级里，改指克隆体
        internal override UnityEventBase CloneWith(Dictionary<object, object> map)
        {
            var copy = (UnityEvent)System.Activator.CreateInstance(GetType(), true);
            map[this] = copy;
            foreach (var (target, method) in m_persistent)
                copy.m_persistent.Add((map.TryGetValue(target, out object t) ? (Object)t : target, method));
            foreach (UnityAction call in m_calls)
                copy.m_calls.Add((UnityAction)Object.RetargetDelegate(call, map));
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

        public Sprite GetSprite(string name)
        {
            // Any name gets a blank sprite that is cached per atlas, where Unity gives null for a
            // name the atlas does not hold.
            if (!m_sprites.TryGetValue(name, out Sprite s)) m_sprites[name] = s = new Sprite { m_name = name };
            return s;
        }
    }
}

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Camera : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class RectTransformUtility
    {
        // 一台正交相机，一个世界单位 100 像素，居中
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => new Vector2(540 + 100 * worldPoint.x, 960 + 100 * worldPoint.y);
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3 }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
        // 从屏幕顶端量起，如 OnGUI
        public Vector2 mousePosition { get; set; }
    }
}
