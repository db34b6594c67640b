using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Xunit;

using Base.AppService;
using Base.TOOL;
using BRIREREL;
using BRIREREL.Features;
using COMMON;
using RobotStandIn;
using ServerStandIn;

namespace Tests
{
    /// <summary>
    /// The maker's servers, reached through the stand-ins the test process starts (ROBOT_SERVER_URL).
    /// </summary>
    public class ServersTests
    {
        private const string Prompt = "UIViewRoot/ViewInfoShow/InfoShowNode";
        private const string Account = "UIViewRoot/ViewAccount";

        [Fact]
        public void BulletinsOfTheUserLanguageAreCountedUntilRead()
        {
            MainThread.InApp(() =>
            {
                // The badge text under the settings screen's bulletin button, which shows how many
                // bulletins are unread.
                const string badge = "UIViewRoot/ViewSetting/TopBar/bulletinButton/badageNumberSingle/Text";
                // Fetched when the app started: the expired one is dropped, the newest comes first.
                EngineLoop.Run(1f);
                List<BRIRERELBulletin> english = BRIRERELBulletinManager.DefaultManager().GetBulletins(BRIRERELLanguageType.en);
                Assert.Equal(new[] { "tips", "welcome" }, english.Select(b => b.GUID));

                Languages.SetCurrentLanguageType(BRIRERELLanguageType.en);
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
                EngineLoop.Step();
                try
                {
                    // The badge counts the unread bulletins of the current language: two in
                    // English and one in Chinese.
                    Assert.Equal("2", Ui.TextOf(badge));
                    Languages.SetCurrentLanguageType(BRIRERELLanguageType.zh);
                    Assert.Equal("1", Ui.TextOf(badge));
                    Languages.SetCurrentLanguageType(BRIRERELLanguageType.en);

                    // The settings screen's bulletin button: the bulletins shown are read.
                    Ui.Click("UIViewRoot/ViewSetting/TopBar/bulletinButton");
                    Assert.Equal("Hold the fire button for a burst.", Ui.TextOf("UIViewRoot/ViewBulletin/List/tips/Content"));
                    Assert.Equal("Welcome", Ui.TextOf("UIViewRoot/ViewBulletin/List/welcome/Title"));
                    // The list is expected to hold three children.
                    Assert.Equal(3, GameObject.Find("UIViewRoot/ViewBulletin/List").transform.childCount);
                    // After the bulletins are shown they count as read, and the badge text is no
                    // longer found.
                    Assert.Null(Ui.TextOf(badge));
                    Ui.Click("UIViewRoot/ViewBulletin/CloseButton");
                    Assert.Null(GameObject.Find("UIViewRoot/ViewBulletin"));
                }
                finally
                {
                    // English is restored and the settings view closed even if an assertion fails.
                    Languages.SetCurrentLanguageType(BRIRERELLanguageType.en);
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Setting);
                    EngineLoop.Step();
                }
            });
        }

        [Fact]
        public void AnalyticsEventsGoToTheServerOnlyAfterConsent()
        {
            MainThread.InApp(() =>
            {
                Dictionary<string, string> usage = new Dictionary<string, string> { { "type", "test" } };
                try
                {
                    EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", usage);
                    EngineLoop.Step();
                    Assert.DoesNotContain("rm_app_setting_usage", Servers.AnalyticsEvents());

                    // Accepting the privacy prompt gives consent, after which the same event is
                    // sent.
                    EventMachine.SendEvent(CommonEventID.Event_PrivicayRequest);
                    EngineLoop.Step();
                    Ui.Click(Prompt + "/BackGroundCopy/SelectPanel/OKButton");
                    EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", usage);
                    EngineLoop.Step();
                    Assert.Contains("rm_app_setting_usage", Servers.AnalyticsEvents());

                    // Consent withdrawn in the settings: nothing more goes out.
                    SettingManager.SetValue(false, "System", "ProductImprove");
                    // The count is taken after consent is withdrawn, so any further event would
                    // raise it.
                    int sent = Servers.AnalyticsEvents().Count;
                    EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", usage);
                    EngineLoop.Step();
                    Assert.Equal(sent, Servers.AnalyticsEvents().Count);
                }
                finally
                {
                    // Consent is switched off again, so no later test sends analytics.
                    SettingManager.SetValue(false, "System", "ProductImprove");
                }
            });
        }

