// Stands in for the Unity engine: the frame loop (the host calls Step), simulated Time, and Reset for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class StandInEngine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // One frame: time, input, Start, Update, coroutines, LateUpdate, triggers, end of frame, destroys.
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour mb = s_PendingStart[0];
                s_PendingStart.RemoveAt(0);
                mb.m_StartQueued = false;
                if (mb.m_Destroyed || !mb.m_Live || mb.m_Started) continue;
                mb.m_Started = true;
                Message(mb, "Start");
            }
            Each("Update");
            Resume(false);
            Each("LateUpdate");
            // Triggers are checked once per Step, after LateUpdate. Unity sends trigger messages
            // from its fixed-timestep physics step before Update, which may run several times or
            // not at all in a frame.
            Physics.CheckTriggers();
            Resume(true);
            for (int i = 0; i < s_Destroys.Count; i++)
                if (s_Destroys[i].Value <= Time.time)
                {
                    Object o = s_Destroys[i].Key;
                    s_Destroys.RemoveAt(i--);
                    DestroyNow(o);
                }
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) Message(mb, message);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.Ready(endOfFrame)) c.Advance();
        }

        // Drops every object without messages (tests start each game afresh).
        public static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
        }

        // Sends a message to every active root object and its children.
        public static void SendToActiveObjects(string message, object value)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null && go.activeSelf)
                    go.Broadcast(message, value);
        }

        internal static void Register(GameObject go)
        {
            go.m_Registered = true;
            s_Objects.Add(go);
        }
        internal static bool IsRegistered(GameObject go) { return go.m_Registered && !go.m_Destroyed; }

        internal static void QueueDestroy(Object obj, float time)
        {
            if (!s_Destroys.Exists(p => ReferenceEquals(p.Key, obj))) s_Destroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                go.Activate(false);
                Kill(go);
                Transform t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                c.SetLive(false);
                if (c is MonoBehaviour mb && mb.m_Awoken) Message(mb, "OnDestroy");
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Message(mb, "OnDestroy");
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            foreach (Transform child in go.transform.m_Children.ToArray()) Kill(child.gameObject);
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (!s_Methods.TryGetValue(type, out var methods)) s_Methods[type] = methods = new Dictionary<string, MethodInfo>();
            if (methods.TryGetValue(name, out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[name] = m;
        }

        internal static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m != null) Call(mb, m, null);
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(mb, args) is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Here this is the simulated unscaled time summed over Step calls. Unity reads the real
        /// clock instead, which also moves between frames and while the game is paused.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = Mathf.Max(0f, value); }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * s_TimeScale;
            time += deltaTime;
        }
    }
}
