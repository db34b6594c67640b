// Stand-in for the Unity engine: coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> mPredicate;

        public WaitUntil(Func<bool> predicate)
        {
            mPredicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !mPredicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> mPredicate;

        public WaitWhile(Func<bool> predicate)
        {
            mPredicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return mPredicate(); }
        }
    }

    /// <summary>An asynchronous job a coroutine can wait for; derived classes report when it is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool mDone;

        public virtual bool isDone
        {
            get { return mDone; }
        }

        public virtual float progress
        {
            // Progress jumps from 0 to 1 here; a Unity AsyncOperation reports fractions in between
            // while it works.
            get { return isDone ? 1f : 0f; }
        }

        /// <summary>Marks the operation done.</summary>
        protected internal void SetDone()
        {
            mDone = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
            // Done as soon as it is made, so a coroutine yielding it goes on in the next frame; a
            // Unity Resources.LoadAsync request may take several frames.
            SetDone();
        }

        public Object asset { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoot;
        internal string mMethodName;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWait;
        internal int mWaitFrame;      // frame the current wait began in (or the last one, between frames)
        internal float mWaitUntil;    // for WaitForSeconds
        internal int mWaitPass;       // end-of-frame passes already begun when the wait began
        internal bool mDone;
    }

    /// <summary>Runs coroutines: the first step at StartCoroutine, later steps in the frame's passes.</summary>
    internal static class Coroutines
    {
        internal enum Pass
        {
            Update,
            EndOfFrame,
        }

        private static readonly List<Coroutine> sRunning = new List<Coroutine>();
        private static int sEndPasses;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine could not be started: the routine is null");
                return null;
            }
            if (!owner.gameObject.activeInHierarchy || owner.mDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { mOwner = owner, mRoot = routine, mMethodName = methodName };
            co.mStack.Push(routine);
            sRunning.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in sRunning.Where(c => c.mOwner == owner && !c.mDone && which(c)).ToArray())
            {
                co.mDone = true;
            }
        }

        /// <summary>Moves the routine on until it waits or ends; a yielded IEnumerator runs nested.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.mDone)
            {
                IEnumerator top = co.mStack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.mDone = true;
                    return;
                }
                if (co.mDone)
                {
                    return;
                }
                if (!more)
                {
                    co.mStack.Pop();
                    if (co.mStack.Count == 0)
                    {
                        Finish(co);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.mStack.Push(nested);
                    continue;
                }
                co.mWait = y;
                co.mWaitFrame = EngineLoop.CurrentFrame;
                co.mWaitUntil = y is WaitForSeconds w ? Time.time + w.mSeconds : 0f;
                co.mWaitPass = sEndPasses;
                return;
            }
        }

        /// <summary>Ends the coroutine; the ones waiting for it go on at once, as in Unity.</summary>
        private static void Finish(Coroutine co)
        {
            co.mDone = true;
            foreach (Coroutine waiting in sRunning.Where(c => c.mWait == co && !c.mDone).ToArray())
            {
                Advance(waiting);
            }
        }

        /// <summary>End-of-frame waits resume in the next end-of-frame pass; the others from the next frame on.</summary>
        private static bool Ready(Coroutine co, Pass pass)
        {
            if (co.mWait is WaitForEndOfFrame)
            {
                return pass == Pass.EndOfFrame && sEndPasses > co.mWaitPass;
            }
            if (pass != Pass.Update || Time.frameCount <= co.mWaitFrame)
            {
                return false;
            }
            switch (co.mWait)
            {
                case Coroutine other:
                    return other.mDone;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                default:
                    return Time.time >= co.mWaitUntil;
            }
        }

        internal static void Run(Pass pass)
        {
            if (pass == Pass.EndOfFrame)
            {
                sEndPasses++;
            }
            foreach (Coroutine co in sRunning.ToArray())
            {
                if (!co.mDone && Ready(co, pass))
                {
                    Advance(co);
                }
            }
            sRunning.RemoveAll(c => c.mDone);
        }

        internal static void Clear()
        {
            foreach (Coroutine co in sRunning)
            {
                co.mDone = true;
            }
            sRunning.Clear();
        }
    }
}
