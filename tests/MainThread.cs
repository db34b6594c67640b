using System;
using System.Collections.Concurrent;
using System.IO;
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
            // A fresh data folder per run: the app writes its settings beside its shipped data.
            string data = Path.Combine(Path.GetTempPath(), "robot-app-tests-" + Environment.ProcessId);
            string shipped = Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "StreamingAssets");
            CopyFolder(shipped, Path.Combine(data, "app", "Resources", "Data", "StreamingAssets"));
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(data, "app"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(data, "persistent"));
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => Directory.Delete(data, true);
            // The maker's server stand-ins, on a free port, before the app starts (it fetches at start).
            Environment.SetEnvironmentVariable("ROBOT_SERVER_URL", ServerStandIn.Servers.Start(0));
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

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string folder in Directory.GetDirectories(from))
            {
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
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