        /// <summary>Signs in, opens the account view from the menu and saves the name; returns the toasts made.</summary>
        private static List<string> SaveNameAs(string token, string name)
        {
            // Only toasts made while the handler is registered are collected; it is removed in
            // finally so no handler leaks into later tests.
            List<string> toasts = new List<string>();
            BaseEventMachine.OnEvent onToast = args => toasts.Add(((ToastEntity)args[0]).content);
            EventMachine.Register(CommonEventID.Event_UIView_Toast, onToast);
            try
            {
                // The account button lives on the menu, so the menu is entered first if its view
                // is absent.
                if (GameObject.Find("UIViewRoot/ViewMenu") == null)
                {
                    EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
                    EngineLoop.Run(0.5f);
                }
                // Signs in by setting the profile models directly with the given token; the name
                // starts as "Ada".
                Singleton<AccountManager>.Instance.SetModels(new SignProfileModel { token = token, user_id = "u1" }, new DalmeriaProfileModel { name = "Ada" });
                Ui.Click("UIViewRoot/ViewMenu/customButton");
                // The field's text is set directly rather than typed, and Save then reads it.
                GameObject.Find(Account + "/Mask/MoveRoot/CellList/NameInputField").GetComponent<InputField>().text = name;
                Ui.Click(Account + "/SaveButton");
                EngineLoop.Step();
            }
            finally
            {
                EventMachine.Unregister(CommonEventID.Event_UIView_Toast, onToast);
            }
            return toasts;
        }

