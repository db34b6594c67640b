using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Xunit;

using COMMON;
using Module.GamePadStatus.View;
using RobotStandIn;

namespace Tests
{
    public class GamePadTests
    {
        private static void ClosePopUp()
        {
            GameObject.Find("UIViewRoot/ViewGamePadStatus").GetComponent<ViewGamePadStatus>().OnCloseAnimFinish();
            EngineLoop.Run(0.5f);
        }

        private static string PopUpText(string row)
        {
            GameObject popUp = GameObject.Find("UIViewRoot/ViewGamePadStatus");
            Transform shown = popUp != null ? popUp.transform.Find(row) : null;
            return shown != null && shown.gameObject.activeSelf ? shown.Find("Text").GetComponent<Text>().text : null;
        }

        [Fact]
        public void GamePadConnectShowsThePopUpThenALowBatteryPopUp()
        {
            MainThread.InApp(() =>
            {
                Robot.Attach();
                Robot.Connect();
                // The status system holds its notices for its first 4 seconds.
                EngineLoop.Run(4.1f);

                Robot.Set("BRIRERELRobomasterGamePadConnection", "true");
                EngineLoop.Step();
                Assert.Equal("Gamepad connected", PopUpText("ConnectStatus"));

                Robot.Set("BRIRERELRobomasterGamePadBatteryPercent", (Robot.GamePadLowBatteryMark - 1).ToString());
                EngineLoop.Step();
                ClosePopUp();
                Assert.Equal("Gamepad battery low", PopUpText("LowBattery"));

                ClosePopUp();
                Robot.Set("BRIRERELRobomasterGamePadBatteryPercent", "100");
                Robot.Set("BRIRERELRobomasterGamePadConnection", "false");
                EngineLoop.Step();
                ClosePopUp();
                Assert.Null(GameObject.Find("UIViewRoot/ViewGamePadStatus"));
            });
        }

        [Fact]
        public void GamePadButtonPressIsRelayedOnTheEventBus()
        {
            MainThread.InApp(() =>
            {
                Robot.Attach();
                Robot.Connect();
                List<object> relayed = new List<object>();
                Base.TOOL.BaseEventMachine.OnEvent handler = args => relayed.Add(args[0]);
                EventMachine.Register(CommonEventID.Event_GamePadC1, handler);

                Robot.Set("BRIRERELRobomasterGamePadC1", "true");
                Robot.Set("BRIRERELRobomasterGamePadC1", "false");
                EventMachine.Unregister(CommonEventID.Event_GamePadC1, handler);

                Assert.Equal(new object[] { true, false }, relayed);
            });
        }
    }

    public class CalibrationTests
    {
        private static GameObject View()
        {
            return GameObject.Find("UIViewRoot/ViewGimbalChassisCalibrate");
        }

        /// <summary>The step the view shows (its calibrating or waiting title), or null.</summary>
        private static string ShownStep()
        {
            foreach (string panel in new[] { "Calibratting", "Waitting" })
            {
                Transform shown = View().transform.Find(panel);
                if (shown.gameObject.activeSelf)
                {
                    return shown.Find("InfoTexts/TitleText").GetComponent<Text>().text;
                }
            }
            return null;
        }

        private static GameObject Prompt()
        {
            return GameObject.Find("UIViewRoot/ViewInfoShow");
        }

        /// <summary>
        /// Opens the calibration as Settings → System does, starts it and records each step shown
        /// until the result prompt; returns the steps and the prompt's texts, then closes it.
        /// </summary>
        private static (List<string> steps, string[] result, float gimbalSeconds) Calibrate(float maxSeconds)
        {
            Robot.Attach();
            Robot.Connect();
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_GimbalChassisCalibrate);
            EngineLoop.Step();
            View().transform.Find("Start/StartButton").GetComponent<Button>().onClick.Invoke();

            List<string> steps = new List<string>();
            float gimbalStart = 0f;
            EngineLoop.RunUntil(() =>
            {
                string step = ShownStep();
                if (step != null && (steps.Count == 0 || steps[steps.Count - 1] != step))
                {
                    steps.Add(step);
                    gimbalStart = Time.time;
                }
                return Prompt() != null;
            }, maxSeconds);
            float gimbalSeconds = Time.time - gimbalStart;

            string[] result = Prompt().GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
            Prompt().GetComponentsInChildren<Button>().First().onClick.Invoke();
            EngineLoop.Run(0.5f);
            Assert.Null(View());
            Robot.BreakCalibration(null, false);
            return (steps, result, gimbalSeconds);
        }

        [Fact]
        public void CalibratesTheFiveSidesInOrderThenTheGimbal()
        {
            MainThread.InApp(() =>
            {
                var run = Calibrate(60f);

                Assert.Equal(new[]
                {
                    "Calibrating: Calibrating on a level surface...",
                    "Place the robot on its front",
                    "Calibrating: Calibrating the front...",
                    "Place the robot on its left side",
                    "Calibrating: Calibrating the left side...",
                    "Place the robot on its back",
                    "Calibrating: Calibrating the back...",
                    "Place the robot on its right side",
                    "Calibrating: Calibrating the right side...",
                    "Calibrate the gimbal",
                    "Calibrating: Gimbal",
                }, run.steps);
                Assert.Contains("Calibration Complete", run.result);
            });
        }

        [Fact]
        public void AFailedSideIsReported()
        {
            MainThread.InApp(() =>
            {
                Robot.BreakCalibration("Left", false);
                var run = Calibrate(60f);

                Assert.Equal("Calibrating: Calibrating the left side...", run.steps.Last());
                Assert.Contains("Calibration Failed", run.result);
            });
        }

        [Fact]
        public void AGimbalThatNeverFinishesFailsAfter100Seconds()
        {
            MainThread.InApp(() =>
            {
                Robot.BreakCalibration("Gimbal", true);
                var run = Calibrate(150f);

                Assert.Equal("Calibrating: Gimbal", run.steps.Last());
                Assert.InRange(run.gimbalSeconds, 100f, 102f);
                Assert.Contains("Calibration Failed", run.result);
            });
        }
    }
}
