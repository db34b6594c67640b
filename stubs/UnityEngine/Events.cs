// Stand-in for the Unity engine: UnityEvent and UnityAction (runtime and persistent listeners).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Persistent listeners are the ones a prefab wires up (target object + method); they survive
    /// RemoveAllListeners and are copied by Instantiate. Runtime listeners are delegates.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private struct PersistentCall
        {
            public Object Target;
            public MethodInfo Method;
            public object[] Arguments;
        }

        private readonly List<PersistentCall> mPersistent = new List<PersistentCall>();
        private readonly List<Delegate> mRuntime = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return mPersistent.Count;
        }

        public void RemoveAllListeners()
        {
            mRuntime.Clear();
        }

        internal void AddPersistentListener(Object target, MethodInfo method, object[] arguments = null)
        {
            mPersistent.Add(new PersistentCall { Target = target, Method = method, Arguments = arguments });
        }

        /// <summary>A fresh event of the same type with the persistent listeners re-targeted by map.</summary>
        internal UnityEventBase CloneFor(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in mPersistent)
            {
                copy.AddPersistentListener(map(call.Target), call.Method, call.Arguments);
            }
            return copy;
        }

        protected void AddDelegate(Delegate d)
        {
            if (d != null)
            {
                mRuntime.Add(d);
            }
        }

        protected void RemoveDelegate(Delegate d)
        {
            // Only the first matching delegate is removed here. Unity's RemoveListener takes out
            // every runtime listener with the same target and method.
            int i = mRuntime.IndexOf(d);
            if (i >= 0)
            {
                mRuntime.RemoveAt(i);
            }
        }

        protected Delegate[] Listeners()
        {
            return mRuntime.ToArray();
        }

        /// <summary>
        /// Calls the persistent listeners; a method without parameters is called without the arguments,
        /// one with a static argument with that argument.
        /// </summary>
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in mPersistent.ToArray())
            {
                if (call.Target != null)
                {
                    object[] callArgs = call.Method.GetParameters().Length == 0 ? null : call.Arguments ?? args;
                    call.Method.Invoke(call.Target, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in Listeners())
            {
                a();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in Listeners())
            {
                a(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (UnityAction<T0, T1> a in Listeners())
            {
                a(arg0, arg1);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent(arg0, arg1, arg2);
            foreach (UnityAction<T0, T1, T2> a in Listeners())
            {
                a(arg0, arg1, arg2);
            }
        }
    }
}
