/*
 * End-to-end tests drive the settings view the way a user would. Ui turns clicks and value changes
 * into console commands on scene paths, EngineLoop advances frames so the view can react, and
 * Robot records each key the app sends and holds values that tests set and read. The helpers open
 * and close the view, select a tab and return its row prefix, pick a prompt row, and read the
 * latest value sent for a key. Tests check the view, the recorded robot keys, and the settings
 * after they are reloaded from file. The setting files and robot values are shared between tests,
 * so most tests save the original values and write them back, often in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using Base.TOOL;
using COMMON;
using Module.Setting.View;
using RobotStandIn;

namespace Tests
{
    /// <summary>
    /// The tests share the Robot and the saved setting and configuration files, so each test that
    /// changes them puts them back before it ends.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Root of the settings view; OpenSettings and CloseSettings check that it exists or is
        /// gone, and every tab path builds on it.
        /// </summary>
        private const string Setting = "UIViewRoot/ViewSetting";
        /// <summary>
        /// Multi-select prompt that Pick answers; a tap on the language, voice or window-size rows
        /// opens it.
        /// </summary>
        private const string Prompt = "UIViewRoot/ViewInfoShow/InfoShowNode/MultiSelect";
        /// <summary>
        /// JSON working-device list that Robot holds when no module is missing; the device test
        /// removes one entry from it and restores the whole list afterwards.
        /// </summary>
        private const string FullWorkingDevices = "{\"list\":[256,260,768,778,788,789,790,791,1024,5888,6145,6146,6147,6148,6149,6150]}";

        /// <summary>
        /// Builds one console command: a bool becomes on or off, and any other value is written
        /// with the invariant culture so that 1.5 stays "1.5" under a comma locale. For example,
        /// Set(p, 40) sends set "p" 40. A string is written as it is, unquoted. Because Ui.Command
        /// requires empty console output, a wrong path makes the test fail here.
        /// </summary>
        private static void Set(string path, object value)
        {
            Ui.Command("set \"" + path + "\" " + (value is bool ? ((bool)value ? "on" : "off") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Attaches and connects the robot before the view opens, so the view reads the robot's
        /// current values while it builds. The half second of engine time lets the view appear
        /// before the assert.
        /// </summary>
        private static void OpenSettings()
        {
            Robot.Attach();
            Robot.Connect();
            Ui.Click("UIViewRoot/ViewMenu/SettingButton");
            EngineLoop.Run(0.5f);
            Assert.NotNull(GameObject.Find(Setting));
        }

        /// <summary>Clicks the tab in the left bar; returns the path of its page's rows.</summary>
        private static string Tab(string tab)
        {
            Ui.Click(Setting + "/LeftBar/" + tab);
            // For "Display" this gives
            // "UIViewRoot/ViewSetting/RightBar/DisplayScrollView/Viewport/Content/", with a
            // trailing slash so that callers can append a row name directly.
            return Setting + "/RightBar/" + tab + "ScrollView/Viewport/Content/";
        }

        private static void CloseSettings()
        {
            Ui.Click(Setting + "/TopBar/CloseButton");
            // Closing is what sends some changes to the robot, so tests read Told only after this
            // step.
            EngineLoop.Run(0.5f);
            Assert.Null(GameObject.Find(Setting));
        }

        /// <summary>
        /// The last value the robot was told for the key (its JSON), or null.
        /// </summary>
        private static JToken Told(string key)
        {
            // Takes the last match, so a key that was sent more than once reports only its latest
            // value. A null Key on the result means that nothing matched, and null is returned
            // instead of parsed JSON.
            RobotCommand command = Robot.Received.LastOrDefault(c => c.Key == key);
            return command.Key == null ? null : JToken.Parse(command.Json);
        }

        /// <summary>
        /// Picks a row of the open multi-select prompt and confirms it.
        /// </summary>
        private static void Pick(int row)
        {
            // Rows are named Cell plus the index, so Pick(2) taps "Cell2". The OK button applies
            // the choice, and the wait lets the view update its labels.
            Ui.Click(Prompt + "/Scroll View/Viewport/Content/Cell" + row);
            Ui.Click(Prompt + "/SelectPanel/OKButton");
            EngineLoop.Run(0.5f);
        }

        [Fact]
        public void SettingsChangedOnTheScreenAreKeptAndTheRobotOnesReachIt()
        {
            MainThread.InApp(() =>
            {
                // Original values are read before the view opens. Every switch is then set to the
                // opposite of its value, so the change can be seen whatever the starting state
                // was.
                bool fpv = SettingManager.GetValue<bool>("Display", "FPVFullDisplay");
                bool safeMode = SettingManager.GetValue<bool>("Control", "SafeMode");
                bool gps = SettingManager.GetValue<bool>("System", "GPS");
                int blood = ConfigurationManager.GetValue<int>("SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
                OpenSettings();
                // Clears the commands that the view sends while it opens, so Told sees only this
                // test's changes.
                Robot.ClearReceived();

                string display = Tab("Display");
                Set(display + "FPVFullDisplayNode/SwitchButton", !fpv);
                // The switch is on when BloodCalcEnable is 1, so this turns it the other way. For
                // example, blood 1 turns the switch off and 0 is stored, as the check below
                // expects.
                Set(display + "FPVBloodNode/SwitchButton", blood != 1);
                Set(display + "HeadLightNode/Slider", 40);
                string control = Tab("Control");
                Set(control + "WaterGunModeNode/SafeModeNode/SwitchButton", !safeMode);
                Set(control + "MoveSpeedNode/MoveNode/MoveFNode/Slider", 2);
                string system = Tab("System");
                Set(system + "GPSNode/SwitchButton", !gps);
                CloseSettings();

                // The headlight and forward-speed sliders reach the robot as keys with a "value"
                // field when the view closes.
                Assert.Equal(40f, (float)Told("BRIRERELRobomasterSystemLeftHeadlightBrightness")["value"]);
                Assert.Equal(2f, (float)Told("BRIRERELMainControllerMaxSpeedForward")["value"]);

                // A new start reads the saved files into fresh trees.
                SettingManager.ResetAllSetting();
                SettingManager.LoadSettingFormXML();
                // Puts the original value back in memory first, so the check below can pass only
                // if the load replaces it with the value saved in the file.
                ConfigurationManager.SetValue(blood, "SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
                ConfigurationManager.LoadConfigurationFormXml();
                Assert.Equal(!fpv, SettingManager.GetValue<bool>("Display", "FPVFullDisplay"));
                Assert.Equal(!safeMode, SettingManager.GetValue<bool>("Control", "SafeMode"));
                Assert.Equal(!gps, SettingManager.GetValue<bool>("System", "GPS"));
                // The forward-speed slider on the Control tab is stored as
                // Control/ChassisMoveFSpeed.
                Assert.Equal(2f, SettingManager.GetValue<float>("Control", "ChassisMoveFSpeed"));
                Assert.Equal(blood == 1 ? 0 : 1, ConfigurationManager.GetValue<int>("SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value"));

                // Writes the original switch values and the blood rule back and saves them, so
                // later tests and runs start from the same files.
                SettingManager.SetValue(fpv, "Display", "FPVFullDisplay");
                SettingManager.SetValue(safeMode, "Control", "SafeMode");
                SettingManager.SetValue(gps, "System", "GPS");
                SettingManager.SaveSettingToXML();
                ConfigurationManager.SetValue(blood, "SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
                ConfigurationManager.SaveSinglePlayerSettingToXml();
            });
        }

        [Fact]
        public void RobotSoundSwitchShowsTheRobotsStateWhenSettingsOpenAgain()
        {
            MainThread.InApp(() =>
            {
                OpenSettings();
                string sound = Tab("Display") + "AudioNode/SwitchButton";
                // The test expects the robot's sound to be on when it starts; the click turns it
                // off and the close sends false.
                Assert.True(GameObject.Find(sound).GetComponent<ButtonSwitch>().isOn);
                Ui.Click(sound);
                CloseSettings();
                Assert.False((bool)Told("BRIRERELRobomasterSystemSoundEnabled")["value"]);

                OpenSettings();
                // After reopening, the switch must show the robot's off state rather than a
                // default. Tab clicks the Display tab again; the path is unchanged, so the earlier
                // sound string still serves for the click below.
                Assert.False(GameObject.Find(Tab("Display") + "AudioNode/SwitchButton").GetComponent<ButtonSwitch>().isOn);
                // On again, as the robot was.
                Ui.Click(sound);
                CloseSettings();
            });
        }

        [Fact]
        public void ARedRobotShowsTheRedColourAndNotAGreyOne()
        {
            MainThread.InApp(() =>
            {
                Robot.Attach();
                // The colour is set before the view opens, so the view reads pure red while it
                // builds.
                Robot.Set("BRIRERELRobomasterSystemGameColorConfig", "{\"R\":255,\"G\":0,\"B\":0}");
                OpenSettings();
                TapToggle colour = GameObject.Find(Tab("Display") + "RobotColorNode/TapToggle").GetComponent<TapToggle>();
                // A short run after finding the toggle gives the view time to apply the robot's
                // colour before the first toggle is checked.
                EngineLoop.Run(0.2f);
                Assert.True(colour.mToggleList[0].isOn);
                CloseSettings();
            });
        }

        [Fact]
        public void WindowModeAndItsSizeAreKeptForTheNextStart()
        {
            MainThread.InApp(() =>
            {
                // The stored window size is saved first and written back in the finally block.
                string size = SettingManager.GetValue<string>("Display", "WindowSize");
                string mode = "WindowModeNode/SwitchButton";
                try
                {
                    OpenSettings();
                    Set(Tab("Display") + mode, true);
                    Ui.Click(Tab("Display") + "WindowModeNode/WindowSizeNode");
                    // The first row of the size prompt is the 1280 * 720 size that the checks
                    // below expect.
                    Pick(0);
                    CloseSettings();

                    OpenSettings();
                    // Reopening shows that the mode and the size were kept, not just shown once.
                    Assert.True(GameObject.Find(Tab("Display") + mode).GetComponent<Toggle>().isOn);
                    Assert.Equal("1280 * 720", Ui.TextOf(Tab("Display") + "WindowModeNode/WindowSizeNode/WindowSize"));
                    // What the player keeps for its next start.
                    JObject kept = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
                    // Each value is read as int? so that a missing key gives null and fails the
                    // comparison instead of throwing.
                    Assert.Equal(new int?[] { 0, 1280, 720 }, new[] { "Screenmanager Is Fullscreen mode", "Screenmanager Resolution Width", "Screenmanager Resolution Height" }.Select(k => (int?)kept[k]));
                }
                finally
                {
                    // Turns window mode off and saves the original size, even when an assert above
                    // failed.
                    Set(Tab("Display") + mode, false);
                    CloseSettings();
                    SettingManager.SetValue(size, "Display", "WindowSize");
                    SettingManager.SaveSettingToXML();
                }
            });
        }

        [Fact]
        public void ManualChannelsShowOneRowPerChannelOfTheRobotAndSendThePickedOne()
        {
            MainThread.InApp(() =>
            {
                try
                {
                    OpenSettings();
                    string panel = Tab("Connection") + "WiFiSignalQualityPanel/";
                    Ui.Click(panel + "TapToggle/Manual");
                    // Waits longer here so the channel list can fill before the rows are read.
                    EngineLoop.Run(1.5f);
                    Transform rows = GameObject.Find(panel + "Form/Viewport/Content").transform;
                    // Each channel number c from the robot must give a row named "channel" plus c,
                    // in the robot's order. Child 0 of the content is left out, so row 1 is the
                    // first channel.
                    Assert.Equal(JToken.Parse(Robot.Get("BRIRERELWiFiLinkAvailableChannelNumbers"))["channels"].Select(c => "channel" + c),
                        Enumerable.Range(1, rows.childCount - 1).Select(i => rows.GetChild(i).name));

                    Robot.ClearReceived();
                    Ui.Click(panel + "Form/Viewport/Content/channel6");
                    // The channel is sent only after the confirm prompt is accepted.
                    Ui.Click("UIViewRoot/ViewInfoShow/InfoShowNode/BackGroundCopy/SelectPanel/OKButton");
                    Assert.Equal(6, (int)Told("BRIRERELWiFiLinkCurrentChannelNumber")["value"]);
                    Assert.Equal("2.4 GHz", Ui.TextOf(Tab("Connection") + "APPanel/WifiChannel/Text"));

                    Ui.Click(panel + "TapToggle/Auto");
                    // Auto sends mode 0 as soon as it is tapped, before its prompt is answered;
                    // the prompt is then cancelled.
                    Assert.Equal(0, (int)Told("BRIRERELWiFiLinkChannelSelectionMode")["value"]);
                    Ui.Click("UIViewRoot/ViewInfoShow/InfoShowNode/BackGroundCopy/SelectPanel/CancelButton");
                    CloseSettings();
                }
                finally
                {
                    // Puts the robot back on channel 149 in automatic mode, whatever happened
                    // above.
                    Robot.Set("BRIRERELWiFiLinkCurrentChannelNumber", "149");
                    Robot.Set("BRIRERELWiFiLinkChannelSelectionMode", "0");
                }
            });
        }

        [Fact]
        public void LanguageChangesTheLabelsAtOnceAndIsUsedAtTheNextStartAndTheRobotVoiceIsSet()
        {
            MainThread.InApp(() =>
            {
                OpenSettings();
                Robot.ClearReceived();
                string system = Tab("System");
                try
                {
                    Ui.Click(system + "LanguageNode");
                    // The prompt's rows follow BRIRERELLanguageType, so the enum value is also the
                    // row index.
                    Pick((int)BRIRERELLanguageType.de);
                    // The menu label changes while settings are still open, so the language
                    // applies at once.
                    Assert.Equal("Fahren", Ui.TextOf("UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterSinglePlayer/Text"));
                    Assert.Equal("Deutsch", Ui.TextOf(system + "LanguageNode/CurrentLan"));

                    // The robot's voice list leaves out zhHant, so Japanese is its third row.
                    Ui.Click(system + "DeviceLanguageNode");
                    Pick(2);
                    Assert.Equal(2, (int)Told("BRIRERELRobomasterSystemSpeakerLanguage")["value"]);
                    Set(system + "DeviceAudioNode/Slider", 70);
                    // The volume slider sends its value to the robot at once, before the view
                    // closes.
                    Assert.Equal(70, (int)Told("BRIRERELRobomasterSystemSpeakerVolumn")["value"]);
                    CloseSettings();

                    // Reloading from file shows that the chosen language was saved for the next
                    // start.
                    SettingManager.ResetAllSetting();
                    SettingManager.LoadSettingFormXML();
                    Assert.Equal("de", SettingManager.GetValue<string>("System", "Language"));
                }
                finally
                {
                    // English is restored both for the running labels and in the saved file.
                    Languages.SetCurrentLanguageType(BRIRERELLanguageType.en);
                    SettingManager.SetValue("en", "System", "Language");
                    SettingManager.SaveSettingToXML();
                }
            });
        }

        [Fact]
        public void DeviceTabListsTheRobotsFaultsAndOfflineModulesWithMileageAndDrivingTime()
        {
            MainThread.InApp(() =>
            {
                Robot.Attach();
                Robot.Connect();
                // The blaster (0x1700) does not answer; the chassis reports an error (level 3).
                Robot.Set("BRIRERELRobomasterSystemWorkingDevices", FullWorkingDevices.Replace("5888,", ""));
                // The int constant is joined into the string as a decimal number, so the JSON
                // holds a plain number.
                Robot.Set("BRIRERELRobomasterSystemExceptions", "{\"list\":[" + 0x0300C001 + "]}");
                Robot.Set("BRIRERELRobomasterSystemTotalMileage", "12345");
                Robot.Set("BRIRERELRobomasterSystemTotalDrivingTime", "600");
                try
                {
                    OpenSettings();
                    // The extra wait lets the device page fill its rows from the robot's values.
                    EngineLoop.Run(0.5f);
                    string device = Setting + "/RightBar/DeviceScrollView/";
                    // Each DeviceMessageItem becomes "Device: Message", so the checks cover both
                    // labels and the order: faults come first, then offline modules.
                    List<string> rows = GameObject.Find(device + "StateInfoView/Viewport/Content").GetComponentsInChildren<DeviceMessageItem>()
                        .Select(item => item.transform.Find("Device").GetComponent<Text>().text + ": " + item.transform.Find("Message").GetComponent<Text>().text)
                        .ToList();
                    Assert.Equal(new[] { "Chassis: [#1]Chassis error. Restart the robot.", "Blaster: Offline" }, rows);
                    // Mileage 12345 shows as 12.35 km, which is the value divided by 1000 with two
                    // decimals. Driving time 600 shows as 10.00, which is a division by 60.
                    Assert.Equal("12.35", Ui.TextOf(device + "RobotDataPanel/MileageData/NumText"));
                    Assert.Equal("Distance Driven(km)", Ui.TextOf(device + "RobotDataPanel/MileageData/TittleText"));
                    Assert.Equal("10.00", Ui.TextOf(device + "RobotDataPanel/DrivingTimeData/NumText"));
                    CloseSettings();
                }
                finally
                {
                    // Clears the faults and restores the full device list and zero totals for
                    // later tests.
                    Robot.Set("BRIRERELRobomasterSystemExceptions", "{\"list\":[]}");
                    Robot.Set("BRIRERELRobomasterSystemWorkingDevices", FullWorkingDevices);
                    Robot.Set("BRIRERELRobomasterSystemTotalMileage", "0");
                    Robot.Set("BRIRERELRobomasterSystemTotalDrivingTime", "0");
                }
            });
        }

        [Fact]
        public void NewFaultCodesShowOneToastByLevelAndAnErrorKeepsTheBannerUntilItClears()
        {
            MainThread.InApp(() =>
            {
                Robot.Attach();
                Robot.Connect();
                List<ToastEntity> toasts = new List<ToastEntity>();
                List<int> relayed = new List<int>();
                // These handlers record every toast and every relayed fault code, so the test can
                // check the counts and the order.
                BaseEventMachine.OnEvent onToast = args => toasts.Add((ToastEntity)args[0]);
                BaseEventMachine.OnEvent onException = args => relayed.Add((int)args[0]);
                EventMachine.Register(CommonEventID.Event_UIView_Toast, onToast);
                EventMachine.Register(CommonEventID.Event_Exception, onException);
                const int overheating = 0x03008002;
                const int error = 0x0300C001;
                try
                {
                    // Three updates come before one engine step: the overheating code appears, the
                    // error code joins it, then overheating drops out. Only newly appearing codes
                    // may toast, so exactly two toasts and two relayed codes are expected, and the
                    // drop adds none.
                    Robot.Set("BRIRERELRobomasterSystemExceptions", "{\"list\":[" + overheating + "]}");
                    Robot.Set("BRIRERELRobomasterSystemExceptions", "{\"list\":[" + overheating + "," + error + "]}");
                    Robot.Set("BRIRERELRobomasterSystemExceptions", "{\"list\":[" + error + "]}");
                    EngineLoop.Step();
                    // The warning shows the fault's own text, while the error shows the shared
                    // resident message.
                    Assert.Equal(new[] { "[#2]Chassis overheating. Let the robot cool down.", Languages.GetTextByKey("exception_resident_error_msg") }, toasts.Select(t => t.content));
                    Assert.Equal(new[] { ToastIconType.Warning, ToastIconType.Error }, toasts.Select(t => t.iconType));
                    Assert.True(toasts[1].isResident);
                    Assert.Equal(new[] { overheating, error }, relayed);
                    Assert.Equal(Languages.GetTextByKey("exception_resident_error_msg"), Toast.GetCurrentResidentMessage());

                    // An empty fault list must clear the resident banner on the next step.
                    Robot.Set("BRIRERELRobomasterSystemExceptions", "{\"list\":[]}");
                    EngineLoop.Step();
                    Assert.Null(Toast.GetCurrentResidentMessage());
                }
                finally
                {
                    // Removes the handlers so that they do not collect events from later tests.
                    EventMachine.Unregister(CommonEventID.Event_UIView_Toast, onToast);
                    EventMachine.Unregister(CommonEventID.Event_Exception, onException);
                    Robot.Set("BRIRERELRobomasterSystemExceptions", "{\"list\":[]}");
                }
            });
        }

        [Fact]
        public void ChangedGameRulesAreInTheJudgeTableSentToTheRobot()
        {
            MainThread.InApp(() =>
            {
                int blood = ConfigurationManager.GetValue<int>("SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
                OpenSettings();
                // The blood switch is set opposite to its stored value, so the changed rule can be
                // seen in the table.
                Set(Tab("Display") + "FPVBloodNode/SwitchButton", blood != 1);
                Robot.ClearReceived();
                // Reticle calibration sends the single-player rules to the robot.
                Ui.Click(Tab("Control") + "ReticleSettingNode");

                // Reads the list sent when reticle calibration opens. Its first number is the
                // judge-rule count, followed by id,value pairs. For example,
                // [2,1032,0,1003,180000,...] gives {1032:0, 1003:180000}. Any numbers after those
                // pairs are checked only by the table comparison below, and a repeated id would
                // make ToDictionary throw.
                List<int> sent = Told("BRIRERELRobomasterSystemGameConfigList")["list"].Select(v => (int)v).ToList();
                // Judge rules: their count, then id,value pairs; Blood calculation is 1032.
                int judgeCount = sent[0];
                Dictionary<int, int> judge = Enumerable.Range(0, judgeCount).ToDictionary(i => sent[1 + 2 * i], i => sent[2 + 2 * i]);
                Assert.Equal(blood == 1 ? 0 : 1, judge[1032]);
                Assert.Equal(180000, judge[1003]);
                // The stored table ends every number with a comma, so [2,1032,0] would be
                // "2,1032,0,".
                Assert.Equal(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer), string.Join(",", sent) + ",");

                CloseSettings();
                // Saves the original blood rule back to the single-player file.
                ConfigurationManager.SetValue(blood, "SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
                ConfigurationManager.SaveSinglePlayerSettingToXml();
            });
        }

        [Fact]
        public void ReticleCalibrationReadsThePointFromTheRobotAndSendsTheMovedOne()
        {
            MainThread.InApp(() =>
            {
                OpenSettings();
                // All four sight-bead coordinates are set to 5000, which the view shows as an
                // offset of 0.00.
                Robot.Set("BRIRERELRobomasterSystemSightBeadPosition", "{\"zoomInSightBeadPositionX\":5000,\"zoomInSightBeadPositionY\":5000,\"zoomOutSightBeadPositionX\":5000,\"zoomOutSightBeadPositionY\":5000}");
                Ui.Click(Tab("Control") + "ReticleSettingNode");
                Assert.Equal("0.00", Ui.TextOf(Setting + "/ReticleSettingView/bg/X"));

                Ui.Click(Setting + "/ReticleSettingView/DButton");
                // Recorded commands are cleared after the move button and before OK, so Told sees
                // only what OK sends.
                Robot.ClearReceived();
                Ui.Click(Setting + "/ReticleSettingView/OKButton");
                Assert.Equal("+0.01", Ui.TextOf(Setting + "/ReticleSettingView/bg/X"));
                JToken told = Told("BRIRERELRobomasterSystemSightBeadPosition");
                // Moving by +0.01 raises the zoom-in X coordinate and leaves Y at 5000.
                Assert.True((int)told["zoomInSightBeadPositionX"] > 5000);
                Assert.Equal(5000, (int)told["zoomInSightBeadPositionY"]);

                CloseSettings();
            });
        }

        [Fact]
        public void WiFiPanelShowsTheRobotsNetworkAndSendsTheNewOne()
        {
            MainThread.InApp(() =>
            {
                OpenSettings();
                // The raw JSON from the robot is saved, so the finally block can set it back in
                // the same form.
                string ssid = Robot.Get("BRIRERELWiFiLinkSSID");
                string password = Robot.Get("BRIRERELWiFiLinkPassword");
                try
                {
                    string connect = Tab("Connection");
                    Ui.Click(connect + "APPanel/WifiButton");
                    string wifi = Setting + "/WifiInfoView/";
                    Assert.Equal((string)JToken.Parse(ssid)["value"], GameObject.Find(wifi + "Edit/SSID").GetComponent<InputField>().text);

                    Robot.ClearReceived();
                    Set(wifi + "Edit/SSID", "RMEP-study");
                    Set(wifi + "Edit/Password", "87654321");
                    // Saving must send the new SSID and password, ask the robot to reboot its
                    // link, and close the Wi-Fi view.
                    Ui.Click(wifi + "Edit/SaveButton");
                    Assert.Equal("RMEP-study", (string)Told("BRIRERELWiFiLinkSSID")["value"]);
                    Assert.Equal("87654321", (string)Told("BRIRERELWiFiLinkPassword")["value"]);
                    Assert.Contains(Robot.Received, c => c.Key == "BRIRERELWiFiLinkReboot");
                    Assert.Null(GameObject.Find(Setting + "/WifiInfoView"));
                    CloseSettings();
                }
                finally
                {
                    Robot.Set("BRIRERELWiFiLinkSSID", ssid);
                    Robot.Set("BRIRERELWiFiLinkPassword", password);
                }
            });
        }

        [Fact]
        public void SavedTreeLoadsBackWithItsKeysValuesAndTypes()
        {
            MainThread.Run(() =>
            {
                // A GUID in the name keeps parallel or repeated runs from sharing the file.
                string file = Path.Combine(Path.GetTempPath(), "basedata-" + Guid.NewGuid() + ".xml");
                SkillsData tree = new SkillsData();
                tree.Key = "SkillsData";
                tree.Value = "1.0.0";
                // The children hold int, float, long, bool and a string with XML special
                // characters, so the round trip has to keep each type and escape the text.
                SkillsData skill = tree.CreatChildData("id1", "");
                skill.CreatChildData("type", 1);
                skill.CreatChildData("speed", 1.5f);
                skill.CreatChildData("scriptId", 1234567890123L);
                skill.CreatChildData("enabled", true);
                skill.CreatChildData("title", "a < b & \"c\"");
                try
                {
                    XmlTool.EncryptSaveData(tree, file);
                    // The key name must not appear in the saved text, so the data is not written
                    // as plain XML.
                    Assert.DoesNotContain("SkillsData", File.ReadAllText(file));

                    SkillsData loaded = new SkillsData();
                    XmlTool.DecryptLoadData(ref loaded, file);
                    Assert.Equal("1.0.0", loaded.Value);
                    SkillsData back = loaded.FindChild("id1");
                    Assert.Equal(new[] { "type", "speed", "scriptId", "enabled", "title" }, back.Children.Select(c => c.Key));
                    // The objects are compared with Equals, so a value read back as another type,
                    // such as long for int, fails.
                    Assert.Equal(new object[] { 1, 1.5f, 1234567890123L, true, "a < b & \"c\"" }, back.Children.Select(c => c.Value));
                }
                finally
                {
                    File.Delete(file);
                }
            });
        }

        [Fact]
        public void SettingFileThatFailsToLoadIsDeletedAndTheDefaultsKept()
        {
            MainThread.InApp(() =>
            {
                string file = Common.GetStreamingAssetsPath + "/Setting.xml";
                // The current settings are saved and their bytes kept, so they can be put back
                // after the broken file is tried.
                SettingManager.SaveSettingToXML();
                byte[] saved = File.ReadAllBytes(file);
                // Plain XML, not encoded as the app saves it.
                File.WriteAllText(file, "<Data Key=\"SettingData\"><Data Key=\"Display\" Type=\"System.Int32\" Value=\"0\" /></Data>");
                SettingManager.ResetAllSetting();
                SettingManager.LoadSettingFormXML();
                // A file that fails to load is deleted, and the default ReticleType of 1 stays in
                // memory.
                Assert.False(File.Exists(file));
                Assert.Equal(1, SettingManager.GetValue<int>("Display", "ReticleType"));

                // Restores the saved bytes and reloads them, so later tests see the same settings.
                File.WriteAllBytes(file, saved);
                SettingManager.ResetAllSetting();
                SettingManager.LoadSettingFormXML();
            });
        }
    }
}
