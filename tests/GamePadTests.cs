using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Xunit;

using COMMON;
using RobotStandIn;

namespace Tests
{
    public class GamePadTests
    {
        /// <summary>
        /// Waits until the pop-up closes by itself: its open animation's event closes it, and its close
        /// animation's event removes it.
        /// </summary>
        private static bool ClosePopUp()
        {
            GameObject popUp = GameObject.Find("UIViewRoot/ViewGamePadStatus");
            // With no pop-up there is nothing to close, and the false result ends the loop in
            // ClosePopUps.
            if (popUp == null)
            {
                return false;
            }
            // The lambda captures popUp, and Unity's equality treats a destroyed object as null,
            // so this turns true once the close animation removes the view. The extra half second
            // gives a queued notice time to open.
            Assert.True(EngineLoop.RunUntil(() => popUp == null, 5f));
            EngineLoop.Run(0.5f);
            return true;
        }

        /// <summary>Closes the pop-up and every notice queued behind it.</summary>
        private static void ClosePopUps()
        {
            // Stops at the first call that finds no pop-up, and gives up after 10 pop-ups.
            for (int i = 0; i < 10 && ClosePopUp(); i++)
            {
            }
        }

        private static string PopUpText(string row)
        {
            GameObject popUp = GameObject.Find("UIViewRoot/ViewGamePadStatus");
            // Yields null when there is no pop-up, no row of that name, or the row is hidden, so a
            // test can tell which row the pop-up shows.
            Transform shown = popUp != null ? popUp.transform.Find(row) : null;
            return shown != null && shown.gameObject.activeSelf ? shown.Find("Text").GetComponent<Text>().text : null;
        }

        [Fact]
        public void GamePadConnectShowsThePopUpThenALowBatteryPopUp()
        {
            MainThread.InApp(() =>
            {
                bool wasConnected = Robot.IsConnected;
                Robot.Connect();
                // The status system holds its notices for its first 4 seconds.
                EngineLoop.Run(4.1f);
                // Drains any notices the connection produced, so the next pop-up is the gamepad's.
                ClosePopUps();

                Robot.Set("BRIRERELRobomasterGamePadConnection", "true");
                EngineLoop.Step();
                Assert.Equal("Gamepad connected", PopUpText("ConnectStatus"));

                // One below the low-battery mark, so the value falls under it whatever the mark
                // is.
                Robot.Set("BRIRERELRobomasterGamePadBatteryPercent", (Robot.GamePadLowBatteryMark - 1).ToString());
                EngineLoop.Step();
                // Closes the connected pop-up so that the low-battery notice queued behind it
                // comes up.
                ClosePopUp();
                Assert.Equal("Gamepad battery low", PopUpText("LowBattery"));

                // Restores a full battery and a disconnected gamepad, then drains the pop-ups this
                // causes so later tests start with none.
                Robot.Set("BRIRERELRobomasterGamePadBatteryPercent", "100");
                Robot.Set("BRIRERELRobomasterGamePadConnection", "false");
                EngineLoop.Step();
                ClosePopUps();
                if (!wasConnected)
                {
                    Robot.Disconnect();
                }
            });
        }

        [Fact]
        public void GamePadButtonPressIsRelayedOnTheEventBus()
        {
            MainThread.InApp(() =>
            {
                bool wasConnected = Robot.IsConnected;
                Robot.Connect();
                List<object> relayed = new List<object>();
                // Records the first argument of each relay so both the order and the values of the
                // two presses are checked.
                Base.TOOL.BaseEventMachine.OnEvent handler = args => relayed.Add(args[0]);
                EventMachine.Register(CommonEventID.Event_GamePadC1, handler);

                Robot.Set("BRIRERELRobomasterGamePadC1", "true");
                Robot.Set("BRIRERELRobomasterGamePadC1", "false");
                EventMachine.Unregister(CommonEventID.Event_GamePadC1, handler);
                if (!wasConnected)
                {
                    Robot.Disconnect();
                }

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
            // Looks at the calibrating panel before the waiting panel and returns the title of the
            // first one that is active.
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
        /// Opens the calibration from Settings → System, starts it and records each step shown
        /// until the result prompt; returns the steps and the prompt's texts, then closes it.
        /// </summary>
        private static (List<string> steps, string[] result, float gimbalSeconds) Calibrate(float maxSeconds)
        {
            bool wasConnected = Robot.IsConnected;
            Robot.Connect();
            // The settings list is placed under UIViewRoot only to use its calibration button, and
            // it is destroyed once the click has opened the calibration view.
            GameObject settings = Object.Instantiate(Resources.Load<GameObject>("Views/SystemScrollView"), GameObject.Find("UIViewRoot").transform);
            EngineLoop.Step();
            settings.transform.Find("Viewport/Content/GimbalChassisCalibrateNode").GetComponent<Button>().onClick.Invoke();
            Object.Destroy(settings);
            EngineLoop.Step();
            View().transform.Find("Start/StartButton").GetComponent<Button>().onClick.Invoke();

            List<string> steps = new List<string>();
            float gimbalStart = 0f;
            // On each frame, a title that differs from the last recorded one is added and restarts
            // the timer. A step that stays up is therefore recorded once, and gimbalStart ends as
            // the time the final step first appeared. The wait ends when the result prompt shows
            // or maxSeconds passes.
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

            // Every text in the prompt is collected so a test can find its result line among them;
            // the prompt's first button closes it.
            string[] result = Prompt().GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
            Prompt().GetComponentsInChildren<Button>().First().onClick.Invoke();
            EngineLoop.Run(0.5f);
            Assert.Null(View());
            // Clears any calibration break a test set, so the next run calibrates normally.
            Robot.BreakCalibration(null, false);
            if (!wasConnected)
            {
                Robot.Disconnect();
            }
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
                // With the left side broken, the last step shown is that side's calibration and
                // the prompt reports failure.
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
                // The gimbal step never finishes. The 150 second bound leaves room for the view's
                // own timeout, and the range allows up to 2 seconds of frame slack past 100.
                Robot.BreakCalibration("Gimbal", true);
                var run = Calibrate(150f);

                Assert.Equal("Calibrating: Gimbal", run.steps.Last());
                Assert.InRange(run.gimbalSeconds, 100f, 102f);
                Assert.Contains("Calibration Failed", run.result);
            });
        }
    }
}
