/*
 * A Unity singleton that connects to the real robot control and relays the robot's state and lab
 * events to the web-view pages of the lab module. Awake gets the control and registers listeners
 * for robot keys and EventMachine events. Most handlers pass their arguments on as a subscribed
 * event to the code and course page controllers, if those exist. LoadWebPageWithType creates page
 * controllers the first time they are needed and makes one of them current. The visibility, margin
 * and animation calls act on that current controller, so a page must be loaded (Init or
 * LoadWebPageWithType) first. OnDestroy removes the listeners, locks the control and uninitializes
 * each controller that was created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using COMMON;
using BRIREREL;
using Newtonsoft.Json;
using UnityEngineEx;
using Base.CONTROL;
using Base.TOOL;


namespace Module.LAB.Virtual{
public class VirtualControlManager : U3DSingleton<VirtualControlManager>
{
    /// <summary>
    /// The setter stores the value first and then pushes CodePageTypeDidChanged, with the new value
    /// as its only argument, to the code and course controllers; the getter has no side effects.
    /// </summary>
    public DspCodeType CurrentCodePageType
    {
        get { return m_currentCodePageType; }
        set
        {
            m_currentCodePageType = value;
            UpdateEventToExistingController(WebViewSubscribeEventType.CodePageTypeDidChanged, new object[]{value});
        }
    }

    /// <summary>
    /// Set in Connect, and dereferenced by StartListener, StopListener, OnDestroy and the run/stop
    /// calls, so Connect must run before any of them; Awake ensures this.
    /// </summary>
    private IControl realControl;
    /// <summary>
    /// Each page controller stays null until LoadWebPageWithType first asks for its page; after
    /// that the same instance is reused.
    /// </summary>
    private CodeModuleWebViewController codeModuleController;
    private CourseModuleWebViewController courseModuleController;
    private FeedbackModuleWebViewController feedbackModuleController;
    /// <summary>
    /// The controller chosen by the latest LoadWebPageWithType call; null until then.
    /// </summary>
    private BaseWebViewController currentWebController;
    private DspCodeType m_currentCodePageType;
    
    /// <summary>
    /// StopListener runs first so every listener added in StartListener is removed with the same
    /// key, handler and owner; then the control is locked and each controller that was created is
    /// uninitialized.
    /// </summary>
    void OnDestroy ()
    {
        StopListener();

        realControl.ControlLock = true;
        if (codeModuleController != null) {
            codeModuleController.Uninitialize ();
        }
        if (courseModuleController != null) {
            courseModuleController.Uninitialize ();
        }
        if(feedbackModuleController != null)
        {
            feedbackModuleController.Uninitialize ();
        }
    }
    void Awake()
    {
        // Connect must come before StartListener, because StartListener calls AddListener on the
        // control that Connect assigns.
        Connect(VisualControlType.Real);
        StartListener();
    }
    private void OnApplicationFocus(bool focus)
    {
        EventMachine.SendEvent(LABEventID.Event_InBackground, focus);
    }
    /// <summary>
    /// Each frame, while SetWebviewAnimating has flagged the current controller as animating, its
    /// margins are recomputed.
    /// </summary>
    void Update()
    {
        if (currentWebController != null && currentWebController.IsWebviewAnimating)
        {
            currentWebController.updateAnimatingMargins();
        }
    }
    /// <summary>
    /// Gets the ConnectMode.Real control from the factory, opens its connection and clears
    /// ControlLock; OnDestroy sets ControlLock again.
    /// </summary>
    public void Connect(VisualControlType type,string scene = "LAB Unreal")
    {
        realControl = Base.CONTROL.ControllerFactory.GetControl( ConnectMode.Real );
        realControl.CreateConnect("VirtualRobot", "Unreal Tournament");
        realControl.ControlLock = false;
    }

    /// <summary>
    /// web to toast
    /// </summary>
    public void WebToast(string content, ToastSheme sheme)
    {
        // The cast goes through Int32, so the toast scheme maps to the web toast type by numeric
        // value; for example, a ToastSheme with value 2 becomes WebToastType 2.
        WebToastType types = (WebToastType)(Int32)sheme;
        Debug.Log("WebToast----->:" + content);
        UpdateEventToExistingController(WebViewSubscribeEventType.ToastInfo, new object[] { types, content });
    }

    /// <summary>
    /// Only the code and course controllers receive events; the feedback controller does not. A
    /// controller that has not been created yet is skipped, so an event that arrives before its
    /// page has loaded is dropped for that page.
    /// </summary>
    private void UpdateEventToExistingController(WebViewSubscribeEventType eventType, params object[] args)
    {
        if(codeModuleController != null)
        {
           codeModuleController.UpdateSubscribedEvent(eventType, args);
        }
        if(courseModuleController != null)
        {
           courseModuleController.UpdateSubscribedEvent(eventType, args);
        }
    }

    private void StartListener()
    {
        // Each robot-key listener is registered with this component as owner; StopListener must
        // remove it with the same key, handler and owner.
        realControl.AddListener(BRIRERELKeys.BRIRERELGimbalAttitude, OnUpdateGimbalAttitude, this );
        realControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, OnUpdateScratchState, this);
        realControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchExecuteState, onGetScratchExecuteLog, this);
        realControl.AddListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, onGetBatteryPercent, this);
        realControl.AddListener(BRIRERELKeys.BRIRERELAirLinkSignalQuality, onGetSignalQuality, this);
        

        EventMachine.Register(CommonEventID.Event_RobotIsConnect, onGetSystemConnection);
        EventMachine.Register(LABEventID.Event_DidUploadedScratch,OnDidUploadedScratch);
        realControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnDidUploadWifiMode, this);
        realControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchErrorInfo, OnUpdateScratchErrorInfo, this);
        realControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo, OnUpdateScratchOutputInfo, this);
        EventMachine.Register(DspReceiverEvent.GetDspPath, OnReceiveDsp);
        EventMachine.Register(LABEventID.EnterProgramList, OnEnterProgramList);
        EventMachine.Register(LABEventID.Event_OpenBlock, OnOpenBlock);
        EventMachine.Register(LABEventID.Event_UICloseCodePage, OnCloseCodePage);
        realControl.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent, onGetGamepadBatteryPercent, this);
        realControl.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, onGetGamepadConnection, this);
        // A plain C# event on the native controller, so StopListener must unsubscribe it;
        // otherwise the native controller would keep calling into a destroyed component.
        BRIRERELControllerManager.Instance().GetNativeController().OnOpenFiles += OnOpenFiles;
    }

    private void StopListener()
    {
        realControl.RemoveListener(BRIRERELKeys.BRIRERELGimbalAttitude, OnUpdateGimbalAttitude, this);
        realControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, OnUpdateScratchState, this);
        realControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchExecuteState, onGetScratchExecuteLog, this);
        realControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, onGetBatteryPercent, this);
        realControl.RemoveListener(BRIRERELKeys.BRIRERELAirLinkSignalQuality, onGetSignalQuality, this);
        
        EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, onGetSystemConnection);
        EventMachine.Unregister(LABEventID.Event_DidUploadedScratch,OnDidUploadedScratch);
        realControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnDidUploadWifiMode, this);
        realControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchErrorInfo, OnUpdateScratchErrorInfo, this);
        realControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo, OnUpdateScratchOutputInfo, this);
        EventMachine.Unregister(DspReceiverEvent.GetDspPath, OnReceiveDsp);
        EventMachine.Unregister(LABEventID.EnterProgramList, OnEnterProgramList);
        EventMachine.Unregister(LABEventID.Event_OpenBlock, OnOpenBlock);
        EventMachine.Unregister(LABEventID.Event_UICloseCodePage, OnCloseCodePage);
        realControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent, onGetGamepadBatteryPercent, this);
        realControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, onGetGamepadConnection, this);
        BRIRERELControllerManager.Instance().GetNativeController().OnOpenFiles -= OnOpenFiles;
    }
    private void OnUpdateGimbalAttitude(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.RobotGimbalAttitude, args);
    }
    private void OnUpdateScratchState(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.ScratchBlockState, args);
    }
    private void onGetScratchExecuteLog(params object[] args)
    {
    }
    private void onGetCommonPushInfo(params object[] args)
    {
    }
    private void onGetBatteryPercent(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.RobotBatteryPercent, args);
    }
    
    /// <summary>
    /// Unboxing to long requires args[0] to be a boxed long. Zero or negative values are sent as
    /// -1: for example, 0 becomes -1, while 57 stays 57.
    /// </summary>
    private void onGetGamepadBatteryPercent(params object[] args)
    {
        long value = (long)(args[0]);
        if (value <= 0)
        {
            value = -1;
        }
        UpdateEventToExistingController(WebViewSubscribeEventType.GamePadBatteryPercent, new object[] { value });
    }
    
    /// <summary>
    /// On a disconnect the reported gamepad battery is reset to -1; on a connect nothing is sent,
    /// and the next battery update supplies the value.
    /// </summary>
    private void onGetGamepadConnection(params object[] args)
    {
        bool isConnected = (bool)(args[0]);
        if (!isConnected)
        {
            // The value is written as -1L so that receivers get the same boxed long type that the
            // battery handler sends.
            UpdateEventToExistingController(WebViewSubscribeEventType.GamePadBatteryPercent, new object[] { -1L });
        }
    }
    
    private void onGetSignalQuality(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.RobotSignalQuality, args);
    }
    private void onGetSystemConnection(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.RobotConnection, args);
        // args[0].ToString() needs at least one non-null argument, or the logging line throws.
        Debug.Log("lab : update system connection status : " + args[0].ToString());
    }
    private void OnDidUploadedScratch(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.ScratchDidUpload, args);
    }
    private void OnDidUploadWifiMode(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.RobotConnectionType, args);
    }
    private void OnUpdateScratchErrorInfo(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.ScratchErrorInfo, args);
    }
    private void OnUpdateScratchOutputInfo(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.OuputInfo, args);
    }
    /// <summary>
    /// OnOpenFiles raises GetDspPath with each imported project, so this handler passes that
    /// project on to the page controllers.
    /// </summary>
    private void OnReceiveDsp(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.OnReceiveDsp, args);
    }
    private void OnEnterProgramList(params object[] args)
    {
        UpdateEventToExistingController(WebViewSubscribeEventType.OnEnterProgramList, args);
    }
    /// <summary>
    /// The list opens the code page for the program it made current (none: a new one); the code
    /// page's web page becomes the current page before the code page shows it.
    /// </summary>
    private void OnOpenBlock(params object[] args)
    {
        // The code page is loaded with zero margins under this object's RectTransform, and its
        // controller is created on the first call.
        LoadWebPageWithType(WebPageType.CodePage, 0, 0, 0, 0, GetComponent<RectTransform>());
        // The child objects are looked up by name, so a renamed ProgramList or CodePage child
        // makes this line throw.
        transform.Find("ProgramList").gameObject.SetActive(false);
        transform.Find("CodePage").gameObject.SetActive(true);
    }
    /// <summary>
    /// Reverses OnOpenBlock, then sends EnterProgramList, which OnEnterProgramList forwards to the
    /// pages, and Event_UpdateScratch with -1.
    /// </summary>
    private void OnCloseCodePage(params object[] args)
    {
        transform.Find("CodePage").gameObject.SetActive(false);
        transform.Find("ProgramList").gameObject.SetActive(true);
        EventMachine.SendEvent(LABEventID.EnterProgramList);
        EventMachine.SendEvent(LABEventID.Event_UpdateScratch, -1);
    }
    
    private void OnOpenFiles(List<string> files)
    {
        int successCount = 0;
        int failCount = 0;
        for (int i = 0; i < files.Count; i++)
        {
            string p = files[i];

            Debug.Log("dsp:did receive dsp " + i + ", path"+p);
            // An entry fails if it is null or empty or does not contain ".dsp" anywhere; because
            // Contains is used and not a suffix test, "a.dsp.bak" passes this check.
            if (string.IsNullOrEmpty(p) || !p.Contains (".dsp")) 
            {
                failCount++;
                continue;
            }
            // The lab manager parses the file; a null project counts as a failure, and each
            // non-null project is broadcast on its own.
            BRIRERELScratchProject project = Singleton<BRIRERELLabManager>.Instance.OnReceivedDspFile(p);
            if (project != null) {
                EventMachine.SendEvent(DspReceiverEvent.GetDspPath,project);
                successCount++;
            } else {
                failCount++;
            }
        }
        // The toast depends on the counts: only failures gives fail1, a mix gives fail2, and
        // anything else gives success, including an empty list (0, 0). For example, 3 files with 1
        // bad gives fail2.
        if (failCount > 0 && successCount == 0)
        {
            Toast.MakeDirectMessage(Languages.GetTextByKey("lab_import_dsp_fail1 _toast"),ToastSheme.Error);
        }
        else if (failCount > 0 && successCount > 0)
        {
            Toast.MakeDirectMessage(Languages.GetTextByKey("lab_import_dsp_fail2 _toast"), ToastSheme.Error);
        }
        else
        {
            Toast.MakeDirectMessage(Languages.GetTextByKey("lab_import_dsp_sucess_toast"), ToastSheme.Sucess);
        }
    }
    
    public void SetVisibility(bool visibility)
    {
        if(currentWebController != null)
        {
           currentWebController.SetVisibility (visibility);
        }
    }
    /// <summary>
    /// Returns false when no page has been loaded yet.
    /// </summary>
    public bool GetVisbility ()
    {
        return currentWebController != null && currentWebController.GetVisibility ();
    }
    /// <summary>
    /// Unlike SetVisibility, this and the two animation methods below have no null check, so they
    /// must only be called after a page has been loaded.
    /// </summary>
    public void SetMargins (int left, int top, int right, int bottom)
    {
        currentWebController.SetMargins (left, top, right, bottom);
    }
    public void SetWebviewAnimating (bool isAnimating, int AnimID)
    {
        currentWebController.IsWebviewAnimating = isAnimating;
        currentWebController.AnimID = AnimID;
    }
    public void UpdateWebviewAnimatingMargins()
    {
        currentWebController.updateAnimatingMargins ();
    }
    /// <summary>
    /// webviewParent is passed to Initialize only when the controller is created, but
    /// SetWebviewParent below applies it on every call. A type not covered by the switch leaves the
    /// current controller unchanged.
    /// </summary>
    public void LoadWebPageWithType(WebPageType type, int left, int top, int right, int bottom, RectTransform webviewParent)
    {
		 switch (type)
		 {
			case WebPageType.CoursePage:
            {
				if (courseModuleController == null) {
                   courseModuleController = new CourseModuleWebViewController ();
                   courseModuleController.Initialize (webviewParent);
				}
                currentWebController = courseModuleController;
                break;
            }
            case WebPageType.CodePage:
            {
                if (codeModuleController == null) {
                    codeModuleController = new CodeModuleWebViewController();
                    codeModuleController.Initialize(webviewParent);
                }
                currentWebController = codeModuleController;
                break;
            }
            case WebPageType.FeedbackPage:
            {
                if (feedbackModuleController == null) {
                    feedbackModuleController = new FeedbackModuleWebViewController();
                    feedbackModuleController.Initialize(webviewParent);
                }
                currentWebController = feedbackModuleController;
                break;
            }
        }
        // Whatever controller is current after the switch is shown and given the requested margins
        // and parent.
        currentWebController.SetVisibility(true);
        currentWebController.SetMargins(left, top, right, bottom);
        currentWebController.SetWebviewParent(webviewParent);
    }

    /// <summary>
    /// Always returns true; the real result comes through the callback. This is the same call
    /// StopCode makes, with the run flag set to true instead of false.
    /// </summary>
    public bool RunCodeWithControlType(string key,string sign,Action<bool> callback){
        realControl.SendRunScript(key,sign, true, callback);
        return true;
    }
    public void UploadAndRun(string key){
        // Requires the code page controller to exist already, for example through Init or
        // OnOpenBlock.
        codeModuleController.UploadAndRun(key);
    }
    public bool StopCode(string key,string sign,Action<bool> callback){
        realControl.SendRunScript(key,sign,false, callback);
        return true;
    }

    /// <summary>
    /// Clears the project being edited, then creates the code and course controllers under the
    /// ViewLAB object and hides each one; afterwards the course controller is the current one.
    /// </summary>
    public void Init()
    {
        Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = null;
        LoadWebPageWithType (WebPageType.CodePage, 0, 0, 0, 0, GameObject.Find ("ViewLAB").GetComponent<RectTransform> ());
        SetVisibility(false);
        LoadWebPageWithType (WebPageType.CoursePage, 0, 0, 0, 0, GameObject.Find ("ViewLAB").GetComponent<RectTransform> ());
        SetVisibility(false);
    }
}
/// <summary>
/// JSON payload with a type number and content text, which default to 0 and an empty string.
/// </summary>
class ToastInfoParam
{
    [JsonProperty]
    public int type;
    [JsonProperty]
    public string content;
    public ToastInfoParam()
    {
        type = 0;
        content = "";
    }
}

/// <summary>
/// JSON payload with type, level and content, which default to 0, 0 and an empty string.
/// </summary>
class ScratchOuputInfoParam
{
    [JsonProperty]
    public int type;
    [JsonProperty]
    public int level;
    [JsonProperty]
    public string content;
    public ScratchOuputInfoParam()
    {
        type = 0;
        level = 0;
        content = "";
    }
}


/// <summary>
/// JsonProperty without a name keeps the member name, so the token is serialized under the key pz.
/// </summary>
class TokenParam
{
    [JsonProperty]
    public string pz;
    public TokenParam(string token)
    {
        pz = token;
    }
}



}
