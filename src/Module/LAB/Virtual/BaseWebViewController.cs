/*
 * Bridges one lab web page and the robot. Initialize takes the real-mode controller, records the
 * current connection type and then lets a subclass register its events. Page messages enter
 * through OnReceivedMessage. A bridge for domain messages is created on first use and released in
 * Uninitialize, while path messages go to virtual handlers that are empty here. Every push to the
 * page goes through CallPage. m_subscribedMap decides both whether a subscribed event is forwarded
 * and which page function receives it. m_webView is not assigned in this class, so a subclass must
 * set it before any visibility, margin or message call.
 */
using System.Collections.Generic;
using Base.CONTROL;
using COMMON;
using Newtonsoft.Json;
using UnityEngine;
using Virtual;

namespace Module.LAB.Virtual
{
    /// <summary>
    /// One lab page in a web view. A page message (VirtualWebMessage) with a domain goes to the
    /// page's robot command handlers (VisualMessageBridge); one without goes to the On&lt;Path&gt;
    /// method its path names, e.g. "runBlock" to OnRunBlock. A request with "cb_id" is answered by
    /// calling jsbridge[cb_id] with a VirtualWebAckMessage. "subscribe?type=N&amp;cb_id=f" has every
    /// change of WebViewSubscribeEventType N call jsbridge.f ("unsubscribe?type=N" ends it); the
    /// events a controller subscribes itself (RegisterEvent, no callback name) call the page's fixed
    /// functions.
    /// </summary>
    public class BaseWebViewController
    {
        /// <summary>
        /// Must be set by the subclass, because every call through it fails while it is null.
        /// </summary>
        protected BRIRERELWebViewObject m_webView;
        protected IControl mController;
        /// <summary>
        /// Maps each event type to the page callback name. Subscribing again replaces the name. A
        /// key with an empty name still counts as subscribed in OnReceiveSubscribedEvent, and
        /// CallPage then uses the fixed function for it.
        /// </summary>
        protected Dictionary<WebViewSubscribeEventType, string> m_subscribedMap = new Dictionary<WebViewSubscribeEventType, string>();

        /// <summary>
        /// Created on the first message that has a domain, and set back to null in Uninitialize.
        /// </summary>
        private VisualMessageBridge mBridge;
        /// <summary>
        /// Holds the last margins passed to SetMargins, so updateAnimatingMargins can apply them
        /// again. They are all zero until SetMargins is first called.
        /// </summary>
        private int[] mMargins = new int[4];

        public bool IsWebviewAnimating { get; set; }
        public int AnimID { get; set; }
        /// <summary>
        /// Changes only in Initialize and in SetConnectType.
        /// </summary>
        public WebViewConnectionType CurrentConnectType { get; private set; }

        public virtual void Initialize(RectTransform pParent)
        {
            mController = ControllerFactory.GetControl(ConnectMode.Real);
            // The link mode is read only when the controller reports a connection.
            CurrentConnectType = mController.IsConnect() ? ConnectTypeOf(mController.GetLinkMode()) : WebViewConnectionType.NotConnected;
            // Runs last, after mController and CurrentConnectType are set, so an override can rely
            // on both.
            RegisterEvent();
        }

        public virtual void Uninitialize()
        {
            // The null check and reset make a second call do nothing. A later domain message would
            // build a new bridge.
            if (mBridge != null)
            {
                mBridge.Destroy();
                mBridge = null;
            }
        }

        public void SetVisibility(bool visibility)
        {
            m_webView.SetVisibility(visibility);
        }

        public bool GetVisibility()
        {
            return m_webView.GetVisibility();
        }

        public void SetMargins(int left, int top, int right, int bottom)
        {
            // Keeps its own copy of the values, which updateAnimatingMargins re-applies.
            mMargins = new[] { left, top, right, bottom };
            m_webView.SetMargins(left, top, right, bottom);
        }

        public void SetWebviewParent(RectTransform webviewParent)
        {
            m_webView.SetParent(webviewParent);
        }

        /// <summary>
        /// While a panel animates next to the page, the page keeps its margins to the moving parent.
        /// </summary>
        public void updateAnimatingMargins()
        {
            // Before any SetMargins call, this applies 0, 0, 0, 0.
            m_webView.SetMargins(mMargins[0], mMargins[1], mMargins[2], mMargins[3]);
        }

