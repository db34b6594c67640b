/*
 * Lets code register handlers under an enum id and fire them all with SendEvent. One lock guards
 * the table. Register and Unregister keep a list for each id and drop the id once its list is
 * empty. SendEvent calls a copy of the list outside the lock and checks that each handler is still
 * registered before calling it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base.TOOL
{
    /// <summary>
    /// A table of handlers keyed by enum value. The key is the boxed enum, so two enums with the
    /// same number stay apart. A handler is held once per key.
    /// </summary>
    public class BaseEventMachine
    {
        public delegate void OnEvent(params object[] args);

        private readonly Dictionary<Enum, List<OnEvent>> mHandlers = new Dictionary<Enum, List<OnEvent>>();
        private readonly object mLock = new object();

        public void Register(Enum id, OnEvent handler)
        {
            if (id == null || handler == null)
            {
                return;
            }
            lock (mLock)
            {
                List<OnEvent> list;
                if (!mHandlers.TryGetValue(id, out list))
                {
                    list = new List<OnEvent>();
                    mHandlers.Add(id, list);
                }
                // Delegates compare by method and target, so registering the same method of the
                // same object again does nothing.
                if (!list.Contains(handler))
                {
                    list.Add(handler);
                }
            }
        }

        public void Unregister(Enum id, OnEvent handler)
        {
            if (id == null || handler == null)
            {
                return;
            }
            lock (mLock)
            {
                List<OnEvent> list;
                if (mHandlers.TryGetValue(id, out list))
                {
                    list.Remove(handler);
                    if (list.Count == 0)
                    {
                        // An id with no handlers leaves the table, so SendEvent returns early for
                        // it.
                        mHandlers.Remove(id);
                    }
                }
            }
        }

        public void SendEvent(Enum id, params object[] args)
        {
            if (id == null)
            {
                return;
            }
            OnEvent[] snapshot;
            lock (mLock)
            {
                List<OnEvent> list;
                if (!mHandlers.TryGetValue(id, out list))
                {
                    return;
                }
                // Handlers run on a copy outside the lock, so they can register or unregister
                // freely; a handler added during this dispatch waits for the next one.
                snapshot = list.ToArray();
            }
            for (int i = 0; i < snapshot.Length; i++)
            {
                // A handler removed by an earlier one in this dispatch is skipped.
                if (!IsRegistered(id, snapshot[i]))
                {
                    continue;
                }
                try
                {
                    snapshot[i](args);
                }
                catch (Exception e)
                {
                    // A throwing handler is logged, and the rest still run.
                    Debug.LogException(e);
                }
            }
        }

        private bool IsRegistered(Enum id, OnEvent handler)
        {
            lock (mLock)
            {
                List<OnEvent> list;
                return mHandlers.TryGetValue(id, out list) && list.Contains(handler);
            }
        }
    }
}
