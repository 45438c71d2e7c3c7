// Part of the stand-in for the Unity engine: MonoBehaviour (Invoke by name, coroutines) and the yield instructions.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        public void Invoke(string methodName, float time) => AddInvoke(methodName, time, 0, false);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => AddInvoke(methodName, time, repeatRate, true);

        void AddInvoke(string methodName, float time, float rate, bool repeat)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Engine.ReportMessage($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called.");
                return;
            }
            Engine.Invokes.Add(new Engine.InvokeCall { owner = this, name = methodName, method = m, due = Engine.Now + time, rate = rate, repeat = repeat });
        }

        public void CancelInvoke() => Engine.Invokes.RemoveAll(i => ReferenceEquals(i.owner, this));

        public void CancelInvoke(string methodName) => Engine.Invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName);

        public bool IsInvoking(string methodName) => Engine.Invokes.Exists(i => ReferenceEquals(i.owner, this) && i.name == methodName);

        // 立即执行到第一个 yield
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Nothing checks that the object is active, so the routine starts anyway, unlike
            // Unity, which refuses on an inactive object and logs an error.
            var c = new Coroutine { owner = this, routine = routine };
            Engine.Coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.Coroutines)
                if (ReferenceEquals(c.owner, this)) c.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int resumeFrame;
        internal Coroutine waitFor;
        internal bool done;
    }
}
