/*
 * Tests the main menu inside the booted app. They cover entering modules from the menu and coming
 * back, restarting the current module, and blocking a module on a version mismatch. They also
 * cover prompts with their callbacks, the loading view, quitting on Escape, the firmware check for
 * a feature, and toasts. Every test runs through MainThread.InApp and leaves the app on the menu
 * with no prompt open, because the next test starts from that state. Shared switches such as
 * GlobeValue.VersionComparison, EngineLoop.QuitRequested and the stored firmware version are reset
 * in finally blocks, so a failed assertion does not leak into later tests.
 */
using System;
using System.IO;

using UnityEngine;
using Xunit;

using Base.TOOL;
using COMMON;
using LOGIC;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Root of the shared prompt view; its text sits under BackGround, and its buttons under
        /// BackGroundCopy, in Panel for one button or SelectPanel for two.
        /// </summary>
        private const string Prompt = "UIViewRoot/ViewInfoShow/InfoShowNode";

        /// <summary>
        /// As the host's `click` command: pointer down, up and click, then one frame.
        /// </summary>
        private static void Key(KeyCode key)
        {
            // Feeds one "key" line to the host console and throws its output away.
            EngineConsole.Run(new StringReader("key " + key + "\n"), TextWriter.Null);
        }

        /// <summary>
        /// Each row gives the menu button, the module it should start and the view that module
        /// opens.
        /// </summary>
        [Theory]
        [InlineData("Scroll View/Viewport/Content/ButtonEnterSinglePlayer", ModuleType.MT_SinglePlayer, "ViewSinglePlayer")]
        [InlineData("AcademyButton", ModuleType.MT_Drama, "ViewDrama")]
        public void ModuleButtonEntersTheModuleAndEnterMenuComesBack(string button, ModuleType module, string view)
        {
            MainThread.InApp(() =>
            {
                Ui.Click("UIViewRoot/ViewMenu/" + button);
                EngineLoop.Run(1f);
                Assert.Equal(module, LogicRoot.Instance.CurrentModule);
                Assert.NotNull(GameObject.Find("UIViewRoot/" + view));
                // Entering a module closes the menu view, so only one of the two views exists at a
                // time.
                Assert.Null(GameObject.Find("UIViewRoot/ViewMenu"));

                EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
                EngineLoop.Run(0.5f);
                Assert.Equal(ModuleType.MT_Menu, LogicRoot.Instance.CurrentModule);
                Assert.Null(GameObject.Find("UIViewRoot/" + view));
                Assert.NotNull(GameObject.Find("UIViewRoot/ViewMenu"));
            });
        }

        [Fact]
        public void EnteringTheCurrentModuleAgainRestartsItWithANewView()
        {
            MainThread.InApp(() =>
            {
                // The menu is the current module here; sending EnterMenu again must build a fresh
                // ViewMenu object, which NotSame checks against the one found before.
                GameObject menu = GameObject.Find("UIViewRoot/ViewMenu");
                EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
                EngineLoop.Run(0.2f);
                GameObject again = GameObject.Find("UIViewRoot/ViewMenu");
                Assert.NotNull(again);
                Assert.NotSame(menu, again);
            });
        }

        [Fact]
        public void VersionMismatchShowsThePromptInsteadOfEnteringTheModule()
        {
            MainThread.InApp(() =>
            {
                // A comparison of -1 stands for a mismatch; it is reset to 0 in finally so that
                // later tests can enter modules even if an assertion here fails.
                GlobeValue.VersionComparison = -1;
                try
                {
                    Ui.Click("UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterBattle");
                    EngineLoop.Run(1f);
                    Assert.Equal(ModuleType.MT_Menu, LogicRoot.Instance.CurrentModule);
                    Assert.Equal(Languages.GetTextByKey("common_popup_version_mismatch_desc"), Ui.TextOf(Prompt + "/BackGround/ContentText"));
                }
                finally
                {
                    GlobeValue.VersionComparison = 0;
                }
                // The prompt stays open after the reset, so it is closed here and the menu is left
                // clean.
                Ui.Click(Prompt + "/BackGroundCopy/Panel/OKButton");
                EngineLoop.Run(0.5f);
                Assert.Null(GameObject.Find("UIViewRoot/ViewInfoShow"));
            });
        }

        [Fact]
        public void PromptButtonsRunTheirCallbackAndCloseAndLoadingCoversAModuleStart()
        {
            MainThread.InApp(() =>
            {
                // Each callback appends its tag, so the final string shows both which callbacks
                // ran and in what order.
                string calls = "";
                COMMON.InfoShow.ShowPrompt("note", () => calls += "note-ok ");
                // The prompt is built on the next frame, so one step is needed before its button
                // can be clicked.
                EngineLoop.Step();
                Ui.Click(Prompt + "/BackGroundCopy/Panel/OKButton");
                EngineLoop.Run(0.5f);
                Assert.Null(GameObject.Find("UIViewRoot/ViewInfoShow"));

                COMMON.InfoShow.ShowSelectPrompt("ask", () => calls += "ok ", () => calls += "cancel ");
                EngineLoop.Step();
                Ui.Click(Prompt + "/BackGroundCopy/SelectPanel/OKButton");
                EngineLoop.Run(0.5f);
                COMMON.InfoShow.ShowSelectPrompt("ask", () => calls += "ok ", () => calls += "cancel ");
                EngineLoop.Step();
                Ui.Click(Prompt + "/BackGroundCopy/SelectPanel/CancelButton");
                EngineLoop.Run(0.5f);

                Assert.Equal("note-ok ok cancel ", calls);
                Assert.Null(GameObject.Find("UIViewRoot/ViewInfoShow"));

                // The loading view is up while a module starts and goes once the module's view is open.
                bool loading = false;
                // The handler samples whether the loading view exists at the moment a module state
                // is entered; it is removed right after the click, so later tests do not run it.
                BaseEventMachine.OnEvent onStart = args => loading = GameObject.Find("UIViewRoot/ViewLoading") != null;
                EventMachine.Register(CommonEventID.Event_Logic_StateEnter, onStart);
                Ui.Click("UIViewRoot/ViewMenu/MediaLibraryButton");
                EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, onStart);
                Assert.True(loading);
                // By the time the click returns, the loading view is already gone again.
                Assert.Null(GameObject.Find("UIViewRoot/ViewLoading"));
                Ui.Click("UIViewRoot/ViewMediaLibrary/BackButton");
                EngineLoop.Run(0.5f);
            });
        }

        [Fact]
        public void EscapeOnTheMenuAsksAndConfirmingQuits()
        {
            MainThread.InApp(() =>
            {
                // Escape on the menu asks before quitting.
                Key(KeyCode.Escape);
                EngineLoop.Step();
                Assert.Equal(Languages.GetTextByKey("menu_popup_quit_desc"), Ui.TextOf(Prompt + "/BackGround/ContentText"));
                try
                {
                    Ui.Click(Prompt + "/BackGroundCopy/SelectPanel/OKButton");
                    Assert.True(EngineLoop.QuitRequested);
                }
                finally
                {
                    // The flag is cleared whatever happens, otherwise the engine loop would treat
                    // later tests as quitting.
                    EngineLoop.QuitRequested = false;
                }
                EngineLoop.Run(0.5f);
            });
        }

        [Fact]
        public void FunctionVersionCheckComparesTheStoredFirmwareVersion()
        {
            MainThread.InApp(() =>
            {
                bool? result = null;
                Action<bool> ret = valid => result = valid;
                try
                {
                    // With "00.05.0030" stored and "00.05.0028" needed, the check passes and shows
                    // no prompt; with "00.05.0027" it fails and a prompt appears on the next
                    // frame.
                    BRIRERELPlayerPrefs.SetString(Common.FirmwareVersionKey, "00.05.0030");
                    EventMachine.SendEvent(CommonEventID.Event_CheckFunctionVersionIsVaild, "00.05.0028", ret);
                    Assert.True(result);
                    Assert.Null(GameObject.Find("UIViewRoot/ViewInfoShow"));

                    BRIRERELPlayerPrefs.SetString(Common.FirmwareVersionKey, "00.05.0027");
                    EventMachine.SendEvent(CommonEventID.Event_CheckFunctionVersionIsVaild, "00.05.0028", ret);
                    Assert.False(result);
                    EngineLoop.Step();
                    Assert.Equal(Languages.GetTextByKey("common_popup_function_version_low_desc"), Ui.TextOf(Prompt + "/BackGround/ContentText"));
                }
                finally
                {
                    // The key is deleted and the prompt closed, so the next test starts without a
                    // stored firmware version or an open prompt.
                    BRIRERELPlayerPrefs.DeleteKey(Common.FirmwareVersionKey);
                    COMMON.InfoShow.ClosePrompt();
                    EngineLoop.Step();
                }
            });
        }

        [Fact]
        public void ToastGoesAfterItsTimeAndResidentToastStaysUntilCleared()
        {
            MainThread.InApp(() =>
            {
                Toast.MakeMessage("hello", ToastSheme.Normal);
                Toast.MakeResidentMessage("stay");
                EngineLoop.Step();
                Assert.Equal("hello", Ui.TextOf("UIViewRoot/ViewToast/Toast"));
                Assert.Equal("stay", Ui.TextOf("UIViewRoot/ViewToast/ResidentToast"));

                // After 2.5 seconds the normal toast has gone, but the resident one stays until it
                // is cleared explicitly.
                EngineLoop.Run(2.5f);
                Assert.Null(GameObject.Find("UIViewRoot/ViewToast/Toast"));
                Assert.NotNull(GameObject.Find("UIViewRoot/ViewToast/ResidentToast"));

                Toast.ClearCurrentResidentMessage();
                EngineLoop.Step();
                Assert.Null(GameObject.Find("UIViewRoot/ViewToast/ResidentToast"));
            });
        }
    }
}
