/*
 * Runs timed actions for the whole app from one shared instance. Adding a clock makes, when
 * needed, a hidden GameObject kept across scene loads; its Update passes the frame time to Tick.
 * Tick adds that time to each clock, removes one-shot clocks that are due, and then runs their
 * actions outside the lock. When that object is destroyed, all clocks are dropped, and the next
 * added clock makes a new object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base.TOOL
{
    /// <summary>
    /// Timers on the engine's frame loop. A clock fires its action once after its time; a loop
    /// clock fires every period until it is destroyed. Creating a clock under a key already in use
    /// replaces that clock.
    /// </summary>
    public class ClockMachine : Singleton<ClockMachine>
    {
        private class Clock
        {
            public string Key;
            public float Period;
            public float Elapsed;
            public bool Loop;
            public Action Callback;
        }

        /// <summary>
        /// The hidden object whose Update drives the clocks. When it goes (e.g. every object is
        /// destroyed), the clocks go with it.
        /// </summary>
        private class ClockDriver : MonoBehaviour
        {
            private void Update()
            {
                It.Tick(Time.deltaTime);
            }

            private void OnDestroy()
            {
                It.OnDriverDestroyed(this);
            }
        }

        // Slack for float sums: 15 frames of 1/30 s make 0.5 s.
        private const float mEpsilon = 0.0001f;

        private readonly List<Clock> mClocks = new List<Clock>();
        private readonly object mLock = new object();
        private ClockDriver mDriver;
        private int mNextID;

        public string CreateClock(float seconds, Action callback)
        {
            return AddClock(null, seconds, callback, false);
        }

        public string CreateClock(string key, float seconds, Action callback)
        {
            return AddClock(key, seconds, callback, false);
        }

        public string CreateLoopClock(string key, float seconds, Action callback)
        {
            return AddClock(key, seconds, callback, true);
        }

        public void DestroyClock(string key)
        {
            if (key == null)
            {
                return;
            }
            lock (mLock)
            {
                mClocks.RemoveAll(c => c.Key == key);
            }
        }

        private string AddClock(string key, float seconds, Action callback, bool loop)
        {
            Clock clock = new Clock();
            lock (mLock)
            {
                if (key == null)
                {
                    // A clock without a key gets a fresh numbered one, which is returned so the
                    // caller can destroy the clock later.
                    key = "Clock#" + (++mNextID);
                }
                else
                {
                    mClocks.RemoveAll(c => c.Key == key);
                }
                clock.Key = key;
                // A negative time counts as zero, so the clock fires on the next frame.
                clock.Period = Mathf.Max(seconds, 0f);
                clock.Loop = loop;
                clock.Callback = callback;
                mClocks.Add(clock);
            }
            // Creating the driver GameObject is engine work, so it is done outside the lock.
            EnsureDriver();
            return key;
        }

        private void EnsureDriver()
        {
            if (mDriver != null)
            {
                return;
            }
            GameObject obj = new GameObject("ClockMachine");
            UnityEngine.Object.DontDestroyOnLoad(obj);
            mDriver = obj.AddComponent<ClockDriver>();
        }

        private void OnDriverDestroyed(ClockDriver driver)
        {
            // Only the current driver clears the clocks; a driver that has already been replaced
            // is ignored.
            if (!ReferenceEquals(driver, mDriver))
            {
                return;
            }
            mDriver = null;
            lock (mLock)
            {
                mClocks.Clear();
            }
        }

        private void Tick(float deltaTime)
        {
            Clock[] clocks;
            lock (mLock)
            {
                clocks = mClocks.ToArray();
            }
            foreach (Clock clock in clocks)
            {
                lock (mLock)
                {
                    // Destroyed or replaced by an earlier action in this frame.
                    if (!mClocks.Contains(clock))
                    {
                        continue;
                    }
                    clock.Elapsed += deltaTime;
                    if (clock.Elapsed + mEpsilon < clock.Period)
                    {
                        continue;
                    }
                    if (clock.Loop)
                    {
                        // The remainder carries over, so a loop does not drift: period 1 and
                        // elapsed 1.02 leave 0.02. A clock fires at most once per frame, so a long
                        // frame leaves the rest for later frames; a zero period fires every frame.
                        clock.Elapsed = clock.Period > 0f ? clock.Elapsed - clock.Period : 0f;
                    }
                    else
                    {
                        // A one-shot clock leaves the list before its action runs, so the action
                        // can start a new clock under the same key without losing it.
                        mClocks.Remove(clock);
                    }
                }
                try
                {
                    if (clock.Callback != null)
                    {
                        // The action runs outside the lock, so it can create or destroy clocks.
                        clock.Callback();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