        public void OnReceivedMessage(string rawMessage)
        {
            VirtualWebMessage message = new VirtualWebMessage(rawMessage);
            // The domain is checked first, so a domain message is never dispatched by path, even
            // when its path matches a case below.
            if (!string.IsNullOrEmpty(message.Domain))
            {
                if (mBridge == null)
                {
                    // The bridge gets the same controller and the web view's underlying object.
                    mBridge = new VisualMessageBridge(mController, m_webView.WebViewObject);
                }
                // When no bridge handler takes the message, it is only logged. No answer is sent,
                // even if the page passed a cb_id.
                if (!mBridge.OnReceivedMessage(message))
                {
                    Debug.LogWarning("lab : no handler for page message " + rawMessage);
                }
                return;
            }
            // Paths are matched exactly and case-sensitively, so "RunBlock" falls through to the
            // default case.
            switch (message.Path)
            {
                case "subscribe": OnSubscribe(message); break;
                case "unsubscribe": OnUnsubscribe(message); break;
                case "saveDsp": OnSaveDsp(message); break;
                case "runBlock": OnRunBlock(message); break;
                case "stopBlock": OnStopBlock(message); break;
                case "goMenu": OnGoMenu(message); break;
                case "getCarStatus": OnGetCarStatus(message); break;
                case "getScratchListData": OnGetScratchListData(message); break;
                case "getPythonListData": OnGetPythonListData(message); break;
                case "setProgramType": OnSetProgramType(message); break;
                case "shareProgram": OnShareProgram(message); break;
                case "deleteProgram": OnDeleteProgram(message); break;
                case "getProgramContent": OnGetProgramContent(message); break;
                case "renameProgram": OnRenameProgram(message); break;
                case "getRawDspContent": OnGetRawDspContent(message); break;
                case "getDspUrl": OnGetDspUrl(message); break;
                case "getDeviceFirmwareVersion": OnGetDeviceFirmwareVersion(message); break;
                case "saveGuide": OnSaveGuide(message); break;
                case "loadGuide": OnLoadGuide(message); break;
                case "goGuideMenu": OnGoGuideMenu(message); break;
                case "saveFinishedGuideXml": OnSaveFinishedGuideXml(message); break;
                case "getSystemInfo": OnGetSystemInfo(message); break;
                default:
                    // Unknown paths get no answer, so a page callback waiting on cb_id is never
                    // called.
                    Debug.LogWarning("lab : unknown page message " + rawMessage);
                    break;
            }
        }

        /// <summary>
        /// Answers the request when the page asked for an answer (cb_id).
        /// </summary>
        protected void AckMessage(VirtualWebMessage message, VirtualWebAckMessage ack)
        {
            string cbId;
            // Requests without Args, without cb_id or with an empty one get no answer.
            if (message.Args == null || !message.Args.TryGetValue("cb_id", out cbId) || string.IsNullOrEmpty(cbId))
            {
                return;
            }
            // Both the id and the ack go through JsonConvert, so the id becomes a quoted
            // JavaScript string. For example, cb_id "f1" with a default ack evaluates
            // jsbridge["f1"]({"code":0,"data":null});.
            m_webView.EvaluateJS("jsbridge[" + JsonConvert.SerializeObject(cbId) + "](" + JsonConvert.SerializeObject(ack) + ");");
        }

        protected void ackMessageIfNeeded(VirtualWebMessage message)
        {
            // Sends the success answer: code 0 and no data.
            AckMessage(message, new VirtualWebAckMessage());
        }

        protected void SubscribeEvent(WebViewSubscribeEventType eventType, string callbackName)
        {
            // The indexer adds the entry or overwrites an existing name.
            m_subscribedMap[eventType] = callbackName;
        }

        public void UpdateSubscribedEvent(WebViewSubscribeEventType eventType, params object[] args)
        {
            // Entry point for outside event sources. Whether the event was forwarded is discarded.
            OnReceiveSubscribedEvent(eventType, args);
        }

        /// <summary>
        /// Hook for subclasses to subscribe their own events. It is called once, from Initialize.
        /// </summary>
        protected virtual void RegisterEvent()
        {
        }

