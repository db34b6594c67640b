/*
 * Connects a web-view code editor page to the robot. Messages from the page arrive through the
 * overridden handlers, which edit projects through BRIRERELLabManager and reply with ack messages
 * or direct jsbridge calls. Running a program takes two steps: OnRunBlock or UploadAndRun saves
 * and uploads a project and records its guid in m_needRunScriptGuid, and OnScratchDidUpload starts
 * it when the matching upload event arrives. Robot pushes come in through
 * OnReceiveSubscribedEvent, and OnUpdateScratchBlockState maps them to LABScriptState, drives
 * block highlighting and result reporting, and releases any deferred go-menu reply. Most state
 * changes go through UpdateState, which filters some transitions and pushes every accepted state
 * to the page's subscribed callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using COMMON;
using BRIREREL;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Virtual;

namespace Module.LAB.Virtual
{
    public class CodeModuleWebViewController : BaseWebViewController
    {
        /// <summary>
        /// Last script state accepted by UpdateState. It starts as Complete, so StopCode refuses a
        /// stop before any run. OnGetCarStatus reports it to the page as an int.
        /// </summary>
        private LABScriptState m_currentScriptState = LABScriptState.Complete;

        /// <summary>
        /// Collects error details from OnUpdateScratchErrorInfo during a run. When a running script
        /// returns to Idle it is sent to the page and replaced with a fresh instance.
        /// </summary>
        private ScriptExecuteResultParam m_scriptExecuteResultParam = new ScriptExecuteResultParam();

        private readonly string m_StoppingStateTimerKey = "stoppingStateTimerKey";
        private readonly string m_UploadingStateTimerKey = "uploadingStateTimerKey";
        /// <summary>
        /// Guid of a project that has been uploaded but not yet started. OnScratchDidUpload acts
        /// only on an upload event for this exact guid, then clears it.
        /// </summary>
        private string m_needRunScriptGuid;
        /// <summary>
        /// Guid taken from args[1] of an Executing push and set nowhere else. StopCode needs it to
        /// look up the project's sign. A non-null value at Idle triggers the execution result
        /// report.
        /// </summary>
        private string m_runningScriptGuid;
        /// <summary>
        /// Deferred reply for a go-menu request that had to stop a running script first. It is
        /// invoked once and cleared when the robot reports Idle.
        /// </summary>
        private Action OnGoMenuCallBack;

        public override void Initialize(RectTransform pParent)
        {
            base.Initialize(pParent);
            // The web view is created only on the first call. Later calls reuse it and only add
            // the native file-result handlers again.
            if (m_webView == null)
            {
                CreateWebView(pParent);
                // In the test environment the LocalWebAddress page loads at once. Otherwise
                // LoadUrlAsync first probes the server, running as a coroutine on
                // VirtualControlManager.
                if (BRIRERELLabManager.Instance.mLabEnvironment == LabEnvironment.TestEnvironment)
                    LoadUrl();
                else
                    VirtualControlManager.Instance.StartCoroutine(LoadUrlAsync());
            }

            // Save and share results both go to OnSaveFileResult, so both show the same save-file
            // toasts. Each Initialize adds both handlers and each Uninitialize removes one of
            // each, so calls must stay paired or every toast appears more than once.
            BRIRERELControllerManager.Instance().GetNativeController().OnSaveFileResult += OnSaveFileResult;
            BRIRERELControllerManager.Instance().GetNativeController().OnShareFileResult += OnSaveFileResult;
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
            BRIRERELControllerManager.Instance().GetNativeController().OnSaveFileResult -= OnSaveFileResult;
            BRIRERELControllerManager.Instance().GetNativeController().OnShareFileResult -= OnSaveFileResult;
        }

        /// <summary>
        /// Maps a native file result to a localized toast. Any result value other than the three
        /// listed shows nothing.
        /// </summary>
        public void OnSaveFileResult(BRIRERELNativeResult result)
        {
            switch (result)
            {
                case BRIRERELNativeResult.Succeeded:
                    Toast.MakeDirectMessage(Languages.GetTextByKey("common_save_file_sucess"),
                        ToastSheme.Sucess);
                    break;
                case BRIRERELNativeResult.Failed:
                    Toast.MakeDirectMessage(Languages.GetTextByKey("common_save_file_failed"),
                        ToastSheme.Error);
                    break;
                case BRIRERELNativeResult.NoPermission:
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_share_no_permission"),
                        ToastSheme.Error);
                    break;
            }
        }

        #region override methods

        /// <summary>
        /// Creates the web view and wires its callbacks. Page messages go to OnReceivedMessage and
        /// load errors are only logged. A finished load raises CodePageDidLoad through
        /// EventMachine.
        /// </summary>
        public void CreateWebView(RectTransform pParent)
        {
            m_webView = new BRIRERELWebViewObject("CodeModuleWebView", pParent);
            m_webView.Init(msg => OnReceivedMessage(msg), true, "", msg =>
            {
                Debug.LogError(string.Format("CallOnError[{0}]", msg));
            }, msg =>
            {
                Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
                EventMachine.SendEvent(WebViewControlEventType.CodePageDidLoad);
            }, true);
            // The view starts hidden, and nothing in this class makes it visible.
            m_webView.SetVisibility(false);
        }

        private void LoadUrl()
        {
            var url = LocalWebAddress();
            m_webView.LoadURL(url);
        }

        /// <summary>
        /// Probes the workbench page with a one-second timeout. On HTTP 200 it loads the page for
        /// the current lab environment. Any other response code, including the result of a timeout
        /// or network error, falls back to LocalWebAddress.
        /// </summary>
        private IEnumerator LoadUrlAsync()
        {
            var request = UnityWebRequest.Get(BRIRERELLabManager.PageURL("workbench.html"));
            // UnityWebRequest.timeout is in seconds, so a server that has not answered within
            // about one second leads to the fallback page.
            request.timeout = 1;
            yield return request.SendWebRequest();
            if (request.responseCode == 200)
            {
                var url1 = LocalWebAddress();
                // Environments not matched below keep LocalWebAddress even though the probe
                // succeeded. The development and experience environments load the root workbench
                // page, and three further development environments each load the page from their
                // own subfolder.
                if (BRIRERELLabManager.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment)
                    url1 = BRIRERELLabManager.PageURL("workbench.html");
                else if (BRIRERELLabManager.Instance.mLabEnvironment == LabEnvironment.ExperienceEnvironment)
                    url1 = BRIRERELLabManager.PageURL("workbench.html");
                else if (BRIRERELLabManager.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment_Kimmy)
                    url1 = BRIRERELLabManager.PageURL("dev-a/workbench.html");
                else if (BRIRERELLabManager.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment_Chester)
                    url1 = BRIRERELLabManager.PageURL("dev-b/workbench.html");
                else if (BRIRERELLabManager.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment_Gerry)
                    url1 = BRIRERELLabManager.PageURL("dev-c/workbench.html");
                m_webView.LoadURL(url1);
            }
            else
            {
                var url2 = LocalWebAddress();
                m_webView.LoadURL(url2);
            }
        }

        /// <summary>
        /// Saves the editor's code without uploading it. The four args are required, and if any is
        /// missing the page gets ArgumentIsMissing. appMinVersion is optional and defaults to an
        /// empty string. An empty guid creates a new project; an unknown guid makes
        /// SaveScratchContent return null, which then becomes CurrentEditingProject.
        /// </summary>
        protected override void OnSaveDsp(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("pythonCode") ||
                !message.Args.ContainsKey("scratchDescription") ||
                !message.Args.ContainsKey("codeType") ||
                !message.Args.ContainsKey("guid"))
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ack);
                return;
            }

            var pythonCode = message.Args["pythonCode"];
            var scratchDescription = message.Args["scratchDescription"];
            // codeType arrives as a numeric string and is cast to DspCodeType. A non-numeric value
            // makes int.Parse throw a FormatException before anything is saved.
            var codeType = (DspCodeType)int.Parse(message.Args["codeType"]);
            var guid = message.Args["guid"];
            var appMinVersion = "";
            if (message.Args.ContainsKey("appMinVersion")) appMinVersion = message.Args["appMinVersion"];
            BRIRERELLabManager.Instance.CurrentEditingProject = SaveScratchContent(pythonCode, scratchDescription,
                codeType, guid, appMinVersion, false, null);
            ackMessageIfNeeded(message);
        }

        /// <summary>
        /// Saves and uploads the code but does not start it. OnScratchDidUpload starts the program
        /// later, when an upload event for the guid recorded here arrives.
        /// </summary>
        protected override void OnRunBlock(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("pythonCode") ||
                !message.Args.ContainsKey("scratchDescription") ||
                !message.Args.ContainsKey("codeType") ||
                !message.Args.ContainsKey("guid"))
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ack);
                return;
            }

            var pythonCode = message.Args["pythonCode"];
            var scratchDescription = message.Args["scratchDescription"];
            var guid = message.Args["guid"];
            var codeType = (DspCodeType)int.Parse(message.Args["codeType"]);
            var appMinVersion = "";
            if (message.Args.ContainsKey("appMinVersion")) appMinVersion = message.Args["appMinVersion"];
            // Missing keys are already rejected above, so these checks only catch keys present
            // with a null value. In that case the method returns without acknowledging.
            if (pythonCode == null) return;
            if (scratchDescription != null)
            {
                // The page sees Uploading immediately, before the low-power exit request has
                // answered.
                UpdateState(LABScriptState.Uploading);
                //在运行之前需要输入和飞机的通信，以确认飞机退出了低功耗模式
                mController.SetLowPowerConsumptionEnterOrExit(false, res =>
                {
                    // Only a failed upload is handled here, by returning the state to Complete. A
                    // successful upload is picked up through the ScratchDidUpload event instead.
                    Action<bool> uploadCodeCallBack = result =>
                    {
                        if (!result)
                        {
                            Debug.LogError("OnRunBlock:uploadCodeCallBack: upload fail");
                            UpdateState(LABScriptState.Complete);
                        }
                    };
                    // The project is saved and uploaded only inside the low-power callback. An
                    // unknown guid returns null and the page gets GuidNotExist.
                    var project = SaveScratchContent(pythonCode, scratchDescription,
                        codeType, guid, appMinVersion, true, uploadCodeCallBack);
                    if (project == null)
                    {
                        UpdateState(LABScriptState.Complete);
                        AckMessage(message, new VirtualWebAckMessage(WebAckErrorType.GuidNotExist));
                        return;
                    }

                    BRIRERELLabManager.Instance.CurrentEditingProject = project;
                    // OnScratchDidUpload compares incoming upload events with this guid to decide
                    // whether to run the program. The ack sends the same guid back to the page.
                    m_needRunScriptGuid = BRIRERELLabManager.Instance.CurrentEditingProject.GuidNum;
                    var ack = new VirtualWebAckMessage(new VirtualWebAckRunBlockMessage(
                        BRIRERELLabManager.Instance.CurrentEditingProject.GuidNum));
                    AckMessage(message, ack);
                });
            }
        }

        /// <summary>
        /// Shows Stopping only when StopCode actually sent a stop request. The page is acked at
        /// once, whatever the stop outcome.
        /// </summary>
        protected override void OnStopBlock(VirtualWebMessage message)
        {
            Action<bool> stopCodeCallBack = result =>
            {
                if (!result)
                {
                    Debug.LogError("OnStopBlock:stopCodeCallBack: stopcode fail");

                    //检查如果状态已经不是等待局端应答了,那么就得恢复上一个状态
                    if (m_currentScriptState != LABScriptState.Complete)
                    {
                        Debug.LogError("lab:code----->本身的状态不是完成,发送的停止命令失败了");
                        // The field is set directly first because UpdateState ignores Running
                        // while the current state is Stopping. Without this line the failed stop
                        // would leave the page showing Stopping.
                        m_currentScriptState = LABScriptState.Running;
                        UpdateState(LABScriptState.Running);
                    }
                }
            };
            if (StopCode(stopCodeCallBack)) UpdateState(LABScriptState.Stopping);
            ackMessageIfNeeded(message);
        }

        /// <summary>
        /// Leaving the editor. A running user script is stopped and the ack waits until the robot
        /// reports Idle. During a skill run, or when the state is already Complete, the ack is sent
        /// at once. Any code and description in the message are then saved, and
        /// CurrentEditingProject is replaced with a blank project.
        /// </summary>
        protected override void OnGoMenu(VirtualWebMessage message)
        {
            // Skill runs are not stopped here; only the ack is sent.
            if (m_currentScriptState == LABScriptState.OfflineSkillRunning ||
                m_currentScriptState == LABScriptState.CustomSkillRunning)
            {
                OnGoMenuCallBack = null;
                ackMessageIfNeeded(message);
            }
            else if (m_currentScriptState != LABScriptState.Complete)
            {
                StopCode(null);
                // This overwrites any earlier pending callback, so only the latest go-menu request
                // is acked when Idle arrives. The callback is set even when StopCode refused to
                // send a stop.
                OnGoMenuCallBack = () => { ackMessageIfNeeded(message); };
            }
            else
            {
                OnGoMenuCallBack = null;
                ackMessageIfNeeded(message);
            }

            string pythonCode = null;
            if (message.Args.ContainsKey("pythonCode")) pythonCode = message.Args["pythonCode"];

            string scratchDescription = null;
            if (message.Args.ContainsKey("scratchDescription")) scratchDescription = message.Args["scratchDescription"];

            // Defaults differ from OnSaveDsp. A missing guid becomes an empty string, which makes
            // SaveScratchContent create a new project, and a missing codeType means Scratch.
            var guid = "";
            if (message.Args.ContainsKey("guid")) guid = message.Args["guid"];

            var codeType = DspCodeType.Scratch;
            if (message.Args.ContainsKey("codeType")) codeType = (DspCodeType)int.Parse(message.Args["codeType"]);

            var appMinVersion = "";
            if (message.Args.ContainsKey("appMinVersion")) appMinVersion = message.Args["appMinVersion"];

            if (pythonCode != null && scratchDescription != null)
            {
                // Skill projects are saved with an upload request; other projects are only saved.
                var project = GetProjectFromMessage(message);
                if (BRIRERELLabManager.Instance.IsSkill(project))
                    SaveScratchContent(pythonCode, scratchDescription, codeType, guid, appMinVersion, true, null);
                else
                    SaveScratchContent(pythonCode, scratchDescription, codeType, guid, appMinVersion, false, null);
            }

            // Runs after the save in every branch, so the project just saved is no longer the
            // current editing project.
            BRIRERELLabManager.Instance.CurrentEditingProject = new BRIRERELScratchProject();
        }

        /// <summary>
        /// Replies by calling the page function named in cb_id directly, passing the script state
        /// as an int, instead of going through AckMessage. The JSON is placed inside a
        /// single-quoted JavaScript string and parsed on the page, giving for example
        /// jsbridge.abc(JSON.parse('{...}')); for cb_id abc.
        /// </summary>
        protected override void OnGetCarStatus(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                var guid = message.Args["cb_id"];
                if (guid == null) return;
                var json =
                    JsonConvert.SerializeObject(new VirtualWebAckMessage(new VirtualWebAckGetCarStatusMessage((int)m_currentScriptState)));
                var str = "jsbridge." + guid + "(JSON.parse('" + json + "'));";
                m_webView.EvaluateJS(str);
            }
        }

        /// <summary>
        /// Lists every project in BlockProjects. A request without cb_id gets no reply. The cb_id
        /// value itself is not used, because the reply goes through AckMessage with the message.
        /// </summary>
        protected override void OnGetScratchListData(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                var guid = message.Args["cb_id"];
            }
            else
                return;

            var blockParams = new List<ProgramListModuleParam>();
            foreach (var project in BRIRERELLabManager.Instance.BlockProjects)
            {
                var param = new ProgramListModuleParam(project);
                blockParams.Add(param);
            }

            var ack = new VirtualWebAckMessage(new VirtualWebAckGetListDataMessage(blockParams));
            AckMessage(message, ack);
        }

        /// <summary>
        /// Same flow as OnGetScratchListData, but over PythonProjects.
        /// </summary>
        protected override void OnGetPythonListData(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                var guid = message.Args["cb_id"];
            }
            else
                return;

            var blockParams = new List<ProgramListModuleParam>();
            foreach (var project in BRIRERELLabManager.Instance.PythonProjects)
            {
                var param = new ProgramListModuleParam(project);
                blockParams.Add(param);
            }

            var ack = new VirtualWebAckMessage(new VirtualWebAckGetListDataMessage(blockParams));
            AckMessage(message, ack);
        }

        /// <summary>
        /// Changes a project's skill type. type "0" means Normal, "1" FpvSkill and "2" ApmSkill,
        /// and any other string stays Normal. A project that is currently a skill is uninstalled
        /// first, even when the new type is the same as the old one.
        /// </summary>
        protected override void OnSetProgramType(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, ack);
                return;
            }

            // The "0" is always overwritten or the method returns, so a missing type is an
            // ArgumentIsMissing error, not Normal.
            var programType = "0";
            if (message.Args.ContainsKey("type"))
                programType = message.Args["type"];
            else
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ack);
                return;
            }

            var skillType = BrirerelScratchProjectSkillType.Normal;
            switch (programType)
            {
                case "0":
                    skillType = BrirerelScratchProjectSkillType.Normal;
                    break;
                case "1":
                    skillType = BrirerelScratchProjectSkillType.FpvSkill;
                    break;
                case "2":
                    skillType = BrirerelScratchProjectSkillType.ApmSkill;
                    break;
            }

            //如果之前的Prject是技能类，需要反安装技能
            if (BRIRERELLabManager.Instance.IsSkill(project))
                EventMachine.SendEvent(LABEventID.Event_UninstallSkill,
                    (int)BRIRERELLabManager.Instance.SkillTypeForProject(project), null);

            // A skill type is stored only after Event_InstallSkill reports success through the
            // callback. On failure the page gets InstallAPMFailed and the stored type is left
            // unchanged.
            if (skillType != BrirerelScratchProjectSkillType.Normal)
            {
                Action<bool> callback = b =>
                {
                    if (b)
                    {
                        ackMessageIfNeeded(message);

                        BRIRERELLabManager.Instance.SetSkillProjectType(project, skillType);
                    }
                    else
                    {
                        var ack = new VirtualWebAckMessage(WebAckErrorType.InstallAPMFailed);
                        AckMessage(message, ack);
                    }
                };
                EventMachine.SendEvent(LABEventID.Event_InstallSkill, project.GuidNum, (int)skillType, callback);
            }
            else
            {
                // Normal needs no install, so the type is stored and acked directly.
                BRIRERELLabManager.Instance.SetSkillProjectType(project, skillType);
                ackMessageIfNeeded(message);
            }
        }

        /// <summary>
        /// Writes the project to disk and opens the native save dialog with the value from
        /// PathForProject. The page is acked immediately; the dialog's outcome arrives later in
        /// OnSaveFileResult as a toast.
        /// </summary>
        protected override void OnShareProgram(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, ack);
                return;
            }

            BRIRERELLabManager.Instance.SaveProject(project);

            var projectName = BRIRERELLabManager.Instance.PathForProject(project);
            BRIRERELControllerManager.Instance().GetNativeController().ShowSaveFileDialog(projectName);
            ackMessageIfNeeded(message);
        }

        /// <summary>
        /// The order matters. A skill is uninstalled first, then the project is saved, then
        /// Event_DeleteScratch is raised with its guid and sign while the manager still holds it,
        /// and finally the manager deletes it.
        /// </summary>
        protected override void OnDeleteProgram(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, ack);
                return;
            }

            //如果被删除的project是技能类的，需要反安装技能
            if (BRIRERELLabManager.Instance.IsSkill(project))
                EventMachine.SendEvent(LABEventID.Event_UninstallSkill,
                    (int)BRIRERELLabManager.Instance.SkillTypeForProject(project), null);

            BRIRERELLabManager.Instance.SaveProject(project);
            EventMachine.SendEvent(LABEventID.Event_DeleteScratch, project.GuidNum, project.Sign);
            BRIRERELLabManager.Instance.DeleteProject(project);
            ackMessageIfNeeded(message);
        }

        protected override void OnGetProgramContent(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            // This is set before the null check, so an unknown guid also sets
            // CurrentEditingProject to null.
            BRIRERELLabManager.Instance.CurrentEditingProject = project;
            if (project == null)
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, ack);
                return;
            }

            BRIRERELLabManager.Instance.SaveProject(project);
            var guid = "";
            // Without cb_id the project is still saved and made current, but nothing is sent back.
            if (message.Args.ContainsKey("cb_id"))
                guid = message.Args["cb_id"];
            else
                return;

            var json = JsonConvert.SerializeObject(new ProgramContentParam(project));
            // The serialized content is passed to the cb_id function as a JavaScript object
            // literal, with no JSON.parse as in OnGetCarStatus.
            var str = "jsbridge." + guid + "(" + json + ");";
            m_webView.EvaluateJS(str);
        }

        /// <summary>
        /// The stored title becomes the value GetUnusedTitle returns for the requested title and
        /// this project's guid.
        /// </summary>
        protected override void OnRenameProgram(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, ack);
                return;
            }

            var newTitle = "";
            if (message.Args.ContainsKey("title"))
                newTitle = message.Args["title"];
            else
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ack);
                return;
            }

            // When the title is unchanged, nothing is written and the page gets a success ack.
            if (project.Title == newTitle)
            {
                ackMessageIfNeeded(message);
                return;
            }

            if (project.Title == newTitle)
            {
                ackMessageIfNeeded(message);
                return;
            }

            // Save, then delete the file while Title still holds the old name, then save again
            // under the new title.
            BRIRERELLabManager.Instance.SaveProject(project);
            BRIRERELLabManager.Instance.DeleteProjectFile(project);
            project.Title = BRIRERELLabManager.Instance.GetUnusedTitle(newTitle, project.GuidNum);
            BRIRERELLabManager.Instance.SaveProject(project);
            ackMessageIfNeeded(message);
        }

        /// <summary>
        /// Same flow as OnGetProgramContent, but sends RawScratchContentParam and leaves
        /// CurrentEditingProject untouched.
        /// </summary>
        protected override void OnGetRawDspContent(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, ack);
                return;
            }

            BRIRERELLabManager.Instance.SaveProject(project);

            var guid = "";
            if (message.Args.ContainsKey("cb_id"))
                guid = message.Args["cb_id"];
            else
                return;

            var json = JsonConvert.SerializeObject(new RawScratchContentParam(project));
            var str = "jsbridge." + guid + "(" + json + ");";
            m_webView.EvaluateJS(str);
        }

        /// <summary>
        /// Downloads a program file from a URL given by the page and turns it into a new project.
        /// Without url the message is dropped with no ack.
        /// </summary>
        protected override void OnGetDspUrl(VirtualWebMessage message)
        {
            var url = "";
            if (message.Args.ContainsKey("url"))
            {
                url = message.Args["url"];
                Debug.Log("lab : download url : " + url);
            }
            else
            {
                return;
            }

            var downloader = new DspDownloadHandler();
            // The URL is unescaped before the download, so the page is expected to send it
            // escaped.
            url = WWW.UnEscapeURL(url);
            downloader.DownloadDsp(url, content =>
            {
                var project = BRIRERELLabManager.Instance.NewProjectWithContent(content);
                // Content that does not form a valid project is reported as DspDownloadFailed.
                if (!project.IsValid())
                {
                    Debug.LogError("lab : download dsp failed. " + content);
                    var ack = new VirtualWebAckMessage(WebAckErrorType.DspDownloadFailed);
                    AckMessage(message, ack);
                    return;
                }

                Debug.Log("lab : download dsp succeed. ");
                var width = "";
                // Every code type other than Scratch is reported as "Python". The editor kind
                // travels in the argument named width.
                if (project.CodeType == DspCodeType.Scratch)
                    width = "Scratch";
                else
                    width = "Python";

                var ack1 = new VirtualWebAckMessage(new VirtualWebAckDownloadDspMessage(project.GuidNum, width));
                AckMessage(message, ack1);
            }, code =>
            {
                Debug.LogError("lab : download dsp timeout.");
                var ack = new VirtualWebAckMessage(WebAckErrorType.DspDownloadTimeout);
                AckMessage(message, ack);
            });
        }

        /// <summary>
        /// Answers with the firmware version last stored in player prefs under
        /// Common.FirmwareVersionKey, not with a fresh query to the device.
        /// </summary>
        protected override void OnGetDeviceFirmwareVersion(VirtualWebMessage message)
        {
            var ack = new VirtualWebAckMessage(new VirtualWebAckDeviceFirmwareVersionMessage(
                BRIRERELPlayerPrefs.GetString(Common.FirmwareVersionKey)));
            AckMessage(message, ack);
        }

        /// <summary>
        /// Subscribes to the eight pushes this page relies on, each with an empty callback name.
        /// </summary>
        protected override void RegisterEvent()
        {
            SubscribeEvent(WebViewSubscribeEventType.ScratchDidUpload, "");
            SubscribeEvent(WebViewSubscribeEventType.ScratchBlockState, "");
            SubscribeEvent(WebViewSubscribeEventType.CodePageTypeDidChanged, "");
            SubscribeEvent(WebViewSubscribeEventType.ScratchErrorInfo, "");
            SubscribeEvent(WebViewSubscribeEventType.ToastInfo, "");
            SubscribeEvent(WebViewSubscribeEventType.OuputInfo, "");
            SubscribeEvent(WebViewSubscribeEventType.OnReceiveDsp, "");
            SubscribeEvent(WebViewSubscribeEventType.OnEnterProgramList, "");
        }

        /// <summary>
        /// Event types not in m_subscribedMap are ignored and return false. The battery, signal and
        /// connection cases only run if those types were added to the map outside RegisterEvent.
        /// Any subscribed type returns true, even one with no case here.
        /// </summary>
        protected override bool OnReceiveSubscribedEvent(WebViewSubscribeEventType eventType, params object[] args)
        {
            if (!m_subscribedMap.ContainsKey(eventType)) return false;
            switch (eventType)
            {
                case WebViewSubscribeEventType.RobotBatteryPercent:
                    OnGetBatteryPercent(args);
                    break;
                case WebViewSubscribeEventType.GamePadBatteryPercent:
                    OnGetGamePadBatteryPercent(args);
                    break;
                case WebViewSubscribeEventType.RobotSignalQuality:
                    OnGetSignalQuality(args);
                    break;
                case WebViewSubscribeEventType.RobotConnection:
                    // A connection change goes to the base handler and also to OnRobotConnect,
                    // which treats a disconnect as the script going Idle.
                    OnGetSystemConnection(args);
                    OnRobotConnect(args);
                    break;
                case WebViewSubscribeEventType.RobotConnectionType:
                    OnGetConnectionMode(args);
                    break;
                case WebViewSubscribeEventType.ScratchDidUpload:
                    OnScratchDidUpload(args);
                    break;
                case WebViewSubscribeEventType.ScratchBlockState:
                    OnUpdateScratchBlockState(args);
                    break;
                case WebViewSubscribeEventType.CodePageTypeDidChanged:
                    OnChangeCodePageType(args);
                    break;
                case WebViewSubscribeEventType.ScratchErrorInfo:
                    OnUpdateScratchErrorInfo(args);
                    break;
                case WebViewSubscribeEventType.ToastInfo:
                    OnGetWebToast(args);
                    break;
                case WebViewSubscribeEventType.OuputInfo:
                    OnGetScratchOutputInfo(args);
                    break;
                case WebViewSubscribeEventType.OnReceiveDsp:
                    OnReceiveDsp(args);
                    break;
                case WebViewSubscribeEventType.OnEnterProgramList:
                    OnEnterProgramList(args);
                    break;
            }

            return true;
        }

        #endregion

        #region responding events

        /// <summary>
        /// args[0] is the upload result and args[1] the guid, and events for any other guid are
        /// ignored. On success the project is started through VirtualControlManager with its sign.
        /// On failure the state returns to Complete and the Complete control event is raised. Both
        /// paths clear the pending guid, so a later upload of the same project does not start it.
        /// </summary>
        private void OnScratchDidUpload(params object[] args)
        {
            var isUploaded = (bool)args[0];
            var guid = (string)args[1];
            Debug.Log("OnDidUploadedScratch needkey: " + m_needRunScriptGuid + " uploadkey: " + guid + " isUploaded:" +
                      isUploaded);
            if (m_needRunScriptGuid != null && m_needRunScriptGuid == guid)
            {
                Debug.Log("OnDidUploadedScratch isUploaded: " + isUploaded);
                if (isUploaded)
                {
                    var project = BRIRERELLabManager.Instance.GetProjectByGuid(guid);
                    var sign = project.Sign;
                    VirtualControlManager.Instance.RunCodeWithControlType(guid, sign, null);
                    m_needRunScriptGuid = null;
                    Debug.Log("upload guid: " + m_needRunScriptGuid);
                }
                else
                {
                    UpdateState(LABScriptState.Complete);
                    EventMachine.SendEvent(VirtualRealControlEvent.Complete);
                    m_needRunScriptGuid = null;
                    Debug.Log("upload guid failed, set need run guid to nil");
                }
            }
        }

        /// <summary>
        /// A disconnect is fed in as an Idle push with null guid and block id. That resets the step
        /// UI, raises Complete and releases any deferred go-menu ack.
        /// </summary>
        private void OnRobotConnect(params object[] args)
        {
            var isConnected = (bool)args[0];
            if (!isConnected) OnUpdateScratchBlockState(BRIRERELScratchState.Idle, null, null);
        }

        /// <summary>
        /// A push needs at least three args, with args[0] as the robot state. Executing also reads
        /// args[1] as the guid, args[2] as the block id and args[5] as the line, so Executing
        /// pushes must carry at least six args. Unmapped states become None.
        /// </summary>
        private void OnUpdateScratchBlockState(params object[] args)
        {
            if (args.Length <= 2) return;
            var state = (BRIRERELScratchState)args[0];
            var scriptState = LABScriptState.None;
            switch (state)
            {
                case BRIRERELScratchState.Idle:
                    scriptState = LABScriptState.Complete;
                    break;
                case BRIRERELScratchState.Executing:
                    scriptState = LABScriptState.Running;
                    break;
                case BRIRERELScratchState.Downloading:
                    scriptState = LABScriptState.Uploading;
                    break;
                case BRIRERELScratchState.CustomSkillRunning:
                    scriptState = LABScriptState.CustomSkillRunning;
                    break;
                case BRIRERELScratchState.OfflineSkillRunning:
                    scriptState = LABScriptState.OfflineSkillRunning;
                    break;
            }

            // UpdateState may drop Running while Stopping or during a skill, but the highlight and
            // Start event below still happen.
            UpdateState(scriptState);

            if (state == BRIRERELScratchState.Executing)
            {
                var blockId = (string)args[2];
                var lineNumber = (int)args[5];
                var blockStateMessage = new VirtualWebAckMessage(new VirtualWebBlockStatePushMessage(
                    blockId, lineNumber));
                // The page highlights the block and line sent in this ack-wrapped message.
                var jsonString = "jsbridge.glowBlock(" + JsonConvert.SerializeObject(blockStateMessage) + ");";
                m_webView.EvaluateJS(jsonString);
                m_runningScriptGuid = (string)args[1];
                EventMachine.SendEvent(VirtualRealControlEvent.Start);
            }
            else if (state == BRIRERELScratchState.Idle)
            {
                // A result is reported only when an Executing push set a running guid. The result
                // object is then replaced, so the next run starts without the old error.
                if (m_runningScriptGuid != null)
                {
                    UpdateScriptExecuteResult();
                    m_scriptExecuteResultParam = new ScriptExecuteResultParam();
                }

                m_runningScriptGuid = null;
                EventMachine.SendEvent(VirtualRealControlEvent.Complete);
                m_webView.EvaluateJS("jsbridge.resetStepUi();");
                // By this point the state is already Complete. The callback is cleared after it
                // runs, so each go-menu ack is sent once.
                if (OnGoMenuCallBack != null)
                {
                    OnGoMenuCallBack.Invoke();
                    OnGoMenuCallBack = null;
                }
            }
        }

        private void OnChangeCodePageType(params object[] args)
        {
            // args[0] is the code type. Python routes the page to "python"; any other type routes
            // it to "scratch".
            if (args.Length == 0) return;
            var editType = (DspCodeType)args[0];
            var callbackString = "scratch";
            if (editType == DspCodeType.Python) callbackString = "python";
            var str = "jsbridge.routerGo('" + callbackString + "');";
            m_webView.EvaluateJS(str);
        }

        private void OnUpdateScratchErrorInfo(params object[] args)
        {
            if (args.Length == 0) return;
            m_scriptExecuteResultParam.code = 1;
            m_scriptExecuteResultParam.line = (int)args[1];
            m_scriptExecuteResultParam.msg = (string)args[2];
        }

        #endregion

        #region control methods

        /// <summary>
        /// Shared by save, run and go-menu. An empty guid creates a new project, while a non-empty
        /// guid must already exist or null is returned with nothing saved. Existing fields are
        /// overwritten and saved, and Event_UpdateScratch is raised with -1. An upload is requested
        /// only when needUpload is true, and uploadCallBack goes with that request; otherwise it is
        /// ignored. DeleteOldNameProject runs last.
        /// </summary>
        private BRIRERELScratchProject SaveScratchContent(string pythonCode, string scratchDescription, DspCodeType codeType,
            string guid, string appMinVersion,
            bool needUpload, Action<bool> uploadCallBack)
        {
            BRIRERELScratchProject project;
            if (guid == "")
            {
                project = BRIRERELLabManager.Instance.NewProject();
            }
            else
            {
                project = BRIRERELLabManager.Instance.GetProjectByGuid(guid);
                if (project == null) return project;
            }

            project.PythonCode = pythonCode;
            project.ScratchDescription = scratchDescription;
            project.CodeType = codeType;
            project.AppMinVersion = appMinVersion;

            BRIRERELLabManager.Instance.SaveProject(project);

            EventMachine.SendEvent(LABEventID.Event_UpdateScratch, -1);
            if (needUpload) EventMachine.SendEvent(LABEventID.Event_UploadScratch, project.GuidNum, uploadCallBack);
            BRIRERELLabManager.Instance.DeleteOldNameProject(project);
            return project;
        }

        /// <summary>
        /// The code page's run button: the program runs once the robot has it (OnScratchDidUpload).
        /// </summary>
        public void UploadAndRun(string guid)
        {
            // Recorded before the upload is requested. OnScratchDidUpload ignores upload events
            // for any other guid. No callback is passed, so an upload failure is seen only through
            // the ScratchDidUpload event.
            m_needRunScriptGuid = guid;
            UpdateState(LABScriptState.Uploading);
            EventMachine.SendEvent(LABEventID.Event_UploadScratch, guid, null);
        }

        /// <summary>
        /// Returns true only when a stop request was sent to VirtualControlManager. In Complete it
        /// refuses and pushes Complete to the page again. In Stopping, or with no running guid, it
        /// refuses silently; since only Executing pushes set that guid, a stop during Uploading is
        /// refused. The callback reports the stop outcome later.
        /// </summary>
        public bool StopCode(Action<bool> stopCodeCallback)
        {
            if (m_currentScriptState == LABScriptState.Complete)
            {
                Debug.LogError("StopCode，此时的状态是：" + m_currentScriptState +
                               "，但是却接受到了StopCode的指令");
                UpdateState(LABScriptState.Complete);
                return false;
            }

            if (m_currentScriptState == LABScriptState.Stopping) return false;
            if (m_runningScriptGuid == null) return false;
            var sign = BRIRERELLabManager.Instance.GetProjectByGuid(m_runningScriptGuid).Sign;
            VirtualControlManager.Instance.StopCode(m_runningScriptGuid, sign, stopCodeCallback);
            m_webView.EvaluateJS("jsbridge.resetStepUi();");
            return true;
        }

        /// <summary>
        /// Running is dropped while Stopping, so a late Executing push cannot undo a stop in
        /// progress, and it is also dropped while a skill runs. For example, Running while Stopping
        /// leaves the state at Stopping and sends nothing. Every accepted state is pushed to the
        /// page callback even when it is unchanged, and only then stored.
        /// </summary>
        private void UpdateState(LABScriptState state)
        {
            if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.Stopping) return;
            if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.OfflineSkillRunning) return;
            if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.CustomSkillRunning) return;
            if (m_subscribedMap.ContainsKey(WebViewSubscribeEventType.ScratchExecutionState))
            {
                // With callback name abc and the Uploading state, the page runs jsbridge.abc(n);
                // where n is the enum's int value.
                var text = "jsbridge." + m_subscribedMap[WebViewSubscribeEventType.ScratchExecutionState] + "(" +
                           (int)state + ");";
                m_webView.EvaluateJS(text);
            }

            if (state == m_currentScriptState) return;
            Debug.Log("lab:code----->UpdateState:" + state);
            m_currentScriptState = state;
        }

        private void UpdateScriptExecuteResult()
        {
            // If no error push arrived during the run, this sends the values of a fresh
            // ScriptExecuteResultParam.
            var json = JsonConvert.SerializeObject(m_scriptExecuteResultParam);
            var text = "jsbridge.pythonCodeResult(" + json + ");";
            m_webView.EvaluateJS(text);
        }

        private string LocalWebAddress()
        {
            // Same page as the probe target, with a "#/" route suffix. It is used in the test
            // environment, after a failed probe and for environments LoadUrlAsync does not list.
            return BRIRERELLabManager.PageURL("workbench.html#/");
        }

        /// <summary>
        /// Sends ArgumentIsMissing itself when guid is absent and returns null. A present guid
        /// returns whatever GetProjectByGuid gives, and callers treat null as GuidNotExist.
        /// </summary>
        private BRIRERELScratchProject GetProjectFromMessage(VirtualWebMessage message)
        {
            string guid;
            if (message.Args.ContainsKey("guid"))
            {
                guid = message.Args["guid"];
            }
            else
            {
                var ack = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ack);
                return null;
            }

            return BRIRERELLabManager.Instance.GetProjectByGuid(guid);
        }

        #endregion
    }
}
