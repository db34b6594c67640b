/*
 * Drives the lab module end to end: entering from the menu, the program lists, deleting, saving
 * through the page, running on the robot, the FPV tool, imports, skills and the course and
 * feedback pages. The tests feed pages with SendMessageFromPage, as the web view would, and read
 * the answers from EvaluatedJS, the scripts the app ran in the page. Commands to the robot are
 * read from Robot.Received as key and JSON pairs, and robot pushes are made with Robot.Set. Each
 * test enters with EnterLab and removes the projects it made before it leaves through Leave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using Base.AppService;
using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using COMMON;
using LOGIC;
using Module.LAB;
using Module.LAB.Virtual;
using RobotStandIn;

namespace Tests
{
    /// <summary>
    /// The lab through the menu, the logic root, the event bus, the page controllers (fed as the page
    /// would through the web-view stand-in) and the robot stand-in.
    /// </summary>
    public class LabTests
    {
        private const string View = "UIViewRoot/ViewLAB";
        private const string BlockList = View + "/ProgramList/BlockListPanel/BlockScrollView/Viewport/Content";
        private const string PyCodeList = View + "/ProgramList/PyCodeListPanel/PyCodeScrollView/Viewport/Content";

        private static void EnterLab()
        {
            // Attach and Connect give the lab a robot before the menu button is clicked. The one
            // second lets the module switch finish before the check.
            Robot.Attach();
            Robot.Connect();
            Ui.Click("UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterLAB");
            EngineLoop.Run(1f);
            Assert.Equal(ModuleType.MT_LAB, LogicRoot.Instance.CurrentModule);
        }

        private static void Leave()
        {
            Ui.Click(View + "/ProgramList/TopBar/BackButton");
            // Half a second allows the return to the menu module to complete.
            EngineLoop.Run(0.5f);
            Assert.Equal(ModuleType.MT_Menu, LogicRoot.Instance.CurrentModule);
        }

        private static WebViewObject Page(string name)
        {
            return GameObject.Find(View + "/" + name).GetComponent<WebViewObject>();
        }

        private static JObject[] Told(string key)
        {
            // Parses the JSON of every command received under that key, in the order received, so
            // callers can take Single, Last or an index.
            return Robot.Received.Where(c => c.Key == key).Select(c => JObject.Parse(c.Json)).ToArray();
        }

        private static List<Transform> Rows(string content)
        {
            Transform list = GameObject.Find(content).transform;
            List<Transform> rows = new List<Transform>();
            // Inactive children are skipped, so only rows the list shows are counted and index 0
            // is the first visible row.
            for (int i = 0; i < list.childCount; i++)
            {
                if (list.GetChild(i).gameObject.activeSelf)
                {
                    rows.Add(list.GetChild(i));
                }
            }
            return rows;
        }

        private static string Title(Transform row)
        {
            return row.Find("Background/Title").GetComponent<Text>().text;
        }

        private static BRIRERELScratchProject SavedProgram(string title, DspCodeType type)
        {
            BRIRERELLabManager lab = BRIRERELLabManager.Instance;
            BRIRERELScratchProject project = lab.NewProject();
            // GetUnusedTitle may alter the given title, so tests compare against project.Title
            // rather than the argument.
            project.Title = lab.GetUnusedTitle(title, project.GuidNum);
            project.CodeType = type;
            project.PythonCode = "print('" + title + "')\n";
            lab.SaveProject(project);
            return project;
        }

        private static string Key(BRIRERELKeyChainIndex index)
        {
            return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(index);
        }

        [Fact]
        public void EnteringFromTheMenuListsTheProgramsAndDeletingOneDeletesItOnTheRobotToo()
        {
            MainThread.InApp(() =>
            {
                // kept is saved before doomed, and the list checked below shows doomed first; the
                // Python program appears only in the Python list.
                BRIRERELScratchProject kept = SavedProgram("kept", DspCodeType.Scratch);
                BRIRERELScratchProject doomed = SavedProgram("doomed", DspCodeType.Scratch);
                BRIRERELScratchProject python = SavedProgram("py", DspCodeType.Python);
                string doomedFile = BRIRERELLabManager.Instance.PathForProject(doomed);
                Assert.True(File.Exists(doomedFile));
                // Clearing here leaves the delete as the only scratch control command, so Single
                // can be used on it.
                Robot.ClearReceived();

                EnterLab();
                List<Transform> rows = Rows(BlockList);
                Assert.Equal(new[] { doomed.Title, kept.Title }, rows.Take(2).Select(Title));
                Ui.Click(View + "/ProgramList/TopBar/SwitchButton");
                Assert.Equal(python.Title, Title(Rows(PyCodeList)[0]));
                Ui.Click(View + "/ProgramList/TopBar/SwitchButton");

                // Row [0] is doomed. Its edit button opens the edit panel, and that panel's Delete
                // opens a confirmation alert.
                Ui.Click(BlockList + "/ButtonSample(Clone)[0]/Background/EditBtn");
                Ui.Click(View + "/ProgramList/Alerts/EditPanel/Content/Delete");
                Ui.Click(View + "/ProgramList/Alerts/DeleteAlert/Content/Confirm");
                EngineLoop.Run(0.5f);

                Assert.Equal(kept.Title, Title(Rows(BlockList)[0]));
                // Deleting removes the file and the manager's entry, and sends exactly one Delete
                // control command carrying the project's guid and sign.
                Assert.False(File.Exists(doomedFile));
                Assert.Null(BRIRERELLabManager.Instance.GetProjectByGuid(doomed.GuidNum));
                JObject delete = Told("BRIRERELRobomasterSystemControlScratch").Single();
                Assert.Equal((int)BRIRERELControlScratchType.Delete, (int)delete["type"]);
                Assert.Equal(doomed.GuidNum, (string)delete["guid"]);
                Assert.Equal(doomed.Sign, (string)delete["sign"]);

                Leave();
                // kept and python are removed through the manager after leaving, so no saved
                // program outlasts the test.
                BRIRERELLabManager.Instance.DeleteProject(kept);
                BRIRERELLabManager.Instance.DeleteProject(python);
            });
        }

        [Fact]
        public void ANewProgramSavedByThePageIsWrittenSignedAndEncryptedRunOnTheRobotListedAndReopenedAndATamperedFileIsRefused()
        {
            MainThread.InApp(() =>
            {
                EnterLab();
                WebViewObject page = Page("CodeModuleWebView");
                Ui.Click(View + "/ProgramList/TopBar/NewButton");
                // The New button shows the code page's web view and removes the program list from
                // the lab view.
                Assert.True(page.GetVisibility());
                Assert.Null(GameObject.Find(View + "/ProgramList"));

                // This save lacks the description, code type and guid. It is answered on its
                // callback id with the ArgumentIsMissing code and null data.
                page.SendMessageFromPage("saveDsp?pythonCode=print(0)&cb_id=malformed");
                Assert.Contains("jsbridge[\"malformed\"]({\"code\":" + (int)WebAckErrorType.ArgumentIsMissing + ",\"data\":null});", page.EvaluatedJS);
                // A complete save: the empty guid creates a new project and codeType 1 makes it
                // Python. The project becomes ScratchProjects[0] and the answer carries code 0.
                page.SendMessageFromPage("saveDsp?pythonCode=" + Uri.EscapeDataString("print(1)\n") + "&scratchDescription=" +
                    Uri.EscapeDataString("<xml/>") + "&codeType=1&guid=&cb_id=saved");
                EngineLoop.Step();

                BRIRERELScratchProject saved = BRIRERELLabManager.Instance.ScratchProjects[0];
                Assert.Equal(DspCodeType.Python, saved.CodeType);
                Assert.Contains("jsbridge[\"saved\"]({\"code\":0,\"data\":null});", page.EvaluatedJS);
                string file = BRIRERELLabManager.Instance.PathForProject(saved);
                // The stored file must not hold the code as plain text.
                Assert.DoesNotContain("print(1)", File.ReadAllText(file));

                Robot.ClearReceived();
                Ui.Click(View + "/CodePage/TopBar/TopButtons/RunOnCarButton");
                // Waits up to 3 seconds for the start command; the upload command carrying the
                // saved guid is checked as well.
                EngineLoop.RunUntil(() => Told("BRIRERELRobomasterSystemControlScratch").Length > 0, 3f);
                Assert.Equal(saved.GuidNum, (string)Told("BRIRERELRobomasterSystemUploadScratch").Single()["guid"]);
                Assert.Equal((int)BRIRERELControlScratchType.Start, (int)Told("BRIRERELRobomasterSystemControlScratch").Single()["type"]);
                EngineLoop.Run(0.3f);
                // After 0.3 seconds the run button reads Stop. Clicking it sends a Stop control
                // command, and the label returns to Run.
                Assert.Equal("Stop", Ui.TextOf(View + "/CodePage/TopBar/TopButtons/RunOnCarButton/Text"));
                Ui.Click(View + "/CodePage/TopBar/TopButtons/RunOnCarButton");
                Assert.Equal((int)BRIRERELControlScratchType.Stop, (int)Told("BRIRERELRobomasterSystemControlScratch").Last()["type"]);
                EngineLoop.Run(0.5f);
                Assert.Equal("Run", Ui.TextOf(View + "/CodePage/TopBar/TopButtons/RunOnCarButton/Text"));

                // The FPV tool: the robot's video over the expanded FPV panel; its back returns to the page.
                Ui.Click(View + "/CodePage/TopBar/TopButtons/FPVButton");
                // Opening FPV turns the robot's video on, hides the page, shows the fire panel and
                // unlocks the gun; the back button reverses all four.
                Assert.True(Robot.VideoOn);
                Assert.False(page.GetVisibility());
                Assert.NotNull(GameObject.Find(View + "/CodePage/FPVPanel/FirePanel"));
                Assert.False(RealController.Instance.GunLock);
                Ui.Click("UIViewRoot/ViewFPVTool/BackButton");
                Assert.False(Robot.VideoOn);
                Assert.True(page.GetVisibility());
                Assert.Null(GameObject.Find(View + "/CodePage/FPVPanel/FirePanel"));
                Assert.True(RealController.Instance.GunLock);

                Ui.Click(View + "/CodePage/TopBar/BackButton");
                Assert.False(page.GetVisibility());
                Ui.Click(View + "/ProgramList/TopBar/SwitchButton");
                Assert.Equal(saved.Title, Title(Rows(PyCodeList)[0]));
                Ui.Click(PyCodeList + "/ButtonSample(Clone)[0]");
                Assert.Equal(saved.Title, Ui.TextOf(View + "/CodePage/TopBar/TittleText"));
                Assert.True(page.GetVisibility());
                Ui.Click(View + "/CodePage/TopBar/BackButton");

                // A fresh manager reads the project back from disk, so this checks the stored code
                // and sign rather than the copy held in memory.
                BRIRERELScratchProject loaded = new BRIRERELLabManager().GetProjectByGuid(saved.GuidNum);
                Assert.Equal("print(1)\n", loaded.PythonCode);
                Assert.Equal(saved.Sign, loaded.Sign);

                string key = Key(BRIRERELKeyChainIndex.BRIRERELDspEncryptKey);
                string vector = Key(BRIRERELKeyChainIndex.BRIRERELDspEncryptVector);
                // The file is decrypted with the DSP key and vector, its code is changed, and it
                // is encrypted again with the same pair. It still decrypts, so the refusal comes
                // from the changed content, not from the encryption.
                string xml = AESCrypt.decryptAES(File.ReadAllText(file), key, vector, false);
                File.WriteAllText(file, AESCrypt.encryptAES(xml.Replace("print(1)", "print(2)"), key, vector, false));
                Assert.Null(new BRIRERELLabManager().GetProjectByGuid(saved.GuidNum));

                BRIRERELLabManager.Instance.DeleteProject(saved);
                Leave();
            });
        }

        [Fact]
        public void RunningUploadsAndStartsTheProgramPushesItsStateAndOutputToThePageAndStopStopsIt()
        {
            MainThread.InApp(() =>
            {
                EnterLab();
                WebViewObject page = Page("CodeModuleWebView");
                Robot.ClearReceived();
                // Subscribing with cb_id runState makes state changes come back as
                // jsbridge.runState(n) calls.
                page.SendMessageFromPage("subscribe?type=" + (int)WebViewSubscribeEventType.ScratchExecutionState + "&cb_id=runState");
                // With codeType 0 and an empty guid, the run creates a new project, uploads it and
                // starts it.
                page.SendMessageFromPage("runBlock?pythonCode=" + Uri.EscapeDataString("print('hi')\n") +
                    "&scratchDescription=" + Uri.EscapeDataString("<xml/>") + "&codeType=0&guid=&cb_id=run");
                EngineLoop.RunUntil(() => Told("BRIRERELRobomasterSystemControlScratch").Length > 0, 3f);
                EngineLoop.Run(0.3f);

                BRIRERELScratchProject project = BRIRERELLabManager.Instance.ScratchProjects[0];
                Assert.Equal(project.GuidNum, (string)Told("BRIRERELRobomasterSystemUploadScratch").Single()["guid"]);
                JObject start = Told("BRIRERELRobomasterSystemControlScratch").Single();
                Assert.Equal((int)BRIRERELControlScratchType.Start, (int)start["type"]);
                Assert.Equal(project.GuidNum, (string)start["guid"]);
                Assert.Contains("jsbridge.runState(" + (int)LABScriptState.Running + ");", page.EvaluatedJS);

                // The state push carries the project's guid as key and block b7, which reaches the
                // page as a glowBlock call. The output push comes back on the outputInfo callback.
                Robot.Set("BRIRERELRobomasterSystemScratchState", "{\"state\":2,\"key\":\"" + project.GuidNum + "\",\"blockId\":\"b7\",\"variables\":[],\"lists\":[],\"blockExecuteState\":1}");
                Robot.Set("BRIRERELRobomasterSystemScratchOutputInfo", "{\"infoType\":2,\"infoLevel\":1,\"infoContent\":\"hi\"}");
                EngineLoop.Run(0.3f);
                Assert.Contains(page.EvaluatedJS, js => js.StartsWith("jsbridge.glowBlock(") && js.Contains("\"id\":\"b7\",\"state\":1"));
                Assert.Contains("jsbridge[\"outputInfo\"]({\"type\":2,\"level\":1,\"content\":\"hi\"});", page.EvaluatedJS);

                // Stopping sends a Stop command, resets the page's step UI and reports Complete as
                // the latest run state.
                page.SendMessageFromPage("stopBlock?cb_id=stop");
                EngineLoop.Run(0.5f);
                Assert.Equal((int)BRIRERELControlScratchType.Stop, (int)Told("BRIRERELRobomasterSystemControlScratch").Last()["type"]);
                Assert.Contains("jsbridge.resetStepUi();", page.EvaluatedJS);
                Assert.Equal("jsbridge.runState(" + (int)LABScriptState.Complete + ");", page.EvaluatedJS.Last(js => js.StartsWith("jsbridge.runState(")));

                // A program the app does not hold is answered, and the state goes back to complete.
                page.SendMessageFromPage("runBlock?pythonCode=" + Uri.EscapeDataString("print('hi')\n") +
                    "&scratchDescription=" + Uri.EscapeDataString("<xml/>") + "&codeType=0&guid=gone&cb_id=runGone");
                EngineLoop.Run(0.5f);
                Assert.Contains(page.EvaluatedJS, js => js.StartsWith("jsbridge[\"runGone\"]("));
                Assert.Equal("jsbridge.runState(" + (int)LABScriptState.Complete + ");", page.EvaluatedJS.Last(js => js.StartsWith("jsbridge.runState(")));

                BRIRERELLabManager.Instance.DeleteProject(project);
                Leave();
            });
        }

        [Fact]
        public void GimbalAndDetectionPageMessagesReachTheRobotAndThePageGetsItsCallbacks()
        {
            MainThread.InApp(() =>
            {
                EnterLab();
                WebViewObject page = Page("CodeModuleWebView");
                // The gimbal attitude is pushed first and the received list cleared afterwards, so
                // only commands caused by the page messages below are counted.
                Robot.Set("BRIRERELGimbalAttitude", "{\"pitch\":20,\"yaw\":40,\"roll\":0,\"yawOpposite\":40,\"pitchSpeed\":0,\"yawSpeed\":0,\"rollSpeed\":0}");
                EngineLoop.Run(0.2f);
                Robot.ClearReceived();

                page.SendMessageFromPage("gimbal/resetGimbal");
                EngineLoop.Run(0.5f);
                Assert.Single(Robot.Received, c => c.Key == "BRIRERELGimbalResetPosition");
                // One reset must produce exactly one reset command and exactly one
                // continueNextStep call to the page.
                Assert.Single(page.EvaluatedJS, js => js == "continueNextStep();");

                // A request for face detection enables HeadAndShoulder detection on the robot.
                page.SendMessageFromPage("event/dection?type=" + (int)global::Virtual.VisualDectionHumanType.Face);
                page.SendMessageFromPage("event/attacked");
                EngineLoop.Run(0.3f);
                Assert.Equal((int)BRIRERELDetectionType.HeadAndShoulder, (int)Told("BRIRERELVisionDetectionEnable").Last()["type"]);
                // After the page's attacked event, a hit on armor index 5 comes back to the page
                // as continueCallback('attacked_5').
                Robot.Set("BRIRERELArmorUnderAttack", "{\"index\":5,\"attackType\":0,\"damage\":17,\"playerID\":0,\"teamID\":0,\"micValue\":0,\"accValue\":0}");
                EngineLoop.Run(0.3f);
                Assert.Contains("continueCallback('attacked_5');", page.EvaluatedJS);

                // control/stop switches detection to Off.
                page.SendMessageFromPage("control/stop");
                EngineLoop.Run(0.3f);
                Assert.Equal((int)BRIRERELDetectionType.Off, (int)Told("BRIRERELVisionDetectionEnable").Last()["type"]);
                Leave();
            });
        }

        [Fact]
        public void AnImportedDspIsListedAndInstallsAndUninstallsAsASkill()
        {
            MainThread.InApp(() =>
            {
                // Built and saved outside the lab store, to a uniquely named temp file encrypted
                // with the DSP key and vector.
                BRIRERELScratchProject shared = new BRIRERELScratchProject();
                shared.Title = "shared";
                shared.CodeType = DspCodeType.Python;
                shared.PythonCode = "print('shared')\n";
                string file = Path.Combine(Path.GetTempPath(), "lab-" + Guid.NewGuid().ToString("N") + ".dsp");
                shared.SaveWithAesEncrypt(file, Key(BRIRERELKeyChainIndex.BRIRERELDspEncryptKey), Key(BRIRERELKeyChainIndex.BRIRERELDspEncryptVector));

                EnterLab();
                WebViewObject page = Page("CodeModuleWebView");
                // Opening the file imports it with its guid kept. It is listed first in the Python
                // list, written to the lab store, and announced to the page by receiveDsp.
                Robot.OpenFiles(file);
                EngineLoop.Run(0.5f);
                BRIRERELScratchProject imported = BRIRERELLabManager.Instance.ScratchProjects[0];
                Assert.Equal(shared.GuidNum, imported.GuidNum);
                Assert.Equal(imported.Title, Title(Rows(PyCodeList)[0]));
                Assert.True(File.Exists(BRIRERELLabManager.Instance.PathForProject(imported)));
                Assert.Contains(page.EvaluatedJS, js => js.StartsWith("jsbridge[\"receiveDsp\"]") && js.Contains(imported.GuidNum));

                // type 1 puts the program in the robot's FpvSkill slot and marks it a skill; type
                // 0 below empties the slot and clears the mark.
                page.SendMessageFromPage("setProgramType?guid=" + imported.GuidNum + "&type=1&cb_id=skill");
                EngineLoop.Run(0.5f);
                Assert.Equal(imported.GuidNum, Robot.SkillSlots[(int)BrirerelScratchProjectSkillType.FpvSkill]);
                Assert.Contains("jsbridge[\"skill\"]({\"code\":0,\"data\":null});", page.EvaluatedJS);
                Assert.True(BRIRERELLabManager.Instance.IsSkill(imported));

                page.SendMessageFromPage("setProgramType?guid=" + imported.GuidNum + "&type=0&cb_id=normal");
                EngineLoop.Run(0.5f);
                Assert.False(Robot.SkillSlots.ContainsKey((int)BrirerelScratchProjectSkillType.FpvSkill));
                Assert.False(BRIRERELLabManager.Instance.IsSkill(imported));

                BRIRERELLabManager.Instance.DeleteProject(imported);
                File.Delete(file);
                Leave();
            });
        }

        [Fact]
        public void CourseAndFeedbackPagesOpenWithTheirRouteTokenAndDeviceInfo()
        {
            MainThread.InApp(() =>
            {
                // The current sign and profile models are kept so finally can restore them.
                AccountManager account = Singleton<AccountManager>.Instance;
                SignProfileModel sign = account.SignProfileModel;
                DalmeriaProfileModel profile = account.DalmeriaProfileModel;
                // The page base URL comes from this environment variable. The course page is the
                // base plus workbench.html#/guide, and the feedback page is the base plus
                // lead.html#/Feedback.
                Environment.SetEnvironmentVariable(BRIRERELLabManager.kPageURLSetting, "http://127.0.0.1:18981/lab/");
                try
                {
                    account.SetModels(new SignProfileModel { token = "token-42" }, profile);
                    EnterLab();
                    Assert.Equal("http://127.0.0.1:18981/lab/workbench.html#/guide", Page("CourseModuleWebView").Url);

                    // Opens the feedback page directly through the manager, over the lab view's
                    // rect.
                    U3DSingleton<VirtualControlManager>.Instance.LoadWebPageWithType(WebPageType.FeedbackPage, 0, 0, 0, 0,
                        GameObject.Find(View).GetComponent<RectTransform>());
                    EngineLoop.Run(0.5f);
                    WebViewObject feedback = Page("FeedbackModuleWebView");
                    Assert.Equal("http://127.0.0.1:18981/lab/lead.html#/Feedback", feedback.Url);
                    Assert.True(feedback.GetVisibility());
                    // The page receives the token set above.
                    Assert.Contains("jsbridge.loadFeedBack('token-42');", feedback.EvaluatedJS);

                    feedback.SendMessageFromPage("getSystemInfo?cb_id=info");
                    string js = feedback.EvaluatedJS.Last();
                    Assert.StartsWith("jsbridge[\"info\"](JSON.parse(", js);
                    // The answer has the form jsbridge["info"](JSON.parse(<string literal>)); and
                    // the prefix and the closing "));" are cut off. JToken then turns the literal
                    // into its JSON text, and JObject parses that text.
                    JObject info = JObject.Parse(JToken.Parse(js.Substring("jsbridge[\"info\"](JSON.parse(".Length, js.Length - "jsbridge[\"info\"](JSON.parse(".Length - "));".Length)).ToString());
                    Assert.Equal(Application.version, (string)info["appVersion"]);
                    Assert.Equal(SystemInfo.deviceModel, (string)info["deviceModule"]);
                    Assert.False(string.IsNullOrEmpty((string)info["firmwareVersion"]));
                    Leave();
                }
                finally
                {
                    // Runs even when a check fails, so neither the URL variable nor the account
                    // models leak into later tests.
                    Environment.SetEnvironmentVariable(BRIRERELLabManager.kPageURLSetting, null);
                    account.SetModels(sign, profile);
                }
            });
        }
    }
}
