using System;
using System.Collections.Concurrent;
using System.Threading;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The engine runs on one thread, as Unity's main thread: every test hands its work to it, and
    /// the app is booted once, as the host does.
    /// </summary>
    public static class MainThread
    {
        private static readonly BlockingCollection<Action> sWork = new BlockingCollection<Action>();
        private static readonly object sBootLock = new object();
        private static bool sBooted;

        static MainThread()
        {
            string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "robot-app-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", System.IO.Path.Combine(data, "persistent"));
            Thread thread = new Thread(() =>
            {
                foreach (Action work in sWork.GetConsumingEnumerable())
                {
                    work();
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                sWork.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new Exception("on the main thread", error);
            }
        }

        /// <summary>
        /// Runs the action on the main thread with the app booted.
        /// </summary>
        public static void InApp(Action action)
        {
            lock (sBootLock)
            {
                if (!sBooted)
                {
                    Run(Program.Boot);
                    sBooted = true;
                }
            }
            Run(action);
        }
    }
}