        protected virtual bool OnReceiveSubscribedEvent(WebViewSubscribeEventType eventType, params object[] args)
        {
            // For an unsubscribed type nothing is pushed, even though CallPage has a fixed
            // function for some types.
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
                    break;
                case WebViewSubscribeEventType.RobotConnectionType:
                    OnGetConnectionMode(args);
                    break;
                case WebViewSubscribeEventType.ToastInfo:
                    OnGetWebToast(args);
                    break;
            }
            // Returns true for every subscribed type, including types the switch does not handle,
            // which push nothing.
            return true;
        }

        /// <summary>
        /// Called by SetConnectType only when the type actually changes.
        /// </summary>
        protected virtual void OnConnectionTypeChanged(WebViewConnectionType connectionType)
        {
        }

        #region pushes to the page

        protected void OnGetBatteryPercent(params object[] args)
        {
            // The value is sent as JSON. For example, 80 becomes jsbridge["f"](80);.
            CallPage(WebViewSubscribeEventType.RobotBatteryPercent, null, JsonConvert.SerializeObject(args[0]));
        }

        protected void OnGetGamePadBatteryPercent(params object[] args)
        {
            CallPage(WebViewSubscribeEventType.GamePadBatteryPercent, null, JsonConvert.SerializeObject(args[0]));
        }

        protected void OnGetSignalQuality(params object[] args)
        {
            CallPage(WebViewSubscribeEventType.RobotSignalQuality, null, JsonConvert.SerializeObject(args[0]));
        }

        protected void OnGetSystemConnection(params object[] args)
        {
            bool isConnected = (bool)args[0];
            // The stored type is updated before the page is told, so an OnConnectionTypeChanged
            // override runs first. The page receives the JavaScript literal true or false.
            SetConnectType(isConnected ? ConnectTypeOf(mController.GetLinkMode()) : WebViewConnectionType.NotConnected);
            CallPage(WebViewSubscribeEventType.RobotConnection, null, isConnected ? "true" : "false");
        }

        protected void OnGetConnectionMode(params object[] args)
        {
            SetConnectType(ConnectTypeOf((LinkMode)args[0]));
            // The enum's number is pushed even when the type did not change.
            CallPage(WebViewSubscribeEventType.RobotConnectionType, null, ((int)CurrentConnectType).ToString());
        }

        protected void OnGetWebToast(params object[] args)
        {
            ToastInfoParam param = new ToastInfoParam();
            // args[0] must be a boxed WebToastType. It is unboxed and sent as its number, with
            // args[1] as the text.
            param.type = (int)(WebToastType)args[0];
            param.content = (string)args[1];
            CallPage(WebViewSubscribeEventType.ToastInfo, "showToast", JsonConvert.SerializeObject(param));
        }

        /// <summary>
        /// args: the output's type, level and text, as the robot pushes them.
        /// </summary>
        protected void OnGetScratchOutputInfo(params object[] args)
        {
            ScratchOuputInfoParam param = new ScratchOuputInfoParam();
            // args[0] and args[1] must be boxed values of the two BRIREREL enums, or the unboxing
            // throws.
            param.type = (int)(BRIREREL.BRIRERELScratchInfoType)args[0];
            param.level = (int)(BRIREREL.BRIRERELScratchInfoLevel)args[1];
            param.content = (string)args[2];
            // These three pushes are called by subclasses directly, so they are not gated by
            // OnReceiveSubscribedEvent. Without a subscription they fall back to the fixed page
            // function.
            CallPage(WebViewSubscribeEventType.OuputInfo, "outputInfo", JsonConvert.SerializeObject(param));
        }

        /// <summary>
        /// args[0]: the program received.
        /// </summary>
        protected void OnReceiveDsp(params object[] args)
        {
            ProgramListModuleParam param = new ProgramListModuleParam((BRIRERELScratchProject)args[0]);
            CallPage(WebViewSubscribeEventType.OnReceiveDsp, "receiveDsp", JsonConvert.SerializeObject(param));
        }

        protected void OnEnterProgramList(params object[] args)
        {
            // An empty argument makes a call with no arguments: jsbridge["enterProgramList"]();.
            CallPage(WebViewSubscribeEventType.OnEnterProgramList, "enterProgramList", "");
        }

