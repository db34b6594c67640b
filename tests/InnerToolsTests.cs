using System;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Xunit;

using BRIREREL;
using COMMON;
using Module.InnerTools.View;
using RobotStandIn;

namespace Tests
{
    public class InnerToolsTests
    {
        private const string Tools = "UIViewRoot/ViewInnerTools(Clone)";

        /// <summary>As the host's `tap` command, the given number of times, one frame each.</summary>
        private static void Tap(Vector3 point, int times)
        {
            // The invariant culture keeps the decimal separator a dot under any machine locale, so
            // the console can parse the coordinates.
            string line = string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}\n", point.x, point.y);
            StringWriter output = new StringWriter();
            // All taps go in as one script with one line per tap. The console must write nothing,
            // so any output fails the test.
            EngineConsole.Run(new StringReader(string.Concat(Enumerable.Repeat(line, times))), output);
            Assert.Equal("", output.ToString());
        }

        /// <summary>Taps the page's menu toggle (pages in file order) and checks the toggle shows its name.</summary>
        private static string OpenPage(int index, string name, string page)
        {
            string menu = Tools + "/MenuScrollView/Viewport/Content";
            // The template toggle comes first, then one clone per page.
            Assert.Equal(name, GameObject.Find(menu).transform.GetChild(index + 1).Find("UpText").GetComponent<Text>().text);
            // The [index] suffix picks the index-th Toggle(Clone), which is the child at index + 1
            // checked above.
            Ui.Click(menu + "/Toggle(Clone)[" + index + "]");
            EngineLoop.Run(0.2f);
            // Returns the page clone's path under RightBar with a trailing slash, so callers can
            // append control paths directly.
            return Tools + "/RightBar/" + page + "(Clone)/";
        }

