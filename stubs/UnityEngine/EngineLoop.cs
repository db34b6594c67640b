// Stand-in for the Unity engine: the frame loop (fixed step), Time, Invoke timers, animation events and deferred Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 30f;

        private sealed class Timer
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public int Frame;
        }

        private static readonly List<GameObject> sSceneObjects = new List<GameObject>();
        private static readonly List<Timer> sTimers = new List<Timer>();
        private static readonly List<Object> sToDestroy = new List<Object>();
        private static readonly List<(Object obj, float due)> sDelayedDestroy = new List<(Object, float)>();

        /// <summary>Raised once per frame, after Update and before LateUpdate.</summary>
        public static event Action OnFrame;

        public static bool QuitRequested { get; set; }

        /// <summary>True while Step runs (input given then counts for the next frame).</summary>
        internal static bool InFrame { get; private set; }

        /// <summary>The frame running, or between frames the one that last ran (so "next frame" is the next Step).</summary>
        internal static int CurrentFrame
        {
            get { return InFrame ? Time.frameCount : Time.frameCount - 1; }
        }

        internal static IEnumerable<GameObject> SceneObjects
        {
            get { return sSceneObjects.Where(g => !g.mDestroyed).ToArray(); }
        }

        /// <summary>The scene's live root objects, in creation order.</summary>
        public static IEnumerable<GameObject> RootObjects
        {
            get { return SceneObjects.Where(g => g.transform.parent == null).ToArray(); }
        }

        internal static void AddSceneObject(GameObject go)
        {
            sSceneObjects.Add(go);
        }

        public static void Step()
        {
            InFrame = true;
            try
            {
                LifeCycle.RunStarts();
                LifeCycle.Broadcast("Update");
                Coroutines.Run(Coroutines.Pass.Update);
                RunTimers();
                Animator.Advance();
                try
                {
                    OnFrame?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                LifeCycle.Broadcast("LateUpdate");
                Coroutines.Run(Coroutines.Pass.EndOfFrame);
                DestroyPending();
            }
            finally
            {
                InFrame = false;
                Time.frameCount++;
                Time.time += FrameTime;
            }
        }

        /// <summary>Whole frames in that time; float noise (0.4 / (1/30) = 12.0000005) is not a frame.</summary>
        private static int Frames(float seconds)
        {
            return Mathf.CeilToInt(seconds / FrameTime - 0.001f);
        }

        public static void Run(float seconds)
        {
            for (int i = Frames(seconds); i > 0; i--)
            {
                Step();
            }
        }

        /// <summary>Steps until done() holds (checked before each frame); false if maxSeconds ran out first.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            for (int i = Frames(maxSeconds); i > 0; i--)
            {
                if (done())
                {
                    return true;
                }
                Step();
            }
            return done();
        }

        /// <summary>Destroys every object and puts the engine back as at start (for tests).</summary>
        public static void Reset()
        {
            Networking.NetworkLoop.Reset();
            foreach (GameObject root in RootObjects)
            {
                DestroyNow(root);
            }
            sSceneObjects.Clear();
            sTimers.Clear();
            sToDestroy.Clear();
            sDelayedDestroy.Clear();
            LifeCycle.Clear();
            Coroutines.Clear();
            Resources.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
            QuitRequested = false;
            Input.Clear();
            PlayerPrefs.Unload();
            Random.InitState(0);
            SceneManagement.SceneManager.Clear();
        }

        internal static void AddTimer(MonoBehaviour owner, string method, float delay)
        {
            sTimers.Add(new Timer { Owner = owner, Method = method, Due = Time.time + delay, Frame = CurrentFrame });
        }

        internal static void CancelTimers(MonoBehaviour owner)
        {
            sTimers.RemoveAll(t => t.Owner == (object)owner);
        }

        private static void RunTimers()
        {
            foreach (Timer t in sTimers.ToArray())
            {
                if (Time.time >= t.Due && Time.frameCount > t.Frame && sTimers.Remove(t))
                {
                    LifeCycle.Send(t.Owner, t.Method);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                sDelayedDestroy.Add((obj, Time.time + delay));
            }
            else if (!sToDestroy.Contains(obj))
            {
                sToDestroy.Add(obj);
            }
        }

        private static void DestroyPending()
        {
            foreach (var d in sDelayedDestroy.Where(d => d.due <= Time.time).ToArray())
            {
                sDelayedDestroy.Remove(d);
                ScheduleDestroy(d.obj, 0f);
            }
            while (sToDestroy.Count > 0)
            {
                Object obj = sToDestroy[0];
                sToDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
            LifeCycle.Compact();
            sSceneObjects.RemoveAll(g => g.mDestroyed);
        }

        /// <summary>
        /// A GameObject goes with its whole hierarchy: OnDisable on every enabled behaviour, then
        /// OnDestroy on every awoken one, then all of it counts as destroyed (== null).
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    GameObject[] all = go.Descendants().ToArray();
                    MonoBehaviour[] behaviours = all.SelectMany(g => g.mComponents.OfType<MonoBehaviour>()).ToArray();
                    foreach (MonoBehaviour mb in behaviours.Where(b => b.mEnabledCalled))
                    {
                        mb.mEnabledCalled = false;
                        LifeCycle.Send(mb, "OnDisable");
                    }
                    foreach (MonoBehaviour mb in behaviours)
                    {
                        LifeCycle.Destroy(mb);
                    }
                    go.transform.mParent?.mChildren.Remove(go.transform);
                    go.transform.mParent = null;
                    foreach (GameObject g in all)
                    {
                        g.mDestroyed = true;
                        g.mComponents.ForEach(c => c.mDestroyed = true);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb1)
                    {
                        LifeCycle.Destroy(mb1);
                    }
                    c.gameObject.mComponents.Remove(c);
                    c.mDestroyed = true;
                    break;
                default:
                    obj.mDestroyed = true;
                    break;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        /// <summary>
        /// Equals time here; in Unity fixedTime advances in fixedDeltaTime steps of the physics
        /// loop.
        /// </summary>
        public static float fixedTime
        {
            get { return time; }
        }

        public static int frameCount { get; internal set; }

        /// <summary>
        /// Fixed at 1/30 s for every frame; in Unity deltaTime follows the real time each frame
        /// took.
        /// </summary>
        public static float deltaTime
        {
            get { return EngineLoop.FrameTime; }
        }

        /// <summary>
        /// Game time here, so it only moves when EngineLoop.Step runs; Unity's counts real seconds
        /// since the application started, whatever timeScale or frame rate.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return time; }
        }
    }
}
