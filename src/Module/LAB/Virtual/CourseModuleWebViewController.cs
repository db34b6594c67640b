/*
 * Drives the course workbench page in a web view and keeps it in step with script runs on the
 * robot. Page requests come in through the base class's overrides: run, stop, save or load a
 * guide, go to the guide menu, and car status. Robot news comes in through subscribed events. A
 * run saves the code into the current editing project and records that project's guid. It then
 * waits for a ScratchDidUpload event with the same key before starting the code. After that,
 * block-state events move m_currentScriptState, light up blocks and release the held run ack when
 * the script returns to Idle.
 */
using Base.AppService;
using COMMON;
using System;
using System.Collections;
using Base.TOOL;
using BRIREREL;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Virtual;
using Debug = UnityEngine.Debug;

namespace Module.LAB.Virtual
{
    public class CourseModuleWebViewController : BaseWebViewController
    {
        
        /// <summary>
        /// Guid of the project that has been sent for upload and is waiting to run. It is cleared
        /// once its ScratchDidUpload event has been handled, whether the upload succeeded or
        /// failed.
        /// </summary>
        private string m_needRunScriptGuid;
        /// <summary>
        /// Guid reported by the last Executing block state. StopCode needs it to address the script
        /// on the robot, and it sends nothing while this is null.
        /// </summary>
        private string m_runningScriptGuid;
        /// <summary>
        /// Set when an Executing state is seen, so that the next Idle acks the held run message
        /// only if execution really started.
        /// </summary>
        private bool m_didEnterExecute;
        /// <summary>
        /// True after any stop request, including one StopCode refuses, so the Idle that follows
        /// does not ack the run. Each new run resets it.
        /// </summary>
        private bool m_manualStopExecute;
        /// <summary>
        /// Run message whose ack is held back until the script ends. It is reset to default once
        /// acked or when the connection drops.
        /// </summary>
        private VirtualWebMessage m_runBlockMsg;
        /// <summary>
        /// Pending ack for a guide-menu request that had to stop a running script. The next Idle
        /// state runs it once.
        /// </summary>
        private Action OnGoGuideMenuCallBack;
        
        /// <summary>
        /// Last state recorded by UpdateState. Starting at Complete means a stop before any run is
        /// refused by StopCode.
        /// </summary>
        private LABScriptState m_currentScriptState = LABScriptState.Complete;
        
        private string m_UploadingStateTimerKey = "uploadingStateTimerKey";

        private string m_StoppingStateTimerKey = "stoppingStateTimerKey";

        /// <summary>
        /// The web view is built only on the first call. The test environment loads the local
        /// address directly. Every other environment first probes the server in a coroutine hosted
        /// by VirtualControlManager.
        /// </summary>
        public override void Initialize(RectTransform pParent)
        {
            base.Initialize(pParent);
            if (m_webView == null)
            {
                CreateWebView(pParent);
                //加载web地址
                if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.TestEnvironment)
                {
                    LoadUrl();
                }
                else
                {
                    U3DSingleton<VirtualControlManager>.Instance.StartCoroutine(LoadUrlAsync());
                }
            }
        }
            
        /// <summary>
        /// The page's messages go to the base class's OnReceivedMessage, errors are logged, and
        /// each load raises CoursePageDidLoad. The view starts hidden.
        /// </summary>
        public void CreateWebView(RectTransform pParent)
        {
            m_webView = new BRIRERELWebViewObject("CourseModuleWebView",pParent);
                m_webView.Init((msg) =>
                    {
                        OnReceivedMessage(msg);
                    },
                    true,
                    "",
                    (msg) =>
                    {
                        Debug.LogError(String.Format("CallOnError[{0}]", msg));
                    },
                    (msg) =>
                    {
                        Debug.Log(String.Format("CallOnLoaded[{0}]", msg));
                        EventMachine.SendEvent(WebViewControlEventType.CoursePageDidLoad);
                    },
                    true);
                m_webView.SetVisibility(false);
            
        }            
        
        
        /// <summary>
        /// 加载web地址
        /// </summary>
        private void LoadUrl()
        {
            var url = LocalWebAddress();
            m_webView.LoadURL(url);
        }