        [Fact]
        public void FourTapsInTheCornerOpenTheToolsWhoseTabsCommandTheRobotAndShowItsPushes()
        {
            MainThread.InApp(() =>
            {
                // x is Screen.width / 2 + 100 and y is 100.
                Vector3 corner = new Vector3(Screen.width * 0.5f + 100, 100, 0);
                try
                {
                    // Three taps do not open the tools; after a 1.1 second pause, four do.
                    Tap(corner, 3);
                    Assert.Null(GameObject.Find(Tools));
                    EngineLoop.Run(1.1f);
                    Tap(corner, 4);
                    Assert.NotNull(GameObject.Find(Tools));
                    // Cleared once the panel is open, so the final checks see only the commands
                    // that its pages send.
                    Robot.ClearReceived();

                    string page = OpenPage(2, "云台", "03Gimbal");
                    // While the gimbal page is shown, the camera page is inactive.
                    Assert.False(GameObject.Find(Tools).transform.Find("RightBar/01Camera(Clone)").gameObject.activeSelf);
                    Ui.Click(page + "Viewport/Content/ResetNode/Button");
                    Ui.Click(page + "Viewport/Content/GimbalModeNode/Text3");
                    Ui.Click(page + "Viewport/Content/GimbalAutoCalibration/Button");
                    Robot.Set("BRIRERELGimbalCalibrationProgress", "42");
                    EngineLoop.Run(0.2f);
                    // The pushed value 42 is shown with a percent sign appended.
                    Assert.Equal("42%", Ui.TextOf(page + "Viewport/Content/GimbalAutoCalibration/progress"));

                    page = OpenPage(1, "底盘", "02Chassis");
                    Ui.Click(page + "modeScrollView/Viewport/Content/SpeedRunNode/Toggle");
                    Ui.Click(page + "TabNode/ElectronicButton");
                    // The motor push is JSON, and its speed of 120 is what the first motor row
                    // displays.
                    Robot.Set("DJIESCMotorInfomation1", "{\"speed\":120,\"degree\":30.25}");
                    EngineLoop.Run(0.2f);
                    Assert.Equal("120", Ui.TextOf(page + "electronicScrollView/Viewport/Content/motorAngular1/Text"));

                    page = OpenPage(3, "发射机构", "04Gun");
                    Ui.Click(page + "Viewport/Content/WaterFireNode/FireButton");
                    EngineLoop.Run(0.1f);
                    Ui.Click(page + "Viewport/Content/WaterFireNode/StopButton");

                    page = OpenPage(0, "相机", "01Camera");
                    Ui.Click(page + "Viewport/Content/CameraModeNode/RecordVideo");
                    Ui.Click(page + "Viewport/Content/CameraActionNode/Button");
                    Robot.Set("BRIRERELCameraIsRecording", "true");
                    EngineLoop.Run(0.2f);
                    Assert.StartsWith("停止录像", Ui.TextOf(page + "Viewport/Content/CameraActionNode/Button/Text"));
                    Ui.Command("set \"" + page + "Viewport/Content/recordVoiceNode/playSlider\" 30");

                    string[] told = Robot.Received.Select(c => c.Key + " " + c.Json).ToArray();
                    Assert.Contains(told, c => c.StartsWith("BRIRERELGimbalResetPosition"));
                    Assert.Contains(told, c => c.StartsWith("BRIRERELGimbalWorkMode") && c.Contains("2"));
                    Assert.Contains(told, c => c.StartsWith("BRIRERELGimbalAutoCalibrate"));
                    // Speed mode on with the sliders at 0: flag bit 0, X and Y offset 35, Z offset 3600.
                    uint speed = 1u | (35u << 2) | (35u << 9) | (3600u << 16);
                    Assert.Contains(told, c => c.StartsWith("BRIRERELMainControllerChassisSpeedMode") && c.Contains(speed.ToString()));
                    Assert.Contains(told, c => c.StartsWith("BRIRERELRobomasterWaterGunWaterGunFire") && c.Contains("true"));
                    Assert.Contains(told, c => c.StartsWith("BRIRERELCameraMode") && c.Contains(((int)BRIRERELCameraMode.RecordVideo).ToString()));
                    Assert.Contains(told, c => c.StartsWith("BRIRERELCameraStartRecordVideo"));
                    Assert.Contains(told, c => c.StartsWith("BRIRERELMainControllerSetRecordSetting") && c.Contains("30"));
                }
                finally
                {
                    // Runs even when an assertion fails, so a recording state or an open tools
                    // panel does not carry over into later tests.
                    Robot.Set("BRIRERELCameraIsRecording", "false");
                    GameObject tools = GameObject.Find(Tools);
                    if (tools != null)
                    {
                        UnityEngine.Object.Destroy(tools);
                    }
                    EngineLoop.Run(0.2f);
                }
            });
        }

        [Fact]
        public void FirstStartCopiesTheListedFilesOnceAndLeavesTheUsersCopies()
        {
            MainThread.InApp(() =>
            {
                // The list is comma separated. Names are trimmed and empty entries dropped, so
                // spaces or a trailing comma do no harm.
                string[] listed = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "CopyIfNotExist.txt"))
                    .Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToArray();
                Assert.NotEmpty(listed);
                foreach (string name in listed)
                {
                    // Each listed file must already have been copied, byte for byte, into the
                    // persistent data path at start.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, name)),
                        File.ReadAllBytes(Path.Combine(Application.persistentDataPath, name)));
                }
                Assert.True(Directory.Exists(Path.Combine(Application.persistentDataPath, "dsp_projects")));

                string changed = Path.Combine(Application.persistentDataPath, listed[0]);
                string original = File.ReadAllText(changed);
                try
                {
                    // Overwrites the first listed copy and runs the copy pass again. The copy must
                    // survive, which shows that files are copied only when absent.
                    File.WriteAllText(changed, "the user's copy");
                    FilesHelper.FilesCopy();
                    Assert.Equal("the user's copy", File.ReadAllText(changed));
                }
                finally
                {
                    // Puts the original text back so the change does not outlast the test.
                    File.WriteAllText(changed, original);
                }
            });
        }
    }
}