        private static void SignOutAndCloseTheAccountView()
        {
            // The close is sent only when the view exists.
            if (UI.UIViewRoot.Instance.ViewIsExist(ModuleType.MT_Account))
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Account);
            }
            Singleton<AccountManager>.Instance.DeleteModelsInFileAndMemory();
            // Lets 2.5 seconds of frames run, the time after which the toast test finds a normal
            // toast gone.
            EngineLoop.Run(2.5f);
        }

        [Fact]
        public void EmptyNameAsksForANameAndSendsNothing()
        {
            MainThread.InApp(() =>
            {
                // The request count is taken before saving, so the assertion can show that no new
                // update was sent.
                int sent = Servers.Received(Servers.UpdateUserInfoPath).Count;
                try
                {
                    // A name of blanks counts as empty: exactly one toast asks for a name.
                    Assert.Equal(new[] { Languages.GetTextByKey("account_name_none_toast") }, SaveNameAs("token-empty-name", "   "));
                    Assert.Equal(sent, Servers.Received(Servers.UpdateUserInfoPath).Count);
                }
                finally
                {
                    SignOutAndCloseTheAccountView();
                }
            });
        }

        [Fact]
        public void SignedInProfileIsKeptAndAnnouncedAcrossAStart()
        {
            MainThread.InApp(() =>
            {
                const string menuName = "UIViewRoot/ViewMenu/customButton/Text";
                const string cells = Account + "/Mask/MoveRoot/CellList";
                const string avatars = Account + "/AvatarsGroup/Scroll View/Viewport/Content/";
                AccountManager account = Singleton<AccountManager>.Instance;
                bool announced = false;
                BaseEventMachine.OnEvent onLogin = args => announced = true;
                try
                {
                    // Host console commands sign in, fill the name, swap the avatar from head0 to
                    // head2 and pick female, then Save stores the profile.
                    Ui.Command("login b@example.test right");
                    Ui.Click("UIViewRoot/ViewMenu/customButton");
                    Ui.Command("set \"" + cells + "/NameInputField\" Bea");
                    Ui.Click(cells + "/Avatar");
                    Ui.Command("set \"" + avatars + "head0\" false");
                    Ui.Command("set \"" + avatars + "head2\" true");
                    Ui.Click(Account + "/AvatarsGroup/ConfirmButton");
                    Ui.Click(cells + "/SexCell");
                    Ui.Command("set \"" + Account + "/SexToggleGroup/Scroll View/Viewport/Content/female\" true");
                    Ui.Click(Account + "/SaveButton");
                    EngineLoop.Step();
                    Assert.Equal("Bea", Ui.TextOf(menuName));
                    Assert.Equal("head2", GameObject.Find("UIViewRoot/ViewMenu/customButton/Image").GetComponent<Image>().sprite.name);

                    // At the menu's next start the saved login is read back and announced.
                    EventMachine.Register(CommonEventID.Event_Logic_LoginSucess, onLogin);
                    // Restarting the menu must read the saved login back and announce it; a sex of
                    // 1 matches the female pick above.
                    FirmwareTests.RestartMenu();
                    Assert.True(announced);
                    Assert.True(account.CheckIsLogin());
                    Assert.Equal("Bea", Ui.TextOf(menuName));
                    Assert.Equal(1, account.GetCurrentUserSex());
                }
                finally
                {
                    // The handler is removed and the session ended even on failure, so later tests
                    // start signed out.
                    EventMachine.Unregister(CommonEventID.Event_Logic_LoginSucess, onLogin);
                    SignOutAndCloseTheAccountView();
                }
            });
        }

        [Fact]
        public void ExpiredTokenLogsOut()
        {
            MainThread.InApp(() =>
            {
                bool loggedOut = false;
                BaseEventMachine.OnEvent onLogout = args => loggedOut = true;
                EventMachine.Register(CommonEventID.Event_Logic_Logout, onLogout);
                try
                {
                    SaveNameAs("token-expired", "Bob");
                    // Saving with this token brings up the invalid-token prompt, and its OK button
                    // logs out and closes the account view.
                    Assert.Equal(Languages.GetTextByKey("account_invaildtoken_popup_title"), Ui.TextOf(Prompt + "/BackGround/ContentText"));
                    Ui.Click(Prompt + "/BackGroundCopy/Panel/OKButton");
                    EngineLoop.Step();

                    Assert.True(loggedOut);
                    Assert.False(Singleton<AccountManager>.Instance.CheckIsLogin());
                    Assert.False(UI.UIViewRoot.Instance.ViewIsExist(ModuleType.MT_Account));
                }
                finally
                {
                    EventMachine.Unregister(CommonEventID.Event_Logic_Logout, onLogout);
                    SignOutAndCloseTheAccountView();
                }
            });
        }

        [Fact]
        public void RobotActivationIsSignedAndTheRefusalLeavesTheRobotUnactivated()
        {
            MainThread.InApp(() =>
            {
                // The log list and the request count are read first, so the assertions look only
                // at entries added by this test.
                List<string> log = BRIRERELControllerManager.Instance().GetActivationController().GetOfflineActivateLogs();
                int logged = log.Count;
                int sent = Servers.Received(Servers.RobotActivationPath).Count;
                // The robot is marked unactivated so that it asks for activation, and it is marked
                // activated again in finally.
                Robot.Set("BRIRERELRobomasterSystemIsActivated", "false");
                try
                {
                    Robot.AskForActivation();
                    EngineLoop.Run(0.5f);

                    Assert.Equal("signature ok, refused", Servers.Received(Servers.RobotActivationPath).Skip(sent).Single().Note);
                    Assert.Contains(log.Skip(logged), line => line.StartsWith("Robot: Server Activate Failed"));
                    // The refusal leaves no activation result on the robot.
                    Assert.Empty(Robot.ActivationResults);
                }
                finally
                {
                    Robot.Set("BRIRERELRobomasterSystemIsActivated", "true");
                }
            });
        }

        [Fact]
        public void GamePadActivationIsSignedAndTheRefusalWritesNothingToTheGamePad()
        {
            MainThread.InApp(() =>
            {
                List<string> log = BRIRERELControllerManager.Instance().GetActivationController().GetOfflineActivateLogs();
                int logged = log.Count;
                int sent = Servers.Received(Servers.GamePadActivationPath).Count;
                // The robot's command record is cleared, so the final assertion sees only commands
                // sent during this test.
                Robot.ClearReceived();
                try
                {
                    Singleton<AccountManager>.Instance.SetModels(new SignProfileModel { token = "token-pad", user_id = "u1", email = "a@b.c" }, new DalmeriaProfileModel { name = "Ada" });
                    // A signed-in user, a firmware version and settings that say not activated
                    // together set off the gamepad activation.
                    Robot.Set("BRIRERELRobomasterGamePadFirmwareVersion", "\"01.02.0300\"");
                    Robot.Set("BRIRERELRobomasterGamePadActivationSettings", "{\"SerialNumber\":\"GP0001\",\"IsActivated\":false,\"ActivateTime\":1700000000}");
                    EngineLoop.Run(0.5f);

                    Assert.Equal("signature ok, refused", Servers.Received(Servers.GamePadActivationPath).Skip(sent).Single().Note);
                    Assert.Contains(log.Skip(logged), line => line.EndsWith("Error = activation refused"));
                    // After the refusal no activation settings are written back to the gamepad.
                    Assert.DoesNotContain(Robot.Received, command => command.Key == "BRIRERELRobomasterGamePadActivationSettings");
                }
                finally
                {
                    // Signs out so later tests start without this profile.
                    Singleton<AccountManager>.Instance.DeleteModelsInFileAndMemory();
                }
            });
        }
    }
}