        /// <summary>
        /// Probes workbench.html and picks the environment's page only on a 200 reply. Any other
        /// reply, a failure or a timeout falls back to LocalWebAddress. For example, the
        /// dev-a/dev-b/dev-c environments load a page from their own subfolder. The development and
        /// experience environments load the same address as the fallback.
        /// </summary>
        private IEnumerator LoadUrlAsync()
        {
            var request = UnityWebRequest.Get(BRIRERELLabManager.PageURL("workbench.html"));
            // UnityWebRequest timeouts are in seconds, so a server that takes longer than one
            // second counts as unreachable.
            request.timeout = 1;
            yield return request.SendWebRequest(); 
            if (request.responseCode == 200) //200 means OK
            {
                var url = LocalWebAddress();
                if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment)
                {
                    url = BRIRERELLabManager.PageURL("workbench.html#/guide");
                }
                else if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.ExperienceEnvironment)
                {
                    url = BRIRERELLabManager.PageURL("workbench.html#/guide");
                }
                else if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment_Kimmy)
                {
                    url = BRIRERELLabManager.PageURL("dev-a/workbench.html#/guide");
                }
                else if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment_Gerry)
                {
                    url = BRIRERELLabManager.PageURL("dev-b/workbench.html#/guide");
                }
                else if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment_Chester)
                {
                    url = BRIRERELLabManager.PageURL("dev-c/workbench.html#/guide");
                }
                m_webView.LoadURL(url);
            }
            else
            {
                var url = LocalWebAddress();
                m_webView.LoadURL(url);
            }
        }      
        
         

            

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="message"></param>
        protected override void OnRunBlock(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("pythonCode") || !message.Args.ContainsKey("scratchDescription"))
            {
                return;
            }

            var pythonCode = message.Args["pythonCode"];
            var scratchDescription = message.Args["scratchDescription"];
            
            if (pythonCode == null || scratchDescription == null)
            {
                return;
            }
            
            //发送下载状态
            UpdateState(LABScriptState.Uploading);

            mController.SetLowPowerConsumptionEnterOrExit(false, res =>
            {
                // This callback acts only on failure. On success the run carries on in
                // OnScratchDidUpload.
                Action<bool> uploadCodeCallBack;
                uploadCodeCallBack = delegate(bool result)
                {
                    if (!result)
                    {
                        Debug.LogError("Course OnRunBlock:uploadCodeCallBack: upload fail");

                        //发送完成状态
                        UpdateState(LABScriptState.Complete);
                    }
                };
                SaveCourseContent(pythonCode, scratchDescription,uploadCodeCallBack);
                
                // Read after SaveCourseContent, which creates a project if there was none, so
                // CurrentEditingProject is set here.
                m_needRunScriptGuid = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.GuidNum;
                
                m_runBlockMsg = message;
                // Cleared so that a stop from an earlier run cannot suppress this run's ack.
                m_manualStopExecute = false;

                //这时不立即发送ack，将在脚本执行结束时发送
                
            });
        }

        /// <summary>
        /// 停止执行
        /// </summary>
        /// <param name="message"></param>
        protected override void OnStopBlock(VirtualWebMessage message)
        {
                // On a failed stop the state is set to Running before UpdateState is called.
                // UpdateState ignores Running while the state is Stopping, so without this
                // assignment the page would keep showing Stopping.
                Action<bool> stopCodeCallBack;
                stopCodeCallBack = delegate(bool result)
                {
                    if (!result)
                    {
                        Debug.LogError("Course: OnStopBlock:stopCodeCallBack: stopcode fail");
                        //自定义包的执行状态不能被stop干掉。。。。。
                        if (m_currentScriptState != LABScriptState.Complete)
                        {
                            Debug.LogError("lab:course----->本身的状态不是完成,发送的停止命令失败了");
                            m_currentScriptState = LABScriptState.Running;
                            //发送运行状态
                            UpdateState(LABScriptState.Running);
                        }
                    }
                };
                //发送stopCode
               var resultStop = StopCode(stopCodeCallBack);
               // StopCode has already pushed Stopping. Calling UpdateState again pushes it to the
               // page once more, because the push happens before the no-change check.
               if (resultStop)
               {
                   //发送停止状态
                   UpdateState(LABScriptState.Stopping);
               }
               
                m_manualStopExecute = true;
                // Unlike a run, a stop is acked immediately, whether or not the stop command was
                // sent.
                ackMessageIfNeeded(message);
        }

        /// <summary>
        /// 保存Guide
        /// </summary>
        /// <param name="message"></param>
        protected override void OnSaveGuide(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("scratchDescription"))
            {
                ackMessageIfNeeded(message);
                return;
            }
   
            var scrathDescription = message.Args["scratchDescription"];
            var guideName = message.Args["guideName"];
            
            if (scrathDescription == null || guideName == null || guideName == "")
            {
                ackMessageIfNeeded(message);
                return;
            }

            //保存对应教程
            Singleton<BRIRERELLabManager>.Instance.SaveGuideWithName(guideName,scrathDescription);
            ackMessageIfNeeded(message);
        }
        
        
        /// <summary>
        /// 加载自定义教程包 Guide
        /// </summary>
        /// <param name="message"></param>
        protected override void OnLoadGuide(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("guideName"))
            {
                ackMessageIfNeeded(message);
                return;
            }
   
            var guideName = message.Args["guideName"];
            
            if (guideName == null)
            {
                ackMessageIfNeeded(message);
                return;
            }

            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = new BRIRERELScratchProject();

            //恢复对应教程
            var guideXml = Singleton<BRIRERELLabManager>.Instance.GetGuideWithName(guideName);
                
            // JSON encoding turns the XML into a quoted, escaped JavaScript string. A missing
            // guide is sent as "" and loads an empty workspace.
            m_webView.EvaluateJS("jsbridge.loadWorkspace(" + JsonConvert.SerializeObject(guideXml ?? "") + ")");
            ackMessageIfNeeded(message);
        }

        protected override void OnGoGuideMenu(VirtualWebMessage message)
        {
            // Custom or offline skills are not stopped and the ack goes out at once. Any other
            // unfinished state is stopped and the ack waits for the next Idle, even when StopCode
            // returns false.
            if (m_currentScriptState == LABScriptState.OfflineSkillRunning ||
                m_currentScriptState == LABScriptState.CustomSkillRunning)
            { 
                OnGoGuideMenuCallBack = null;
                ackMessageIfNeeded(message);
            }
            else if (m_currentScriptState != LABScriptState.Complete)
            {
                StopCode(null);
                OnGoGuideMenuCallBack = () =>
                {
                    ackMessageIfNeeded(message);
                };
            }
            else
            {
                OnGoGuideMenuCallBack = null;
                ackMessageIfNeeded(message);
            }

            // The guide is saved, and the project reset, in every state, even after the ack has
            // already gone out.
            if (message.Args.ContainsKey("guideName") && message.Args.ContainsKey("scratchDescription"))
            {
                var gName = message.Args["guideName"];
                var gContent = message.Args["scratchDescription"];

                //保存对应教程
                Singleton<BRIRERELLabManager>.Instance.SaveGuideWithName(gName, gContent);
            }

            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = new BRIRERELScratchProject();

        }

        protected override void OnSaveFinishedGuideXml(VirtualWebMessage message)
        {
            // All four arguments are required; if any is missing, the page gets an
            // ArgumentIsMissing error ack.
            if ( !message.Args.ContainsKey("guideName")||
                 !message.Args.ContainsKey("scratchDescription") ||
                 !message.Args.ContainsKey("appMinVersion") ||
                 !message.Args.ContainsKey("pythonCode"))
            {
                var errorAckMsg2 = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, errorAckMsg2);
                return;
            }
            var project = Singleton<BRIRERELLabManager>.Instance.NewProject();
            // The title comes from GetUnusedTitle with the guide name, not from the name as given.
            project.Title = Singleton<BRIRERELLabManager>.Instance.GetUnusedTitle(message.Args["guideName"], "");
            project.ScratchDescription = message.Args["scratchDescription"];
            project.AppMinVersion = message.Args["appMinVersion"];
            project.PythonCode = message.Args["pythonCode"];
            project.CodeType = DspCodeType.Scratch;
            //保存自定义包工程
            Singleton<BRIRERELLabManager>.Instance.SaveProject(project);
        }
        
        /// <summary>
        /// Replies to the page's callback with the current LABScriptState as an int. With no cb_id
        /// or a null one, no reply is sent.
        /// </summary>
        protected override void OnGetCarStatus(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                var cbId = message.Args["cb_id"];
                if (cbId == null)
                {
                    return;
                }

                var carStatus = new VirtualWebAckGetCarStatusMessage((int) m_currentScriptState);
                var ackMsg = new VirtualWebAckMessage(carStatus);
                var ackMsgString = JsonConvert.SerializeObject(ackMsg);
                // The callback id is JSON-encoded so it can index jsbridge. The ack JSON is passed
                // to JSON.parse inside a single-quoted string.
                var js = "jsbridge[" + JsonConvert.SerializeObject(cbId) + "](JSON.parse('" + ackMsgString + "'));";
                m_webView.EvaluateJS(js);
            }
        }

        /// <summary>
        /// Only these three native events are subscribed here, with an empty callback name. The
        /// other cases in OnReceiveSubscribedEvent run only for types that are in m_subscribedMap.
        /// </summary>
        protected override void RegisterEvent()
        {
            SubscribeEvent(WebViewSubscribeEventType.ScratchDidUpload, "");
            SubscribeEvent(WebViewSubscribeEventType.ScratchBlockState, "");
            SubscribeEvent(WebViewSubscribeEventType.ToastInfo, "");
        }
       
        /// <summary>
        /// Returns false only for types not in m_subscribedMap. A subscribed type with no case here
        /// still returns true.
        /// </summary>
        protected override bool OnReceiveSubscribedEvent(WebViewSubscribeEventType eventType, params object[] args)
        {
            if (!m_subscribedMap.ContainsKey(eventType))
            {
                return false;
            }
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
                case WebViewSubscribeEventType.ToastInfo:
                    OnGetWebToast(args);
                    break;
            }
            return true;
        }
  
        /// <summary>
        /// args[0] is the upload result and args[1] the uploaded project's key. Uploads of any
        /// other project are ignored. Clearing the guid on both branches stops a repeated event
        /// from running the code twice.
        /// </summary>
        private void OnScratchDidUpload(params object[] args)
        {
            var result = (bool) args[0];
            var editingFileKey = (string) args[1];
            Debug.Log("OnDidUploadedScratch needkey: " + m_needRunScriptGuid + " uploadkey: " + editingFileKey);
            if (m_needRunScriptGuid != null && m_needRunScriptGuid == editingFileKey)
            {
                Debug.Log("OnDidUploadedScratch isUploaded: " + result.ToString());

                if (result)
                {
                    var wifiKey = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.Sign;
                    // The project's Sign is passed as the key the controller uses to start the
                    // uploaded code.
                    U3DSingleton<VirtualControlManager>.Instance.RunCodeWithControlType(editingFileKey,wifiKey,null);
                    m_needRunScriptGuid = null;
                }
                else
                {
                    //发送完成状态
                    UpdateState(LABScriptState.Complete);
                    m_needRunScriptGuid = null;
                }
                    
                    
            }
        }
        
        /// <summary>
        /// On disconnect, a synthetic Idle with three arguments passes the length check in
        /// OnUpdateScratchBlockState. That resets the page to Complete, raises Complete and runs
        /// any pending guide-menu ack.
        /// </summary>
        private void OnRobotConnect(params object[] args)
        {
            bool isConnected = (bool) args[0];
            if (!isConnected)
            {
                //停止推送执行状态
                OnUpdateScratchBlockState(BRIRERELScratchState.Idle, null, null);
            }
        }

                
        /// <summary>
        /// args[0] is the robot state. For Executing, args[1] is the script guid, args[2] the block
        /// id and args[5] a status, so those events must carry at least six arguments. Robot states
        /// are mapped to LAB states. Error leaves runState at None, and None is pushed as it is.
        /// </summary>
        private void OnUpdateScratchBlockState(params object[] args)
        {
            if (args.Length > 2)
            {
                var state = (BRIRERELScratchState)args[0];
                LABScriptState runState = LABScriptState.None;

                switch (state)
                {
                    case BRIRERELScratchState.Idle:
                        runState = LABScriptState.Complete;
                        // Example: run, then Executing (m_didEnterExecute true), then Idle while
                        // connected, and the held run is acked. If a stop came first,
                        // m_manualStopExecute blocks the ack.
                        if(m_runBlockMsg.RawMessage != null && m_didEnterExecute && !m_manualStopExecute && CurrentConnectType != WebViewConnectionType.NotConnected)//只在正常执行逻辑结束后执行该逻辑。
                        {
                            ackMessageIfNeeded(m_runBlockMsg);
                            m_runBlockMsg = default(VirtualWebMessage);
                        }
                        m_didEnterExecute = false;
                        break;
                    case BRIRERELScratchState.Executing:
                        runState = LABScriptState.Running;
                        m_didEnterExecute = true;
                        break;
                    case BRIRERELScratchState.Downloading:
                        runState = LABScriptState.Uploading;
                        break;
                    case BRIRERELScratchState.CustomSkillRunning:
                        runState = LABScriptState.CustomSkillRunning;
                        break;
                    case BRIRERELScratchState.OfflineSkillRunning:
                        runState = LABScriptState.OfflineSkillRunning;
                        break;
                    case BRIRERELScratchState.Error:
                        break;
                }
                //发送对应状态
                UpdateState(runState);
                
                if (state == BRIRERELScratchState.Executing)
                {
                    var xmlId = (string) args[2];
                    var status =(int) args[5];
                    var blockState = new VirtualWebBlockStatePushMessage(xmlId,status);
                    var blockStateMsg = new VirtualWebAckMessage(blockState);
                    var blockStateString = JsonConvert.SerializeObject(blockStateMsg);
                    var js = "jsbridge.glowBlock(" + blockStateString + ");";
                    m_webView.EvaluateJS(js);                    
                    
                    // Recorded so a later StopCode can address the running script.
                    m_runningScriptGuid = (string)args[1];
                    
                    EventMachine.SendEvent(VirtualRealControlEvent.Start);
                }
                else if (state == BRIRERELScratchState.Idle)
                {
                    m_runningScriptGuid = null;
                    EventMachine.SendEvent(VirtualRealControlEvent.Complete);

                    // Idle also clears the page's step highlighting.
                    m_webView.EvaluateJS("jsbridge.resetStepUi();");
                    
                   
                    if (OnGoGuideMenuCallBack != null)
                    {
                        OnGoGuideMenuCallBack();
                        OnGoGuideMenuCallBack=null;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns true only when a stop command was actually sent. It returns false in three
        /// cases. When already Complete, it re-pushes Complete. When already Stopping, it sends
        /// nothing, so stops are not duplicated. When no script guid is known, it has set Stopping
        /// but sends nothing.
        /// </summary>
        public bool StopCode(Action<bool> stopCodeCallBack )
        {
            // Set before the checks, so even a refused stop keeps the next Idle from acking the
            // run.
            m_manualStopExecute = true;
            
            //不会有什么问题，但是感觉还是会出现这种情况吧, 不要发送stop过去了，异步的，发的网络包出现意外的可能性大大增加。。。
            if (m_currentScriptState == LABScriptState.Complete)
            { 
                Debug.LogError("StopCode，此时的状态是：" + m_currentScriptState + "，但是却接受到了StopCode的指令");
                //发送完成状态
                UpdateState(LABScriptState.Complete);

                return false;
            }
            else if (m_currentScriptState == LABScriptState.Stopping)
            {
              
                return false;
            }
            
            //发送停止状态
            UpdateState(LABScriptState.Stopping);

            // Example: a run whose Executing state never arrived leaves the guid null. The page
            // then shows Stopping and no command goes to the robot.
            if ( m_runningScriptGuid == null)
            {
                return false;
            }
            

            var wifiKey = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.Sign;
            
            U3DSingleton<VirtualControlManager>.Instance.StopCode(m_runningScriptGuid,wifiKey,stopCodeCallBack);
            m_webView.EvaluateJS("jsbridge.resetStepUi();");

            return true;
        }
        
        private void deleteCourseProject()
        {
            if (Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject != null)
            {
                Singleton<BRIRERELLabManager>.Instance.DeleteProject(Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject);
            }           
        }

        /// <summary>
        /// Running is ignored while Stopping or while a custom or offline skill runs, so a late
        /// Executing event cannot undo those states. Otherwise the state is pushed to the page's
        /// ScratchExecutionState callback if the page subscribed, even when unchanged. Only a
        /// change is logged and recorded. Example: Complete while Complete is pushed again but not
        /// logged.
        /// </summary>
        private void UpdateState(LABScriptState state)
        {
            if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.Stopping)
            {
                return;
            }
            //自定义云技 custom skills
            else if(state == LABScriptState.Running && m_currentScriptState == LABScriptState.OfflineSkillRunning)
            {
                return;
            }            
            else if(state == LABScriptState.Running && m_currentScriptState == LABScriptState.CustomSkillRunning)
            {
                return;
            }
            
            if (m_subscribedMap.ContainsKey(WebViewSubscribeEventType.ScratchExecutionState))
            {
                // The callback name is JSON-encoded to index jsbridge, and the state is sent as
                // its int value.
                var js = "jsbridge[" + JsonConvert.SerializeObject(m_subscribedMap[WebViewSubscribeEventType.ScratchExecutionState]) + "](" + (int) state + ");";
                m_webView.EvaluateJS(js);
            }

            
            if (state == m_currentScriptState)
            {
                return;
            }
            
            Debug.Log("lab:course----->UpdateState:"+state);
            m_currentScriptState = state;
            
        }


        /// <summary>
        /// Creates an editing project if none exists, writes both code forms into it and raises the
        /// upload event. The callback reports the send, while the upload outcome arrives later as
        /// ScratchDidUpload.
        /// </summary>
        private void SaveCourseContent(string pythonCode,string scratchDescription, Action<bool> uploadCodeCallBack)
        {
            if (Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject == null)
            {
                var project = new BRIRERELScratchProject();
                Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = project;
            }  
            
            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.PythonCode = pythonCode;
            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.ScratchDescription = scratchDescription;
            
            EventMachine.SendEvent(LABEventID.Event_UploadScratchWithProject, Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject,uploadCodeCallBack);
        }
        
        private string LocalWebAddress()
        {
            return BRIRERELLabManager.PageURL("workbench.html#/guide");
        }

        /// <summary>
        /// Dropping the held run message on disconnect leaves RawMessage null, so a later Idle
        /// finds nothing to ack.
        /// </summary>
        protected override void OnConnectionTypeChanged(WebViewConnectionType connectionType)
        {
            if (connectionType == WebViewConnectionType.NotConnected)
            {
                m_runBlockMsg = default(VirtualWebMessage);
            }
        }
    }
}
