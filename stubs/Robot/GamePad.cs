// Stand-in for the robot: its game pad (connection, battery warning, buttons) and its calibrations
// (the chassis IMU side by side, then the gimbal auto calibration), reported as key pushes over frames.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace RobotStandIn
{
    public static partial class Robot
    {
        /// <summary>Game-pad battery percent under which the game pad raises its low-battery warning.</summary>
        public const int GamePadLowBatteryMark = 20;

        /// <summary>The calibration steps, in the order the robot runs them.</summary>
        public static readonly string[] CalibrationSteps = { "Horizontal", "Front", "Left", "Back", "Right", "Gimbal" };

        private const string GamePadConnectionKey = "BRIRERELRobomasterGamePadConnection";
        private const string GamePadBatteryPercentKey = "BRIRERELRobomasterGamePadBatteryPercent";
        private const string GamePadBatteryWarningKey = "BRIRERELRobomasterGamePadBatteryWarning";
        private const string ImuStartKey = "BRIRERELRobomasterMainControllerStartIMUCalibration";
        private const string ImuStopKey = "BRIRERELRobomasterMainControllerStopIMUCalibration";
        private const string ImuStateKey = "BRIRERELRobomasterMainControllerIMUCalibrationState";
        private const string ImuSideKey = "BRIRERELRobomasterMainControllerIMUCalibrationCurrSide";
        private const string ImuProgressKey = "BRIRERELRobomasterMainControllerIMUCalibrationProgress";
        private const string ImuFailCodeKey = "BRIRERELRobomasterMainControllerIMUCalibrationFailCode";
        private const string ImuFinishFlagKey = "BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag";
        private const string GimbalStartKey = "BRIRERELGimbalAutoCalibrate";
        private const string GimbalStatusKey = "BRIRERELGimbalCalibrationStatus";
        private const string GimbalProgressKey = "BRIRERELGimbalCalibrationProgress";

        // IMU calibration state: waiting, in progress, finished, failed.
        private const int ImuWait = 0;
        private const int ImuInProgress = 3;
        private const int ImuFinish = 0x51;
        private const int ImuFail = 0xff;

        // Gimbal calibration status: idle, in progress, finished, failed.
        private const int GimbalIdle = 0;
        private const int GimbalInProgress = 1;
        private const int GimbalFinish = 2;
        private const int GimbalFailed = 3;

        /// <summary>Seconds a side takes to calibrate, and to be turned to the next side.</summary>
        private const float SideSeconds = 1f;

        /// <summary>The side the robot reports lying on (curr_side) for each chassis step.</summary>
        private static readonly int[] sSideOf = { 1, 2, 4, 8, 16 };
        /// <summary>The finish flag's bit for each chassis step: front 1, back 2, right 4, left 8, level 16.</summary>
        private static readonly int[] sDoneBitOf = { 16, 1, 8, 2, 4 };

        /// <summary>What is left to do: frames to wait, then the step.</summary>
        private static readonly Queue<KeyValuePair<int, Action>> sCalibration = new Queue<KeyValuePair<int, Action>>();
        private static int sCalibrationFrames;
        private static int sFinishFlag;
        private static string sBrokenStep;
        private static bool sBrokenStepHangs;
        private static bool sGamePadBatteryLow;
        private static bool sGamePadFrameHooked;

        static partial void AttachGamePad()
        {
            lock (sSync)
            {
                sCalibration.Clear();
                sCalibrationFrames = 0;
                sBrokenStep = null;
                sGamePadBatteryLow = false;
                if (!sGamePadFrameHooked)
                {
                    EngineLoop.OnFrame += OnGamePadFrame;
                    sGamePadFrameHooked = true;
                }
            }
            OnAction(ImuStartKey, OnImuCalibrationStart);
            OnAction(ImuStopKey, OnImuCalibrationStop);
            OnAction(GimbalStartKey, OnGimbalCalibrationStart);
        }

        /// <summary>
        /// A test's hook: the calibration step (one of CalibrationSteps) that fails, or with
        /// neverFinishes that never reports an end. Null: every step passes. Robot.Reset clears it.
        /// </summary>
        public static void BreakCalibration(string step, bool neverFinishes)
        {
            if (step != null && Array.IndexOf(CalibrationSteps, step) < 0)
            {
                throw new ArgumentException("No calibration step " + step, "step");
            }
            lock (sSync)
            {
                sBrokenStep = step;
                sBrokenStepHangs = neverFinishes;
            }
        }

        private static int OnImuCalibrationStart(string value)
        {
            Set(ImuStateKey, "{\"status\":" + ImuWait + "}");
            Set(ImuSideKey, "{\"curr_side\":" + sSideOf[0] + "}");
            Set(ImuProgressKey, "0");
            Set(ImuFailCodeKey, "0");
            Set(ImuFinishFlagKey, "0");
            Set(GimbalStatusKey, "{\"status\":" + GimbalIdle + "}");
            Set(GimbalProgressKey, "0");
            lock (sSync)
            {
                sCalibration.Clear();
                sCalibrationFrames = 0;
                sFinishFlag = 0;
                // Keep still: the IMU settles.
                for (int progress = 10; progress <= 100; progress += 10)
                {
                    int reported = progress;
                    Then(0.2f, () => Set(ImuProgressKey, reported.ToString()));
                }
                Then(0f, () => Set(ImuStateKey, "{\"status\":" + ImuInProgress + "}"));
                for (int i = 0; i < sDoneBitOf.Length; i++)
                {
                    int step = i;
                    if (step > 0)
                    {
                        // The robot is turned onto its next side.
                        Then(SideSeconds, () => Set(ImuSideKey, "{\"curr_side\":" + sSideOf[step] + "}"));
                    }
                    if (Broken(CalibrationSteps[step]))
                    {
                        if (!sBrokenStepHangs)
                        {
                            Then(SideSeconds, () => Set(ImuStateKey, "{\"status\":" + ImuFail + "}"));
                        }
                        return RobotError.None;
                    }
                    Then(SideSeconds, () =>
                    {
                        sFinishFlag |= sDoneBitOf[step];
                        Set(ImuFinishFlagKey, sFinishFlag.ToString());
                    });
                }
                Then(SideSeconds, () => Set(ImuStateKey, "{\"status\":" + ImuFinish + "}"));
                // Back on its wheels for the gimbal.
                Then(SideSeconds, () => Set(ImuSideKey, "{\"curr_side\":" + sSideOf[0] + "}"));
            }
            return RobotError.None;
        }

        private static int OnImuCalibrationStop(string value)
        {
            lock (sSync)
            {
                sCalibration.Clear();
            }
            return RobotError.None;
        }

        private static int OnGimbalCalibrationStart(string value)
        {
            lock (sSync)
            {
                sCalibration.Clear();
                sCalibrationFrames = 0;
                bool broken = Broken("Gimbal");
                Then(0f, () => Set(GimbalStatusKey, "{\"status\":" + GimbalInProgress + "}"));
                if (broken && sBrokenStepHangs)
                {
                    // The motors do not turn: no progress, no end.
                    return RobotError.None;
                }
                for (int progress = 10; progress <= (broken ? 50 : 100); progress += 10)
                {
                    int reported = progress;
                    Then(0.5f, () => Set(GimbalProgressKey, reported.ToString()));
                }
                int end = broken ? GimbalFailed : GimbalFinish;
                Then(0.5f, () => Set(GimbalStatusKey, "{\"status\":" + end + "}"));
            }
            return RobotError.None;
        }

        private static bool Broken(string step)
        {
            return sBrokenStep == step;
        }

        private static void Then(float seconds, Action step)
        {
            sCalibration.Enqueue(new KeyValuePair<int, Action>((int)Math.Round(seconds / EngineLoop.FrameTime), step));
        }

        private static void OnGamePadFrame()
        {
            UpdateGamePadBatteryWarning();
            lock (sSync)
            {
                if (sCalibration.Count == 0)
                {
                    return;
                }
                sCalibrationFrames++;
            }
            while (true)
            {
                Action step;
                lock (sSync)
                {
                    if (sCalibration.Count == 0 || sCalibrationFrames < sCalibration.Peek().Key)
                    {
                        return;
                    }
                    sCalibrationFrames -= sCalibration.Peek().Key;
                    step = sCalibration.Dequeue().Value;
                }
                step();
            }
        }

        /// <summary>
        /// The game pad warns once each time its battery goes under the mark while it is connected
        /// (the warning is an event: it holds no value between warnings).
        /// </summary>
        private static void UpdateGamePadBatteryWarning()
        {
            lock (sSync)
            {
                JToken connected = SingleValue(GamePadConnectionKey);
                JToken percent = SingleValue(GamePadBatteryPercentKey);
                bool low = connected != null && connected.Type == JTokenType.Boolean && (bool)connected
                    && percent != null && (percent.Type == JTokenType.Integer || percent.Type == JTokenType.Float)
                    && (double)percent < GamePadLowBatteryMark;
                if (low == sGamePadBatteryLow)
                {
                    return;
                }
                sGamePadBatteryLow = low;
                sValues.Remove(GamePadBatteryWarningKey);
            }
            if (sGamePadBatteryLow)
            {
                Set(GamePadBatteryWarningKey, "true");
            }
        }

        /// <summary>A single-value key's plain value, or null.</summary>
        private static JToken SingleValue(string keyName)
        {
            JToken value;
            if (!sValues.TryGetValue(keyName, out value))
            {
                return null;
            }
            return value is JObject ? value["value"] : value;
        }
    }
}
