// Stand-in for the Unity engine: MonoBehaviour, its messages (found by reflection) and life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mEnabledCalled;   // OnEnable ran and OnDisable has not since
        internal bool mStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // A name with no such method throws here, unlike Unity, which logs an error and starts
            // nothing.
            var routine = (IEnumerator)LifeCycle.FindMethod(GetType(), methodName).Invoke(this, null);
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(this, c => c == routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.Stop(this, c => c.mRoot == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.Stop(this, c => c.mMethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutines.Stop(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddTimer(this, methodName, time);
        }
    }

    /// <summary>
    /// Unity's ordering: Awake once the object is first active, OnEnable/OnDisable as the behaviour
    /// becomes (in)active, Start before the first Update. Objects not in the scene get none of these.
    /// </summary>
    internal static class LifeCycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> sToStart = new List<MonoBehaviour>();

        /// <summary>An instance method of the type or a base (any visibility), most derived first.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (sMethods)
            {
                if (!sMethods.TryGetValue((type, name), out MethodInfo found))
                {
                    for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(m => m.Name == name && !m.IsGenericMethodDefinition)
                            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                    }
                    sMethods[(type, name)] = found;
                }
                return found;
            }
        }

        /// <summary>Sends a message if the behaviour has it; exceptions are logged as Unity does.</summary>
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null || m.GetParameters().Length != args.Length)
            {
                return null;
            }
            try
            {
                return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static void Register(MonoBehaviour mb)
        {
            sBehaviours.Add(mb);
            Refresh(mb);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (MonoBehaviour mb in go.mComponents.OfType<MonoBehaviour>().ToArray())
            {
                Refresh(mb);
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (mb.mDestroyed || go.mIsAsset)
            {
                return;
            }
            if (go.activeInHierarchy && !mb.mAwoken)
            {
                mb.mAwoken = true;
                Send(mb, "Awake");
            }
            bool active = go.activeInHierarchy && !mb.mDestroyed;
            if (active && mb.enabled && !mb.mEnabledCalled)
            {
                mb.mEnabledCalled = true;
                if (!mb.mStarted && !sToStart.Contains(mb))
                {
                    sToStart.Add(mb);
                }
                Send(mb, "OnEnable");
            }
            else if (!(active && mb.enabled) && mb.mEnabledCalled)
            {
                mb.mEnabledCalled = false;
                Send(mb, "OnDisable");
            }
            if (!active)
            {
                Coroutines.Stop(mb, c => true);
            }
        }

        /// <summary>Start for every behaviour enabled since the last call, in the order they were enabled.</summary>
        internal static void RunStarts()
        {
            while (sToStart.Count > 0)
            {
                MonoBehaviour[] batch = sToStart.ToArray();
                sToStart.Clear();
                foreach (MonoBehaviour mb in batch.Where(b => b.mEnabledCalled && !b.mStarted && !b.mDestroyed))
                {
                    mb.mStarted = true;
                    if (Send(mb, "Start") is IEnumerator routine)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        /// <summary>Calls Update or LateUpdate on the started, enabled behaviours.</summary>
        internal static void Broadcast(string message)
        {
            int count = sBehaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = sBehaviours[i];
                if (mb.mStarted && mb.mEnabledCalled && !mb.mDestroyed)
                {
                    Send(mb, message);
                }
            }
        }

        /// <summary>OnDisable then OnDestroy; the behaviour leaves every list.</summary>
        internal static void Destroy(MonoBehaviour mb)
        {
            if (mb.mEnabledCalled)
            {
                mb.mEnabledCalled = false;
                Send(mb, "OnDisable");
            }
            Coroutines.Stop(mb, c => true);
            EngineLoop.CancelTimers(mb);
            if (mb.mAwoken)
            {
                Send(mb, "OnDestroy");
            }
        }

        internal static void Compact()
        {
            sBehaviours.RemoveAll(b => b.mDestroyed);
            sToStart.RemoveAll(b => b.mDestroyed);
        }

        internal static void Clear()
        {
            sBehaviours.Clear();
            sToStart.Clear();
        }
    }
}
