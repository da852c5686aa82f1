// Stands in for the Unity engine: MonoBehaviour (messages, coroutines) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_StartQueued;
        [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        internal override void Awaken()
        {
            if (m_Awoken) return;
            m_Awoken = true;
            StandInEngine.s_Behaviours.Add(this);
            StandInEngine.Message(this, "Awake");
        }
        internal override void SetLive(bool active)
        {
            base.SetLive(active);
            if (!active) StopAllCoroutines();
        }
        internal override void LiveChanged(bool live)
        {
            if (live && !m_Started && !m_StartQueued)
            {
                m_StartQueued = true;
                StandInEngine.s_PendingStart.Add(this);
            }
            StandInEngine.Message(this, live ? "OnEnable" : "OnDisable");
        }


        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name != methodName || n > 1 || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
                    return Begin((IEnumerator)m.Invoke(this, n == 0 ? null : new[] { value }), methodName);
                }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (m_Destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = this, m_Routine = routine, m_Name = methodName };
            m_Coroutines.Add(c);
            StandInEngine.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(string methodName) { Stop(c => c.m_Name == methodName); }
        public void StopCoroutine(IEnumerator routine) { Stop(c => c.m_Routine == routine); }
        public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
        public void StopAllCoroutines() { Stop(c => true); }
        void Stop(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (which(c)) c.Finish();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // Done from the frame after it was made (a load or unload that takes one frame).
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unlike Unity's AsyncOperation, this one has no progress, priority, allowSceneActivation
        /// or completed event, and it counts as done one frame after it is created, whatever the
        /// load or unload involves.
        /// </summary>
        readonly int m_DoneFrame = Time.frameCount + 1;
        public bool isDone { get { return Time.frameCount >= m_DoneFrame; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;
        internal bool m_Done;
        object m_Wait;
        int m_WaitFrame;
        float m_ResumeAt;

        internal Coroutine() { }

        internal void Finish()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        // Runs the routine to its next yield and notes what it waits for.
        internal void Advance()
        {
            bool more;
            try { more = m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (m_Done) return;
            if (!more) { Finish(); return; }
            object wait = m_Routine.Current;
            if (wait is IEnumerator nested) wait = m_Owner.StartCoroutine(nested);
            m_Wait = wait;
            m_WaitFrame = Time.frameCount;
            if (wait is WaitForSeconds w) m_ResumeAt = Time.time + w.m_Seconds;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_Done) return false;
            if (m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= m_WaitFrame) return false;
            if (m_Wait is WaitForSeconds) return Time.time >= m_ResumeAt;
            if (m_Wait is Coroutine c) return c.m_Done;
            if (m_Wait is AsyncOperation op) return op.isDone;
            return true;
        }
    }
}