        /// <summary>
        /// Calls the page's callback for the event: the name it subscribed with, else the fixed
        /// function (none: nothing is called).
        /// </summary>
        private void CallPage(WebViewSubscribeEventType eventType, string pageFunction, string argument)
        {
            string function;
            // Order of preference: a non-empty subscribed name first, then the fixed function.
            if (!m_subscribedMap.TryGetValue(eventType, out function) || string.IsNullOrEmpty(function))
            {
                function = pageFunction;
            }
            // When both are empty, the page is not called.
            if (string.IsNullOrEmpty(function))
            {
                return;
            }
            // The argument is inserted raw, so callers must pass JSON or a JavaScript literal.
            m_webView.EvaluateJS("jsbridge[" + JsonConvert.SerializeObject(function) + "](" + argument + ");");
        }

        private void SetConnectType(WebViewConnectionType connectType)
        {
            // Repeated reports of the same type do not call the hook again.
            if (connectType == CurrentConnectType)
            {
                return;
            }
            CurrentConnectType = connectType;
            OnConnectionTypeChanged(connectType);
        }

        /// <summary>
        /// SDR maps to RC, and any other link mode maps to NotConnected.
        /// </summary>
        private static WebViewConnectionType ConnectTypeOf(LinkMode linkMode)
        {
            switch (linkMode)
            {
                case LinkMode.AP:
                    return WebViewConnectionType.AP;
                case LinkMode.Station:
                    return WebViewConnectionType.Station;
                case LinkMode.SDR:
                    return WebViewConnectionType.RC;
                default:
                    return WebViewConnectionType.NotConnected;
            }
        }

        #endregion

        #region page requests

        private void OnSubscribe(VirtualWebMessage message)
        {
            string type;
            string callback;
            // Both arguments are needed. If only cb_id is present, the error goes to
            // jsbridge[cb_id]. If cb_id is missing, AckMessage finds no id and nothing answers.
            if (!message.Args.TryGetValue("type", out type) || !message.Args.TryGetValue("cb_id", out callback))
            {
                AckMessage(message, new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing));
                return;
            }
            // cb_id serves here as the callback name for later pushes, and a successful subscribe
            // sends no ack. For example, type=3 stores enum value 3. int.Parse throws on a value
            // that is not a number.
            SubscribeEvent((WebViewSubscribeEventType)int.Parse(type), callback);
        }

        private void OnUnsubscribe(VirtualWebMessage message)
        {
            string type;
            if (message.Args.TryGetValue("type", out type))
            {
                // Removing a type that is not subscribed does nothing.
                m_subscribedMap.Remove((WebViewSubscribeEventType)int.Parse(type));
            }
            // The ack is sent whether or not a type was given.
            ackMessageIfNeeded(message);
        }

        /// <summary>
        /// These handlers do nothing here. A page request whose override does not call AckMessage
        /// never gets an answer.
        /// </summary>
        protected virtual void OnSaveDsp(VirtualWebMessage message) { }
        protected virtual void OnRunBlock(VirtualWebMessage message) { }
        protected virtual void OnStopBlock(VirtualWebMessage message) { }
        protected virtual void OnGoMenu(VirtualWebMessage message) { }
        protected virtual void OnGetCarStatus(VirtualWebMessage message) { }
        protected virtual void OnGetScratchListData(VirtualWebMessage message) { }
        protected virtual void OnGetPythonListData(VirtualWebMessage message) { }
        protected virtual void OnSetProgramType(VirtualWebMessage message) { }
        protected virtual void OnShareProgram(VirtualWebMessage message) { }
        protected virtual void OnDeleteProgram(VirtualWebMessage message) { }
        protected virtual void OnGetProgramContent(VirtualWebMessage message) { }
        protected virtual void OnRenameProgram(VirtualWebMessage message) { }
        protected virtual void OnGetRawDspContent(VirtualWebMessage message) { }
        protected virtual void OnGetDspUrl(VirtualWebMessage message) { }
        protected virtual void OnGetDeviceFirmwareVersion(VirtualWebMessage message) { }
        protected virtual void OnSaveGuide(VirtualWebMessage message) { }
        protected virtual void OnLoadGuide(VirtualWebMessage message) { }
        protected virtual void OnGoGuideMenu(VirtualWebMessage message) { }
        protected virtual void OnSaveFinishedGuideXml(VirtualWebMessage message) { }
        protected virtual void OnGetSystemInfo(VirtualWebMessage message) { }

        #endregion
    }
}
