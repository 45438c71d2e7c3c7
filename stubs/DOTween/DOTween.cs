// Stand-in for the DOTween library (namespace DG.Tweening): only the tweens, options and
// shortcuts that the game's scripts call. Tweens advance in the Unity stand-in's frames through a
// hidden updater object, as DOTween's own does; every ease is linear.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease { Linear }

    public enum RotateMode { Fast }

    // 一个补间：把一个值（最多三维）从开始时的值变到终值
    public class Tweener
    {
        internal UnityEngine.Object m_target;
        internal Func<Vector3> m_get;
        internal Action<Vector3> m_set;
        internal Func<Vector3, Vector3> m_endOf;              // 由起始值算出终值
        internal Func<Vector3, Vector3, float, Vector3> m_at; // (起点, 终点, 0..1) -> 值
        internal float m_duration, m_delay, m_elapsed;
        internal int m_loops = 1;
        internal LoopType m_loopType = LoopType.Restart;
        internal bool m_started, m_paused, m_killed;
        Vector3 m_start, m_end;
        TweenCallback m_onComplete;

        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            m_loops = loops == 0 ? 1 : loops;
            m_loopType = loopType;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            return this; // 一律线性
        }

        public Tweener SetDelay(float delay)
        {
            m_delay = delay;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            m_onComplete = action;
            return this;
        }

        void startup()
        {
            m_started = true;
            m_start = m_get();
            m_end = m_endOf(m_start);
        }

        // 第 loop 圈、圈内进度 t 时的值
        Vector3 valueAt(int loop, float t)
        {
            Vector3 a = m_start, b = m_end;
            if (m_loopType == LoopType.Incremental) {
                a = a + (m_end - m_start) * loop;
                b = b + (m_end - m_start) * loop;
            }
            if (m_loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            return m_at(a, b, t);
        }

        internal void advance(float dt)
        {
            if (m_killed || m_paused) return;
            if (m_target == null) { m_killed = true; return; } // 目标已销毁：丢掉，不回调
            m_elapsed += dt;
            if (!m_started) {
                if (m_elapsed < m_delay) return;
                m_elapsed -= m_delay;
                startup();
            }
            if (m_loops > 0 && m_elapsed >= m_duration * m_loops) { complete(); return; }
            int loop = (int)(m_elapsed / m_duration);
            m_set(valueAt(loop, m_elapsed / m_duration - loop));
        }

        // 跳到最后一圈的终点，回调一次；无限循环的补间不能完成，只停下
        internal void complete()
        {
            m_killed = true;
            if (m_loops < 0) return;
            if (!m_started) startup();
            m_set(valueAt(m_loops - 1, 1));
            if (m_onComplete != null) m_onComplete();
        }

        internal void rewind()
        {
            if (m_started) m_set(m_start);
            m_started = false;
            m_elapsed = 0;
            m_paused = true;
        }
    }

    // 隐藏的更新器：第一次补间时建在 DontDestroyOnLoad 的对象上，每帧推进所有补间
    internal class DOTweenUpdater : MonoBehaviour
    {
        static DOTweenUpdater s_instance;
        static List<Tweener> s_tweens = new List<Tweener>();

        internal static Tweener add(Tweener t)
        {
            if (s_instance == null) {
                // 第一次，或更新器已被销毁（如 EngineHost.Reset）：旧补间一并丢掉
                s_tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_instance = go.AddComponent<DOTweenUpdater>();
            }
            s_tweens.Add(t);
            return t;
        }

        // 对目标的每个活着的补间做 act，返回个数
        internal static int each(Component target, Action<Tweener> act)
        {
            int n = 0;
            foreach (Tweener t in s_tweens.ToArray()) {
                if (t.m_killed || !ReferenceEquals(t.m_target, target)) continue;
                act(t);
                n++;
            }
            s_tweens.RemoveAll(t => t.m_killed);
            return n;
        }

        void Update()
        {
            // 先清掉上一帧留下的（回调抛异常时可能没清）
            s_tweens.RemoveAll(t => t.m_killed);
            // 快照：回调里新建的补间下一帧才开始走
            foreach (Tweener t in s_tweens.ToArray()) t.advance(Time.deltaTime);
            s_tweens.RemoveAll(t => t.m_killed);
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        static Tweener make(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set,
                            Func<Vector3, Vector3> endOf, float duration,
                            Func<Vector3, Vector3, float, Vector3> at = null)
        {
            Tweener t = new Tweener();
            t.m_target = target;
            t.m_get = get;
            t.m_set = set;
            t.m_endOf = endOf;
            t.m_duration = duration;
            t.m_at = at ?? lerp;
            return DOTweenUpdater.add(t);
        }

        public static Tweener DOMove(this Transform tr, Vector3 endValue, float duration)
        {
            return make(tr, () => tr.position, v => tr.position = v, s => endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform tr, Vector3 endValue, float duration)
        {
            return make(tr, () => tr.localPosition, v => tr.localPosition = v, s => endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform tr, float endValue, float duration)
        {
            return make(tr, () => new Vector3(tr.localPosition.y, 0, 0),
                        v => { Vector3 p = tr.localPosition; p.y = v.x; tr.localPosition = p; },
                        s => new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener DOScale(this Transform tr, Vector3 endValue, float duration)
        {
            return make(tr, () => tr.localScale, v => tr.localScale = v, s => endValue, duration);
        }

        public static Tweener DOScale(this Transform tr, float endValue, float duration)
        {
            return tr.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Fast：每个角走最短的一边（270 度即 -90 度）
        public static Tweener DOLocalRotate(this Transform tr, Vector3 endValue, float duration,
                                            RotateMode mode = RotateMode.Fast)
        {
            return make(tr, () => tr.localEulerAngles, v => tr.localEulerAngles = v,
                        s => s + new Vector3(shortest(s.x, endValue.x), shortest(s.y, endValue.y),
                                             shortest(s.z, endValue.z)), duration);
        }

        static float shortest(float from, float to)
        {
            float d = ((to - from) % 360 + 360) % 360;
            return d > 180 ? d - 360 : d;
        }

        // 随机抖动，幅度逐渐缩小到零，结束时回到起始值
        public static Tweener DOShakeScale(this Transform tr, float duration, float strength = 1,
                                           int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // In this stub vibrato and randomness are ignored, and every frame takes a fresh
            // random offset scaled by strength; in DOTween vibrato sets how many shakes occur and
            // randomness how much their direction varies.
            return make(tr, () => tr.localScale, v => tr.localScale = v, s => s, duration,
                        (a, b, t) => t >= 1 ? a : a + new Vector3(UnityEngine.Random.Range(-1f, 1f),
                                                                  UnityEngine.Random.Range(-1f, 1f),
                                                                  UnityEngine.Random.Range(-1f, 1f))
                                                      * (strength * (fadeOut ? 1 - t : 1)));
        }

        // numJumps 个高 jumpPower 的弧线，到达终点
        public static Tweener DOLocalJump(this Transform tr, Vector3 endValue, float jumpPower, int numJumps,
                                          float duration, bool snapping = false)
        {
            // snapping is ignored in this stub; in DOTween, true rounds the tweened values to
            // whole numbers.
            return make(tr, () => tr.localPosition, v => tr.localPosition = v, s => endValue, duration,
                        (a, b, t) => lerp(a, b, t)
                                     + new Vector3(0, jumpPower * MathF.Abs(MathF.Sin(MathF.PI * numJumps * t)), 0));
        }

        // Image.color 的 alpha
        public static Tweener DOFade(this Image img, float endValue, float duration)
        {
            return make(img, () => new Vector3(img.color.a, 0, 0),
                        v => { Color c = img.color; c.a = v.x; img.color = c; },
                        s => new Vector3(endValue, 0, 0), duration);
        }

        // complete 为 true 时先完成（含回调），否则只停下
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTweenUpdater.each(target, t => { if (complete) t.complete(); else t.m_killed = true; });
        }

        // 放回开始时的值，并停住
        public static int DORewind(this Component target, bool includeDelay = true)
        {
            // includeDelay is ignored here, so the delay always runs again. As in DOTween the
            // tween is left paused, but this stub has no call that resumes it.
            return DOTweenUpdater.each(target, t => t.rewind());
        }

        public static int DOPause(this Component target)
        {
            // Nothing in this stub clears m_paused (there is no DOPlay), so a paused tween stays
            // still until it is killed.
            return DOTweenUpdater.each(target, t => t.m_paused = true);
        }
    }
}
