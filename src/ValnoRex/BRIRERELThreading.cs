/*
 * Lets any thread hand work to Unity's main thread. Initialize must run on the main thread: it
 * records that thread's id and starts DispatchRunloop on LogicRoot's coroutines.
 * DispatchOnMainThread runs an action at once on that thread and queues it otherwise, and the
 * runloop drains the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace ValnoRex
{
    public class BRIRERELThreading
    {
        private static readonly Queue<Action> s_executionQueue = new Queue<Action>();
        private static bool s_isInit = false;
        private static int s_mainThreadId = 0;

        public static void Initialize()
        {
            if (s_isInit)
            {
                return;
            }
            s_isInit = true;
            s_mainThreadId = Thread.CurrentThread.ManagedThreadId;
            LOGIC.LogicRoot.Instance.StartCoroutine(DispatchRunloop());
        }


        public static void DispatchOnMainThread(Action action)
        {
            // Before Initialize the stored id is 0, which no managed thread has, so every call is
            // queued until the runloop starts.
            if (s_mainThreadId != Thread.CurrentThread.ManagedThreadId)
            {
                Enqueue(action);
                return;
            }
            action();
        }

        

        private static void Enqueue(Action action)
        {
            lock (s_executionQueue)
            {
                s_executionQueue.Enqueue(action);
            }
        }

        private static IEnumerator DispatchRunloop()
        {
            while (true)
            {
                if (s_executionQueue.Count > 0)
                {
                    Queue<Action> executiondQueue = null;
                    lock (s_executionQueue)
                    {
                        // The queue is copied and cleared under the lock and run outside it, so
                        // actions may enqueue more work without blocking; that work runs on a
                        // later pass.
                        executiondQueue = new Queue<Action>(s_executionQueue);
                        s_executionQueue.Clear();
                    }

                    while (executiondQueue.Count > 0)
                    {
                        // An exception here is logged, and later actions still run.
                        try
                        {
                            executiondQueue.Dequeue()();
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.LogException(e);
                        }
                    }
                    yield return true;
                }
                else
                {
                    // An empty queue is polled every 20 ms; after a batch, the loop checks again
                    // on the next frame.
                    yield return new UnityEngine.WaitForSeconds(0.02f);
                }
            }
        } 
    }
}
