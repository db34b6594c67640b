/*
 * Checks how the app reads, shows and upgrades the robot's firmware and the gamepad firmware,
 * against a firmware server started on a fresh temporary folder. Publish writes a release there as
 * a CFG XML plus a tar package holding that CFG and the module, with a correct or a deliberately
 * wrong md5. WithFirmwareServer points the app at the server through the ROBOT_SERVER_URL
 * environment variable; its cleanup returns the robot and server to the power-on version and
 * restores the connection and the variable. OnFirmwarePage adds connecting and opening the
 * firmware page from the settings' system tab. The last two tests call the CFG parser and version
 * comparison directly, without the UI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using ICSharpCode.SharpZipLib.Tar;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using Base.TOOL;
using BRIREREL;
using COMMON;
using Module.FirmwareUpgrade;
using RobotStandIn;
using ServerStandIn;

namespace Tests
{
    public class FirmwareTests
    {
        /// <summary>
        /// UI paths the tests click and read; SystemTab ends with a slash so row names can be
        /// appended.
        /// </summary>
        private const string View = "UIViewRoot/ViewFirmwareUpgrade";
        private const string Setting = "UIViewRoot/ViewSetting";
        private const string SystemTab = Setting + "/RightBar/SystemScrollView/Viewport/Content/";
        private const string Prompt = "UIViewRoot/ViewInfoShow/InfoShowNode";
        private const string PowerOnVersion = "01.01.0500";

        /// <summary>
        /// Texts are compared through the language table so the asserts follow the current
        /// language.
        /// </summary>
        private static string Lang(string key)
        {
            return Languages.GetTextByKey(key);
        }

        private static string MenuFirmVersion()
        {
            // GameObject.Find reaches only the active menu root; transform.Find then also reaches
            // the child even when it is inactive.
            return GameObject.Find("UIViewRoot/ViewMenu").transform.Find("FirmVersion").GetComponent<Text>().text;
        }

        private static string ViewText(string child)
        {
            return GameObject.Find(View + "/" + child).GetComponent<Text>().text;
        }

        /// <summary>Leaves the menu for a module and comes back, so the menu starts again.</summary>
        internal static void RestartMenu()
        {
            // Opens another module and returns, which rebuilds the menu so it reads the firmware
            // version again.
            Ui.Click("UIViewRoot/ViewMenu/MediaLibraryButton");
            Ui.Click("UIViewRoot/ViewMediaLibrary/BackButton");
            EngineLoop.Run(0.1f);
        }

        private static string Cfg(string version, string md5, int size, bool enforce)
        {
            // Builds one release with a single app module, id 0100, whose file is
            // version/main.bin; enforce becomes 1 or 0, and the other attributes are fixed.
            return "<brirerel><device id=\"" + Robot.FirmwareDeviceId + "\"><firmware>"
                + "<release version=\"" + version + "\" antirollback=\"0\" antirollback_ext=\"\" enforce=\"" + (enforce ? 1 : 0) + "\" enforce_ext=\"\" enforce_time=\"\" from=\"server\" expire=\"\">"
                + "<module id=\"0100\" version=\"" + version + "\" type=\"app\" group=\"main\" size=\"" + size + "\" md5=\"" + md5 + "\">main.bin</module>"
                + "</release></firmware></device></brirerel>";
        }

        /// <summary>
        /// Puts a release on the server: its CFG as &lt;deviceid&gt;.cfg and its package (the CFG and
        /// &lt;version&gt;/main.bin) as &lt;deviceid&gt;_&lt;version&gt;.tar; the CFG's md5 is wrong unless goodMd5.
        /// </summary>
        private static void Publish(string folder, string version, bool goodMd5, bool enforce = false)
        {
            byte[] module = Encoding.UTF8.GetBytes("main controller firmware " + version);
            // The good md5 is the lowercase hex MD5 of the module bytes; the wrong-md5 case uses
            // 32 zeros instead.
            string md5 = goodMd5 ? Convert.ToHexString(MD5.HashData(module)).ToLower() : new string('0', 32);
            string cfg = Cfg(version, md5, module.Length, enforce);
            // The server folder holds the CFG on its own, named after the device id, so a check
            // for a new release does not need the package.
            File.WriteAllText(Path.Combine(folder, Robot.FirmwareDeviceId + ".cfg"), cfg);
            // Both streams are disposed at the end, which finishes the tar archive before the
            // server serves it.
            using (FileStream file = File.Create(Path.Combine(folder, Robot.FirmwareDeviceId + "_" + version + ".tar")))
            using (TarOutputStream tar = new TarOutputStream(file, Encoding.UTF8))
            {
                // The package carries the same CFG text as the folder, then the module under the
                // version folder, the layout the parser maps to prefix + version/main.bin.
                AddEntry(tar, Robot.FirmwareDeviceId + ".cfg", Encoding.UTF8.GetBytes(cfg));
                AddEntry(tar, version + "/main.bin", module);
            }
        }

        private static void AddEntry(TarOutputStream tar, string name, byte[] data)
        {
            // The size goes into the entry's header, so it must be set before PutNextEntry writes
            // it; CloseEntry then pads the entry to a full tar block.
            TarEntry entry = TarEntry.CreateTarEntry(name);
            entry.Size = data.Length;
            tar.PutNextEntry(entry);
            tar.Write(data, 0, data.Length);
            tar.CloseEntry();
        }

        private static void OpenSystemSettings()
        {
            // The settings view needs half a second of frames before its left bar can be clicked;
            // the system tab then gets 0.1 s.
            Ui.Click("UIViewRoot/ViewMenu/SettingButton");
            EngineLoop.Run(0.5f);
            Ui.Click(Setting + "/LeftBar/System");
            EngineLoop.Run(0.1f);
        }

        private static void LeavePage()
        {
            // Exits only when the firmware view is open, so it can be called again during cleanup.
            if (GameObject.Find(View) != null)
            {
                Ui.Click(View + "/ExitButton");
                EngineLoop.Run(0.1f);
            }
        }

        /// <summary>
        /// Runs test with the robot connected and a firmware server holding what publish puts in its
        /// folder, on the firmware page the settings' firmware row opens.
        /// </summary>
        private static void OnFirmwarePage(Action<string> publish, Action test)
        {
            WithFirmwareServer(publish, () =>
            {
                // Connects first so the firmware page opens with the robot's version known, then
                // opens the page from the system tab row.
                Robot.Connect();
                EngineLoop.Run(0.1f);
                OpenSystemSettings();
                Ui.Click(SystemTab + "FirmwareVersionNode");
                test();
            });
        }

        /// <summary>
        /// Runs test with a firmware server holding what publish puts in its folder; then back to the
        /// menu, the robot at its power-on firmware and the server's release the same.
        /// </summary>
        private static void WithFirmwareServer(Action<string> publish, Action test)
        {
            // A new GUID in N format gives each call its own folder, so leftovers from one run
            // cannot feed another.
            string folder = Path.Combine(Path.GetTempPath(), "firmware-server-" + Guid.NewGuid().ToString("N"));
            // The old URL and link state are saved here so the finally block can restore them.
            string oldURL = Environment.GetEnvironmentVariable("ROBOT_SERVER_URL");
            bool wasConnected = Robot.IsConnected;
            using (FirmwareServer server = FirmwareServer.Start(folder))
            {
                try
                {
                    publish(folder);
                    // Set after publishing, so the app's first request finds the release already
                    // in place.
                    Environment.SetEnvironmentVariable("ROBOT_SERVER_URL", server.BaseURL);
                    test();
                }
                finally
                {
                    // Cleanup order: leave the page, set the robot back to the power-on version,
                    // republish that version with a good md5, send the firmware-upgrade event with
                    // true and run frames, leave any firmware view that is open again, restore the
                    // URL, restore the link state, then delete the folder.
                    LeavePage();
                    Robot.Set(Robot.FirmwareVersionKey, "\"" + PowerOnVersion + "\"");
                    Publish(folder, PowerOnVersion, true);
                    EventMachine.SendEvent(CommonEventID.Event_Logic_FirmwareUpgrade, true);
                    EngineLoop.Run(0.2f);
                    LeavePage();
                    Environment.SetEnvironmentVariable("ROBOT_SERVER_URL", oldURL);
                    if (!wasConnected)
                    {
                        Robot.Disconnect();
                    }
                    EngineLoop.Run(0.1f);
                    // Deletes recursively; this happens before the server is disposed at the end
                    // of the using block.
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void MenuShowsTheRobotsFirmwareVersionAndNAWithoutARobot()
        {
            MainThread.InApp(() =>
            {
                bool wasConnected = Robot.IsConnected;
                try
                {
                    // With no robot the menu is expected to show N/A.
                    Robot.Disconnect();
                    RestartMenu();
                    Assert.Equal("N/A", MenuFirmVersion());

                    Robot.Connect();
                    RestartMenu();
                    // Connected, the menu shows the robot's reported version, and the app stores
                    // it in its player prefs under Common.FirmwareVersionKey.
                    Assert.Equal(PowerOnVersion, MenuFirmVersion());
                    Assert.Equal(PowerOnVersion, BRIRERELPlayerPrefs.GetString(Common.FirmwareVersionKey));
                }
                finally
                {
                    if (!wasConnected)
                    {
                        Robot.Disconnect();
                    }
                    EngineLoop.Run(0.1f);
                }
            });
        }

        [Fact]
        public void MenuShowsZerosWhenTheConnectedRobotsCfgQueryFails()
        {
            MainThread.InApp(() =>
            {
                bool wasConnected = Robot.IsConnected;
                try
                {
                    Robot.Connect();
                    Robot.Fail(Robot.FirmwareVersionKey, RobotError.Rejected);
                    RestartMenu();
                    Assert.Equal("00.00.00", MenuFirmVersion());
                }
                finally
                {
                    // Clears the forced error before anything else, so the other tests get answers
                    // again.
                    Robot.Fail(Robot.FirmwareVersionKey, RobotError.None);
                    if (!wasConnected)
                    {
                        Robot.Disconnect();
                    }
                    EngineLoop.Run(0.1f);
                }
            });
        }

        [Fact]
        public void NewerPackageIsDownloadedUnpackedAndSentToTheRobotAndEndsInLatestVersion()
        {
            MainThread.InApp(() =>
            {
                List<int> upload = new List<int>();
                List<int> upgrade = new List<int>();
                // Each handler records the percentage carried by its progress event, in the order
                // the events arrive.
                BaseEventMachine.OnEvent onUpload = args => upload.Add((int)args[0]);
                BaseEventMachine.OnEvent onUpgrade = args => upgrade.Add((int)args[0]);
                EventMachine.Register(FUEventID.Event_UploadProgress, onUpload);
                EventMachine.Register(FUEventID.Event_UpgradeProgress, onUpgrade);
                try
                {
                    OnFirmwarePage(folder => Publish(folder, "01.01.0600", true, true), () =>
                    {
                        // The page first finds the newer release on the server and shows the state
                        // that offers a download.
                        Assert.True(EngineLoop.RunUntil(() => ViewText("State") == Lang("firmware_upgrade_state_havenewcfgdown"), 1f));
                        Assert.Equal("01.01.0600", ViewText("Version"));
                        // An enforced newer release keeps the modules closed until the robot runs it.
                        Assert.Equal(-1, GlobeValue.VersionComparison);

                        // Download, then install; each state change is waited for, 1 s and 3 s at
                        // most.
                        Ui.Click(View + "/DownButton");
                        Assert.True(EngineLoop.RunUntil(() => ViewText("State") == Lang("firmware_upgrade_state_waitinstall"), 1f));
                        Ui.Click(View + "/UpdateButton");
                        Assert.True(EngineLoop.RunUntil(() => ViewText("State") == Lang("firmware_upgrade_state_lastversion"), 3f));

                        // Both upload and upgrade are expected to report 0, 25, 50, 75 and 100, in
                        // that order and with no repeats.
                        Assert.Equal(new[] { 0, 25, 50, 75, 100 }, upload);
                        Assert.Equal(new[] { 0, 25, 50, 75, 100 }, upgrade);
                        Assert.Equal("01.01.0600", ViewText("Version"));
                        Assert.Equal("{\"value\":\"01.01.0600\"}", Robot.Get(Robot.FirmwareVersionKey));
                        // VersionComparison moves from -1 to 0 once the robot runs the release the
                        // server holds.
                        Assert.Equal(0, GlobeValue.VersionComparison);
                    });
                }
                finally
                {
                    // Unregistered after OnFirmwarePage's cleanup has run, so any progress from
                    // that cleanup is recorded into lists that are no longer checked.
                    EventMachine.Unregister(FUEventID.Event_UploadProgress, onUpload);
                    EventMachine.Unregister(FUEventID.Event_UpgradeProgress, onUpgrade);
                }
            });
        }

        [Fact]
        public void EnforcedReleaseClosesDriveFromTheLinkUpUntilTheUpgradeTheSystemTabShows()
        {
            MainThread.InApp(() =>
            {
                WithFirmwareServer(folder => Publish(folder, "01.01.0600", true, true), () =>
                {
                    // The robot comes in reach: no visit to the firmware page.
                    Robot.Disconnect();
                    // Disconnecting and connecting again makes the app meet the robot while the
                    // enforced release is on the server.
                    Robot.Connect();
                    EngineLoop.Run(0.5f);
                    Ui.Click("UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterSinglePlayer");
                    EngineLoop.Run(0.5f);
                    // Entering single player is refused with the version-mismatch prompt.
                    Assert.Equal(Lang("common_popup_version_mismatch_desc"), Ui.TextOf(Prompt + "/BackGround/ContentText"));
                    Ui.Click(Prompt + "/BackGroundCopy/Panel/OKButton");

                    OpenSystemSettings();
                    // Before the upgrade the system tab still shows the power-on version.
                    Assert.Equal(PowerOnVersion, Ui.TextOf(SystemTab + "FirmwareVersionNode/Text"));
                    Ui.Click(SystemTab + "FirmwareVersionNode");
                    Ui.Click(View + "/DownButton");
                    Assert.True(EngineLoop.RunUntil(() => ViewText("State") == Lang("firmware_upgrade_state_waitinstall"), 1f));
                    Ui.Click(View + "/UpdateButton");
                    Assert.True(EngineLoop.RunUntil(() => ViewText("State") == Lang("firmware_upgrade_state_lastversion"), 3f));
                    LeavePage();
                    OpenSystemSettings();
                    // The system tab is reopened so it reads the version again after the upgrade.
                    Assert.Equal("01.01.0600", Ui.TextOf(SystemTab + "FirmwareVersionNode/Text"));
                    Ui.Click(Setting + "/TopBar/CloseButton");
                    EngineLoop.Run(0.5f);

                    // Entering single player must now work; Leave returns to the menu before
                    // cleanup.
                    SinglePlayerTests.EnterSinglePlayer();
                    SinglePlayerTests.Leave();
                });
            });
        }

        [Fact]
        public void SameVersionOnTheServerSaysLatestVersionAtOnce()
        {
            MainThread.InApp(() =>
            {
                OnFirmwarePage(folder => Publish(folder, PowerOnVersion, true), () =>
                {
                    // The limit is only 0.2 s: with the same version on the server the page must
                    // show the latest-version state almost at once.
                    Assert.True(EngineLoop.RunUntil(() => ViewText("State") == Lang("firmware_upgrade_state_lastversion"), 0.2f));
                });
            });
        }

        [Fact]
        public void PackageWhoseMd5DoesNotMatchIsRefused()
        {
            MainThread.InApp(() =>
            {
                OnFirmwarePage(folder => Publish(folder, "01.01.0600", false), () =>
                {
                    // The CFG check still offers the download; the md5 is checked only once the
                    // package is downloaded.
                    Assert.True(EngineLoop.RunUntil(() => ViewText("State") == Lang("firmware_upgrade_state_havenewcfgdown"), 1f));
                    Ui.Click(View + "/DownButton");
                    EngineLoop.Run(0.5f);
                    // After the refused download the state stays on the download offer and the
                    // tips show the invalid-package text.
                    Assert.Equal(Lang("firmware_upgrade_state_havenewcfgdown"), ViewText("State"));
                    Assert.Equal(Lang("firmware_upgrade_tips_package_invalid"), ViewText("Tips"));
                    // Nothing is left unpacked under the app's Firmware folder for this device.
                    Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "Firmware", Robot.FirmwareDeviceId)));
                    Ui.Click(View + "/UpdateButton");
                    EngineLoop.Run(0.5f);
                    // Pressing update after the refusal must not change the robot's version.
                    Assert.Equal("{\"value\":\"" + PowerOnVersion + "\"}", Robot.Get(Robot.FirmwareVersionKey));
                });
            });
        }

        [Fact]
        public void SettingsShowTheGamePadsFirmwareVersionAndStartItsUpgrade()
        {
            MainThread.InApp(() =>
            {
                bool wasConnected = Robot.IsConnected;
                try
                {
                    Robot.Connect();
                    // The gamepad must be reported connected before the settings open, so its
                    // firmware row is filled when the tab is built.
                    Robot.Set("BRIRERELRobomasterGamePadConnection", "true");
                    Robot.Set(Robot.GamePadFirmwareVersionKey, "\"01.00.0200\"");
                    OpenSystemSettings();
                    Transform node = GameObject.Find(SystemTab + "FirmwareGamePadNode").transform;
                    Assert.Equal("Gamepad Firmware 01.00.0200", node.Find("Name").GetComponent<Text>().text);
                    Assert.True(node.Find("Status").gameObject.activeSelf);

                    // One frame lets the confirmation prompt appear before its OK button is
                    // clicked.
                    Ui.Click(SystemTab + "FirmwareGamePadNode/Status");
                    EngineLoop.Step();
                    Ui.Click(Prompt + "/BackGroundCopy/SelectPanel/OKButton");
                    // The test expects the row to change to version 01.00.0300 within 1 s and show
                    // the latest-version text.
                    Assert.True(EngineLoop.RunUntil(() => node.Find("Name").GetComponent<Text>().text == "Gamepad Firmware 01.00.0300", 1f));
                    Assert.Equal(Lang("setting_system_gamepad_firmware_lastvesion"), node.Find("newStatus").GetComponent<Text>().text);
                }
                finally
                {
                    // Closes settings only if still open, then clears the gamepad connection and
                    // restores the link state.
                    if (GameObject.Find(Setting) != null)
                    {
                        Ui.Click(Setting + "/TopBar/CloseButton");
                    }
                    Robot.Set("BRIRERELRobomasterGamePadConnection", "false");
                    if (!wasConnected)
                    {
                        Robot.Disconnect();
                    }
                    EngineLoop.Run(0.5f);
                }
            });
        }

        [Fact]
        public void CfgParserReadsAGoodCfgAndRefusesABadOne()
        {
            MainThread.Run(() =>
            {
                FirmwareRelease release = null;
                // The second argument is a path prefix; it is placed before version/main.bin in
                // the module's file name.
                Assert.True(FirmwareUtils.ParserCFGByContent(Cfg("01.02.0003", "abc", 12, true), "fw/", ref release));
                Assert.Equal(Robot.FirmwareDeviceId, release.deviceid);
                Assert.Equal("01.02.0003", release.version);
                Assert.Equal("1", release.enforce);
                // Assert.Single also checks that exactly one module was parsed.
                FirmwareModule module = Assert.Single(release.mModuleList);
                Assert.Equal("fw/01.02.0003/main.bin", module.filename);
                Assert.Equal(12, module.size);
                Assert.Equal("abc", module.md5);

                FirmwareRelease bad = null;
                // A release with no brirerel and device root is refused, as is an XML text cut off
                // before it closes.
                Assert.False(FirmwareUtils.ParserCFGByContent("<release version=\"1\"/>", "", ref bad));
                Assert.False(FirmwareUtils.ParserCFGByContent("<brirerel><device id=\"x\">", "", ref bad));
            });
        }

        [Fact]
        public void CompareVersionComparesTheSharedFieldsAsNumbers()
        {
            // Fields are compared as numbers from the left: 0600 is greater than 0500, so 1.
            Assert.Equal(1, FirmwareUtils.CompareVersion("01.01.0600", "01.01.0500"));
            // 1 equals 01, then 1 is less than 2, so -1.
            Assert.Equal(-1, FirmwareUtils.CompareVersion("01.01.0500", "1.2"));
            // Only the fields both versions have count: 1 and 2 match and the third field of the
            // other is ignored, so 0; the last case expects 0 as well.
            Assert.Equal(0, FirmwareUtils.CompareVersion("1.2", "01.02.0005"));
            Assert.Equal(0, FirmwareUtils.CompareVersion("", "01.01.0500"));
        }
    }
}
