// Stand-in for the robot: its lab side (programs uploaded, run, stopped and deleted, skill slots, the
// gimbal's reset to centre) and the desktop handing the app program files to open.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace RobotStandIn
{
    public static partial class Robot
    {
        private const string UploadScratchKey = "BRIRERELRobomasterSystemUploadScratch";
        private const string ScratchCallbackKey = "BRIRERELRobomasterSystemScratchCallback";
        private const string ControlScratchKey = "BRIRERELRobomasterSystemControlScratch";
        private const string ScratchStateKey = "BRIRERELRobomasterSystemScratchState";
        private const string UninstallSkillKey = "BRIRERELRobomasterSystemUninstallScratchSkill";
        private const string GimbalResetKey = "BRIRERELGimbalResetPosition";
        private const string GimbalResetStateKey = "BRIRERELGimbalResetPositionState";
        private const string GimbalAttitudeKey = "BRIRERELGimbalAttitude";

        /// <summary>The native function by which the desktop hands the app the files to open.</summary>
        private const uint OpenFileDialogFunction = 24;

        // BRIRERELScratchResult, BRIRERELScratchState and BRIRERELControlScratchType numbers.
        private const int ScratchSuccess = 0;
        private const int ScratchInstallSkillSucceed = 3;
        private const int ScratchIdle = 0;
        private const int ScratchExecuting = 2;
        private const int ControlStart = 2;
        private const int ControlStop = 3;
        private const int ControlDelete = 6;

        /// <summary>Programs on the robot: guid → sign.</summary>
        private static readonly Dictionary<string, string> sPrograms = new Dictionary<string, string>();
        private static readonly Dictionary<int, string> sSkillSlots = new Dictionary<int, string>();
        private static readonly Queue<Action> sLabSteps = new Queue<Action>();
        private static bool sLabTicking;

        /// <summary>The guid of each program installed in a skill slot, by slot.</summary>
        public static IReadOnlyDictionary<int, string> SkillSlots
        {
            get { lock (sSync) { return new Dictionary<int, string>(sSkillSlots); } }
        }

        public static bool HasProgram(string guid)
        {
            lock (sSync)
            {
                return sPrograms.ContainsKey(guid);
            }
        }

        /// <summary>
        /// The desktop hands the app files to open (as its file dialog does): one message a path, then
        /// "Succeeded".
        /// </summary>
        public static void OpenFiles(params string[] paths)
        {
            foreach (string path in paths)
            {
                SendToApp(RobotEventType.NativeFunctions, OpenFileDialogFunction, path);
            }
            SendToApp(RobotEventType.NativeFunctions, OpenFileDialogFunction, "Succeeded");
        }

        static partial void AttachLab()
        {
            lock (sSync)
            {
                sPrograms.Clear();
                sSkillSlots.Clear();
            }
            lock (sLabSteps)
            {
                sLabSteps.Clear();
            }
            OnEvent(RobotEventType.SetValue, OnLabSetValue);
            OnAction(ControlScratchKey, OnControlScratch);
            OnAction(UninstallSkillKey, OnUninstallSkill);
            OnAction(GimbalResetKey, json =>
            {
                QueueLabStep(() => Report(GimbalResetStateKey, "1"));
                QueueLabStep(() =>
                {
                    Set(GimbalAttitudeKey, "{\"pitch\":0,\"yaw\":0,\"roll\":0,\"yawOpposite\":0,\"pitchSpeed\":0,\"yawSpeed\":0,\"rollSpeed\":0}");
                    Report(GimbalResetStateKey, "0");
                });
                return RobotError.None;
            });
            if (!sLabTicking)
            {
                sLabTicking = true;
                EngineLoop.OnFrame += StepLab;
            }
        }

        /// <summary>
        /// An upload (SkillIndex -1: the program only, else into that skill slot): the robot keeps the
        /// program and reports the result on the next frame. The robot's own handling answers the
        /// command.
        /// </summary>
        private static bool OnLabSetValue(BridgeEvent e)
        {
            RobotKey key = FindKey(UploadScratchKey);
            if (key == null || e.SubType != key.Id || !IsConnected || string.IsNullOrEmpty(e.Text))
            {
                return false;
            }
            JObject upload = JObject.Parse(e.Text);
            string guid = (string)upload["guid"];
            int slot = (int?)upload["SkillIndex"] ?? -1;
            QueueLabStep(() =>
            {
                lock (sSync)
                {
                    sPrograms[guid] = (string)upload["sign"];
                    if (slot >= 0)
                    {
                        sSkillSlots[slot] = guid;
                    }
                }
                int result = slot >= 0 ? ScratchInstallSkillSucceed : ScratchSuccess;
                Report(ScratchCallbackKey, new JObject { ["key"] = guid, ["resultCode"] = result }.ToString());
            });
            return false;
        }

        private static int OnControlScratch(string json)
        {
            JObject control = JObject.Parse(json);
            string guid = (string)control["guid"];
            switch ((int)control["type"])
            {
                case ControlStart:
                    if (!HasProgram(guid))
                    {
                        return RobotError.Rejected;
                    }
                    QueueLabStep(() => Set(ScratchStateKey, ScratchStateJson(ScratchExecuting, guid)));
                    break;
                case ControlStop:
                    QueueLabStep(() => Set(ScratchStateKey, ScratchStateJson(ScratchIdle, guid)));
                    break;
                case ControlDelete:
                    lock (sSync)
                    {
                        sPrograms.Remove(guid);
                        foreach (KeyValuePair<int, string> slot in new List<KeyValuePair<int, string>>(sSkillSlots))
                        {
                            if (slot.Value == guid)
                            {
                                sSkillSlots.Remove(slot.Key);
                            }
                        }
                    }
                    break;
            }
            return RobotError.None;
        }

        private static int OnUninstallSkill(string json)
        {
            int slot = ActionNumber(json);
            lock (sSync)
            {
                sSkillSlots.Remove(slot);
            }
            return RobotError.None;
        }

        private static string ScratchStateJson(int state, string guid)
        {
            return new JObject
            {
                ["state"] = state,
                ["key"] = guid,
                ["blockId"] = "",
                ["variables"] = new JArray(),
                ["lists"] = new JArray(),
                ["blockExecuteState"] = 0,
            }.ToString();
        }

        /// <summary>A report pushes each time, also when it is the same as the one before.</summary>
        private static void Report(string keyName, string json)
        {
            lock (sSync)
            {
                sValues.Remove(keyName);
            }
            Set(keyName, json);
        }

        private static void QueueLabStep(Action step)
        {
            lock (sLabSteps)
            {
                sLabSteps.Enqueue(step);
            }
        }

        private static void StepLab()
        {
            Action step = null;
            lock (sLabSteps)
            {
                if (sLabSteps.Count > 0)
                {
                    step = sLabSteps.Dequeue();
                }
            }
            if (step != null)
            {
                step();
            }
        }
    }
}
