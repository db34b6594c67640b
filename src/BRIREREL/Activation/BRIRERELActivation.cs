/*
 * Drives robot activation in two modes that share one state. In the foreground flow the UI calls
 * StartServerActivate, then StartRobotActivate, and polls the completion flags and errorCode. The
 * background flow starts when the device sends an offline request. Native events reach
 * OnEventCallback, which records the serial number and hands requests and status codes to the main
 * thread. Server calls are signed form POSTs, one in flight per serial number, and their replies
 * are routed by m_IsMainActivation. Background request/result pairs persist in player prefs per
 * serial number and are retried whenever the network becomes reachable; a small XOR and hex helper
 * class sits in a second namespace.
 */
namespace BRIREREL.Activation
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using COMMON;
    using ValnoRex;
    using Newtonsoft.Json;
    using UnityEngine;

    /// <summary>
    /// Request/result pair kept per serial number in the persisted cache; an empty result means the
    /// server has not yet answered for that request.
    /// </summary>
    [Serializable]
    public class BRIRERELActivationMessage
    {
        public string request;
        public string result;
    }

    public class BRIRERELRobotActivationHandler : BRIRERELEventHandler
    {
        /// <summary>
        /// Raised with the serial number when the device asks for a foreground activation, unless a
        /// robot activation is already under way.
        /// </summary>
        public event Action<string> OnRecvRobotActivationRequest;
        /// <summary>
        /// Progress reports meant for the background flow, although the send-request and
        /// receive-result steps also report while in foreground mode.
        /// </summary>
        public event Action<BRIRERELOfflineActivateStatus, string> OnOfflineActivateStatusChanged;
        /// <summary>
        /// Set true when the server step ends, whether it succeeded or failed; callers read
        /// errorCode to tell which.
        /// </summary>
        public bool isServerActivateCompleted { get; internal set; }
        public bool isRobotActivateCompleted { get; internal set; }
        /// <summary>
        /// Also serves as the state of the foreground flow: ServerActivating and RobotActivating
        /// mark the step under way, None marks success, and other values mark a failure.
        /// </summary>
        public RMActivationErrorCode errorCode { get; set; }

        /// <summary>
        /// Background cache keyed by serial number; LoadFromCache replaces it wholesale, and
        /// SaveToCache writes it back after each change that should survive a restart.
        /// </summary>
        private Dictionary<string, BRIRERELActivationMessage> m_Cache = new Dictionary<string, BRIRERELActivationMessage>();
        /// <summary>
        /// Player prefs key under which the cache is stored as JSON.
        /// </summary>
        private const string ACTIVATION_CACHE_KEY = "5ef31196-526f-11e8-9c2d-fa7ae01bbebc";
        private string m_CurrentSerialNumber;
        /// <summary>
        /// Server result for the foreground flow, held only in memory and never written to the
        /// cache.
        /// </summary>
        private string m_CurrentActivationResult;
        /// <summary>
        /// HTTP requests in flight, each tagged with its serial number so StartServerActivation can
        /// skip duplicates.
        /// </summary>
        private List<BRIRERELHttpService> mHttpServices = new List<BRIRERELHttpService>();
        private Base.TOOL.CoroutineTool mCoroutineTool;
        /// <summary>
        /// Timeout coroutine of the current robot activation, stopped when the device reports a
        /// status.
        /// </summary>
        private UnityEngine.Coroutine mCoroutine;
        private Dictionary<int, string> m_ErrorDict;
        /// <summary>
        /// True for the foreground flow and false after DoBackgroundActivation; decides how server
        /// replies and device statuses are handled.
        /// </summary>
        private bool m_IsMainActivation = true;

        /// <summary>
        /// Loads the cache before registering for events so background requests find it, and sends
        /// the app version details to the native side. It then evaluates reachability once, so
        /// cached entries without a result are retried at startup when online.
        /// </summary>
        public BRIRERELRobotActivationHandler()
        {
            mCoroutineTool = Base.TOOL.CoroutineTool.CreateCoroutineTool("BRIRERELRobotActivationHandler");

            LoadFromCache();
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.Activation);

            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.Activation);
            string version = Application.version;

            e.ResetSubType((uint)BRIRERELActivationEventSubTypes.SetAppVersion);
            BRIRERELUnityBridge.Instance().SendEvent(e, version);

            e.ResetSubType((uint)BRIRERELActivationEventSubTypes.SetPhoneAppVersionSurfix);
            BRIRERELUnityBridge.Instance().SendEvent(e, "XW0607");

            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnServerReachabilityChanged;
            OnServerReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
        }

        /// <summary>
        /// Undoes the constructor's registrations and releases its coroutine tool.
        /// </summary>
        public void Destroy()
        {
            Base.TOOL.CoroutineTool.DeleteCoroutineTool(mCoroutineTool);
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnServerReachabilityChanged;
            BRIRERELUnityBridge.Instance().UnregisterEventHandler(this);
            BRIRERELCommandController.Instance().StopListening(this);
        }

        /// <summary>
        /// Asks the native side to start the foreground activation; the HTTP request itself is sent
        /// by DoForegroundActivation once a RecvOnlineActivationRequest event arrives. A robot
        /// activation in progress makes this report completion and return, and a server activation
        /// in progress leaves everything unchanged. A missing serial number completes at once with
        /// ActivationRequestNotExist.
        /// </summary>
        public void StartServerActivate()
        {
            if (errorCode == RMActivationErrorCode.RobotActivating)
            {
                isServerActivateCompleted = true;
                return;
            }
            if (errorCode == RMActivationErrorCode.ServerActivating)
            {
                return;
            }

            errorCode = RMActivationErrorCode.ServerActivating;
            isServerActivateCompleted = false;

            if (string.IsNullOrEmpty(m_CurrentSerialNumber))
            {
                isServerActivateCompleted = true;
                errorCode = RMActivationErrorCode.ActivationRequestNotExist;
                return;
            }

            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: User Send Activation Request To Server ");

            // Cleared so StartRobotActivate cannot send a result left over from an earlier
            // request.
            m_CurrentActivationResult = null;

            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.Activation, (uint)BRIRERELActivationEventSubTypes.StartActivate);
            BRIRERELUnityBridge.Instance().SendEvent(e);
        }

        /// <summary>
        /// Sends the stored server result to the device and starts a 5 second timeout, mirroring
        /// StartServerActivate's guards. It completes at once with an error code when there is no
        /// serial number or no result yet, so it must follow a successful server step.
        /// </summary>
        public void StartRobotActivate()
        {
            if (errorCode == RMActivationErrorCode.ServerActivating)
            {
                isRobotActivateCompleted = true;
                return;
            }
            if (errorCode == RMActivationErrorCode.RobotActivating)
            {
                return;
            }

            errorCode = RMActivationErrorCode.RobotActivating;
            isRobotActivateCompleted = false;

            if (string.IsNullOrEmpty(m_CurrentSerialNumber))
            {
                errorCode = RMActivationErrorCode.ActivationRequestNotExist;
                isRobotActivateCompleted = true;
                return;
            }

            if (string.IsNullOrEmpty(m_CurrentActivationResult))
            {
                errorCode = RMActivationErrorCode.ActivationResultNotExist;
                isRobotActivateCompleted = true;
                return;
            }

            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: User Send Activation Result To Device ");

            DoRobotActivateWithResult(m_CurrentActivationResult);

            // UpdateActivationStatus stops this timer when the device answers; otherwise
            // ActivateTimeoutTimer sets RobotActivateTimeout.
            mCoroutine = mCoroutineTool.StartCoroutine(ActivateTimeoutTimer());
        }

        /// <summary>
        /// Resets errorCode to None and marks both steps complete so pollers stop waiting, then
        /// tells the native side to cancel. A running timeout coroutine then finds errorCode no
        /// longer RobotActivating and changes nothing.
        /// </summary>
        public void CancelRobotActivate()
        {
            errorCode = RMActivationErrorCode.None;
            isRobotActivateCompleted = true;
            isServerActivateCompleted = true;
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.Activation, (uint)BRIRERELActivationEventSubTypes.CancelActivate);
            BRIRERELUnityBridge.Instance().SendEvent(e, (string)null);

            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Cancel Activate... ");
        }

        public string GetSerialNumber()
        {
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: GetSerialNumber SN = " + m_CurrentSerialNumber);
            return m_CurrentSerialNumber;
        }

        public void SetUserToken(string token)
        {
            Debug.Log("RobotActivation: SetUserToken");
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.Activation, (uint)BRIRERELActivationEventSubTypes.SetUserToken);
            BRIRERELUnityBridge.Instance().SendEvent(e, token);
        }

        public void SetFirmwarePackageVersion(string version)
        {
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: SetFirmwarePackageVersion " + version);
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.Activation, (uint)BRIRERELActivationEventSubTypes.SetFirmwarePackageVersion);
            BRIRERELUnityBridge.Instance().SendEvent(e, version);
        }

        /// <summary>
        /// Applies a device status on the main thread, ignoring statuses until a serial number is
        /// known. A foreground request switches back to foreground mode. Other statuses go to
        /// foreground handling while m_IsMainActivation holds, and to background reporting
        /// otherwise.
        /// </summary>
        private void UpdateActivationStatus(RMActivationStatus status)
        {
            if (string.IsNullOrEmpty(m_CurrentSerialNumber))
            {
                Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Update Activation Status, SN is Empty, Skip handle status " + status);
                return;
            }

            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Update Activation Status " + status);

            // 激活请求(前台)  防止app重启后一直卡在此界面
            if (status == RMActivationStatus.RequestForegroundActivate)
            {
                // Drops any background entry for this serial number in memory; the stored copy
                // changes only on the next SaveToCache.
                if (m_Cache.ContainsKey(m_CurrentSerialNumber))
                {
                    m_Cache.Remove(m_CurrentSerialNumber);
                }
                m_IsMainActivation = true;
                if (errorCode != RMActivationErrorCode.RobotActivating && OnRecvRobotActivationRequest != null)
                {
                    Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: OnRecvRobotActivationRequest SN = " + m_CurrentSerialNumber);
                    OnRecvRobotActivationRequest(m_CurrentSerialNumber);
                }
            }
            // 激活状态
            else if (m_IsMainActivation)
            {
                // Statuses that arrive while no robot activation is running are ignored, for
                // example after a timeout or a cancel.
                if (errorCode == RMActivationErrorCode.RobotActivating)
                {
                    if (status == RMActivationStatus.RobotActivateSucceeded)
                    {
                        errorCode = RMActivationErrorCode.None;
                    }
                    else if (status == RMActivationStatus.ActivationDataInvalid)
                    {
                        errorCode = RMActivationErrorCode.RobotActivateDataError;
                    }
                    else if (status == RMActivationStatus.RobotActivateFailed)
                    {
                        errorCode = RMActivationErrorCode.RobotActivateFailed;
                    }
                    else if (status == RMActivationStatus.ActivateTargetChanged)
                    {
                        errorCode = RMActivationErrorCode.RobotChanged;
                    }
                    else
                    {
                        errorCode = RMActivationErrorCode.Unknown;
                    }

                    // Any status, even an unmapped one, ends the robot step, so the timeout
                    // coroutine is stopped.
                    isRobotActivateCompleted = true;

                    if (mCoroutine != null)
                    {
                        mCoroutineTool.StopCoroutine(mCoroutine);
                        mCoroutine = null;
                    }
                }
            }
            // 离线激活(后台)
            else
            {
                // Success removes the cache entry so DoBackgroundActivation will not resend that
                // result; failures keep it.
                if (status == RMActivationStatus.RobotActivateSucceeded)
                {
                    if (m_Cache.ContainsKey(m_CurrentSerialNumber))
                    {
                        m_Cache.Remove(m_CurrentSerialNumber);
                        SaveToCache();
                    }
                    UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSuccess, "Robot: Activate Success, SN = " + m_CurrentSerialNumber);
                }
                else if (status == RMActivationStatus.RobotActivateFailed)
                {
                    UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateFailed, "Robot: Activate Failed, SN = " + m_CurrentSerialNumber);
                }
                else
                {
                    UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateFailed, "Robot: Activate Failed, Status = " + status);
                }
            }
        }

        /// <summary>
        /// Foreground requests go straight to the server without touching the cache.
        /// </summary>
        private void DoForegroundActivation(string request)
        {
            StartServerActivation(m_CurrentSerialNumber, request);
        }

        /// <summary>
        /// Handles an offline request from the device: it switches to background mode, then either
        /// resends a cached result or records the request and asks the server.
        /// </summary>
        private void DoBackgroundActivation(string request)
        {
            m_IsMainActivation = false;

            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvRequest, "Robot: Recv Activate Request, SN = " + m_CurrentSerialNumber);

            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Do Background Activation, SN = " + m_CurrentSerialNumber);
            if (m_Cache.ContainsKey(m_CurrentSerialNumber))
            {
                var message = m_Cache[m_CurrentSerialNumber];
                // Same request with a cached result sends that result to the device without a
                // server call. Same request without a result falls through to the server call
                // below.
                if (message.request == request)
                {
                    if (!string.IsNullOrEmpty(message.result))
                    {
                        // 已有结果，直接回传
                        DoRobotActivateWithResult(message.result);
                        return;
                    }
                }
                else
                {
                    // A new request from the same device invalidates the old result.
                    message.request = request;
                    message.result = "";
                    SaveToCache();
                }
            }
            else
            {
                BRIRERELActivationMessage message = new BRIRERELActivationMessage { request = request, result = "" };
                m_Cache[m_CurrentSerialNumber] = message;
                SaveToCache();
            }

            // When offline, the entry waits in the cache until OnServerReachabilityChanged retries
            // it.
            if (BRIRERELNetworkManager.DefaultManager().InternetReachable)
            {
                StartServerActivation(m_CurrentSerialNumber, request);
            }
        }

        /// <summary>
        /// Called by the bridge, possibly off the main thread. Payloads are read from the pointer
        /// here, and only the managed values are captured by the main-thread callbacks. The serial
        /// number is stored directly without dispatch.
        /// </summary>
        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr data, int length, ulong tag)
        {
            var type = e.Type;

            switch (type)
            {
                case BRIRERELUnityEventType.Activation:
                    {
                        var subType = (BRIRERELActivationEventSubTypes)e.SubType;
                        switch (subType)
                        {
                            case BRIRERELActivationEventSubTypes.RecvOnlineActivationRequest:
                                {
                                    var request = BRIRERELTextCoding.StringFromPtr(data);
                                    BRIRERELThreading.DispatchOnMainThread(() =>
                                    {
                                        DoForegroundActivation(request);
                                    });
                                }
                                break;

                            case BRIRERELActivationEventSubTypes.RecvOfflineActivationRequest:
                                {
                                    var request = BRIRERELTextCoding.StringFromPtr(data);
                                    BRIRERELThreading.DispatchOnMainThread(() =>
                                    {
                                        DoBackgroundActivation(request);
                                    });
                                }
                                break;

                            case BRIRERELActivationEventSubTypes.RecvSerialNumber:
                                {
                                    m_CurrentSerialNumber = BRIRERELTextCoding.StringFromPtr(data);
                                    Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: RecvActiationSerialNumber SN = " + m_CurrentSerialNumber);
                                }
                                break;

                            case BRIRERELActivationEventSubTypes.RecvStatus:
                                {
                                    // The status payload is a 32-bit integer cast to
                                    // RMActivationStatus.
                                    var status = (RMActivationStatus)Marshal.ReadInt32(data);
                                    BRIRERELThreading.DispatchOnMainThread(() =>
                                    {
                                        UpdateActivationStatus(status);
                                    });
                                }
                                break;
                            case BRIRERELActivationEventSubTypes.CrossActivate:
                                var state = Marshal.ReadInt32(data);
                                BRIRERELThreading.DispatchOnMainThread(() =>
                                {
                                    // Cross-activation results are not handled here; they are
                                    // forwarded as an integer to the factory event system.
                                    EventMachine.SendEvent(Module.RobotFactory.System.FactoryEventID.Event_CrossActivateResult, new object[] { state });
                                });
                                break;
                            default: break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// When the network comes back, every cached entry still lacking a result is resent;
        /// StartServerActivation skips those already in flight.
        /// </summary>
        public void OnServerReachabilityChanged(bool reachable)
        {
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Server Reachable Changed: " + reachable);
            if (reachable)
            {
                foreach (var item in m_Cache)
                {
                    // 无结果的，重试
                    if (string.IsNullOrEmpty(item.Value.result))
                    {
                        StartServerActivation(item.Key, item.Value.request);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a result to the device; the device's answer arrives later as a RecvStatus event.
        /// </summary>
        private void DoRobotActivateWithResult(string result)
        {
            if(!m_IsMainActivation)
            {
                UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSendResult, "Robot: Send Activate Result To Device, SN = " + m_CurrentSerialNumber);
            }

            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Send activation Result to robot = " + result);
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.Activation, (uint)BRIRERELActivationEventSubTypes.SetActivationResult);
            BRIRERELUnityBridge.Instance().SendEvent(e, result);
        }

        /// <summary>
        /// HMAC-SHA1 over the ASCII text "data=" plus the request, keyed with the ASCII bytes of
        /// the robot activation key, returned as 40 uppercase hex digits without dashes. Non-ASCII
        /// characters become '?' before hashing.
        /// </summary>
        private string GetHMAC(string info)
        {
            var robokey = BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELRobotActivateSignatureKey);

            var data = "data=" + info;
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(robokey)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.ASCII.GetBytes(data));
                return BitConverter.ToString(hash).Replace("-", "").ToUpper();
            }
        }

        /// <summary>
        /// Starts one signed, form-encoded POST per serial number; a call for a serial number that
        /// already has a request in flight returns without doing anything. The URL depends on the
        /// debug network setting.
        /// </summary>
        private void StartServerActivation(string sn, string request)
        {
            foreach (BRIRERELHttpService item in mHttpServices)
            {
                if (item.Tag == sn)
                {
                    return;
                }
            }
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["data"] = request;

            var hmac = GetHMAC(request);
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Start Server Activation SN = " + sn + "  Request = " + request + "  Signature = " + hmac);

            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSendRequest, "Robot: Send Activate Request To Server, SN = " + m_CurrentSerialNumber);

            BRIRERELHttpService service = new BRIRERELHttpService(BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.RobotActivation, Base.AppService.NetworkConst.isDebug));
            service.SendParams = param;
            service.Tag = sn;
            service.ContentType = "application/x-www-form-urlencoded";
            // Same value as hmac above, since the key and input are unchanged.
            service.Signature = GetHMAC(request);
            service.Method = "POST";
            service.OnHttpCompleted += OnHttpServiceCompleted;
            service.Start();
            // OnHttpServiceCompleted removes it from this list, which lets a later call for the
            // same serial number go out again.
            mHttpServices.Add(service);
        }

        /// <summary>
        /// Destroys the service, drops it from the in-flight list, then maps the reply to success
        /// or an error code. A good reply is a JSON object with string values, a "status" of 200
        /// and the result in "message". Other statuses map to ServerRequestParamError. A missing
        /// status, null JSON or any parsing exception maps to ServerResponseDataError.
        /// </summary>
        private void OnHttpServiceCompleted(BRIRERELHttpService service, BRIRERELHttpError error, string message)
        {
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Http Completed With Result: " + message + "  Error: " + error);
            service.Destroy();

            if (mHttpServices.Contains(service))
            {
                mHttpServices.Remove(service);
            }

            if (error == BRIRERELHttpError.None && !string.IsNullOrEmpty(message))
            {
                try
                {
                    var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(message);
                    if (dict != null)
                    {
                        if (dict.ContainsKey("status"))
                        {
                            var status = dict["status"];
                            int code = int.Parse(status);
                            // A 200 reply without a message key reports neither success nor
                            // failure.
                            if (code == 200)
                            {
                                Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Server Activation Response Parse Succeeded: " + message + " SN = " + service.Tag);
                                if (dict.ContainsKey("message"))
                                {
                                    var result = dict["message"];
                                    OnServerActivateSucceeded(service.Tag, result);
                                }
                            }
                            else
                            {
                                Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Server Activation Response Parse Error: status = " + status + " message = " + message + " SN = " + service.Tag);
                                // Example: status "1105" gives ServerRequestParamError with the
                                // table text for 1105, while "404" gives "Unknown Error(404)".
                                OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerRequestParamError, GetErrorDesc(code));
                            }
                        }
                        else
                        {
                            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Server Activation Response Not contain status key !!! " + message + " SN = " + service.Tag);
                            OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerResponseDataError, "Server Activation Response Not contain status key ");
                        }

                    }
                    else
                    {
                        Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Server activation response parse error, null!");
                        OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerResponseDataError, "Server activation response parse error, null!");
                    }
                }
                catch(Exception)
                {
                    // Also reached when int.Parse fails on a non-numeric status.
                    Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Server activation response parse error, Not json data! SN = " + service.Tag + "  Message = " + message);
                    OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerResponseDataError, "Server activation response parse error, Not json data!");
                }
            }
            else
            {
                Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Server Activation Response Error: " + message + " SN = " + service.Tag);
                // Transport errors: server errors, network errors and anything else each get their
                // own code.
                if (error == BRIRERELHttpError.ServerError)
                {
                    OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerActivateFailed, message);
                }
                else if (error == BRIRERELHttpError.NetworkError)
                {
                    OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerNotReachable, message);
                }
                else
                {
                    OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerUnknownError, message);
                }
            }
        }

        /// <summary>
        /// In foreground mode for the connected device, the result is held in memory for
        /// StartRobotActivate. Otherwise it is saved into the cache entry, if one exists, and sent
        /// at once when it belongs to the connected device. Results for other devices stay cached
        /// for DoBackgroundActivation.
        /// </summary>
        private void OnServerActivateSucceeded(string sn, string result)
        {
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvResult, "Robot: Recv Activate Result From Server, SN = " + sn);

            bool theCurrentRobot = m_CurrentSerialNumber == sn;
            if (m_IsMainActivation && theCurrentRobot)
            {
                Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Server Activate Succeeded!");
                m_CurrentActivationResult = result;
                errorCode = RMActivationErrorCode.None;
                isServerActivateCompleted = true;
            }
            else
            {
                if (m_Cache.ContainsKey(sn))
                {
                    m_Cache[sn].result = result;
                }
                SaveToCache();

                Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Activation result Saved");

                if (theCurrentRobot)
                {
                    Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Activation result is current activation");
                    DoRobotActivateWithResult(result);
                }
            }
        }

        /// <summary>
        /// Foreground failures count only for the connected device and end the server step. In
        /// background mode, request or response data errors drop the cache entry so it is not
        /// retried, while other errors keep it for the next reachability retry.
        /// </summary>
        private void OnServerActivateFailed(string sn, RMActivationErrorCode code, string message)
        {
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: OnServerActivateFailed SN = " + sn + "  ErrorCode = " + code + "  Message = " + message);
            if (m_IsMainActivation)
            {
                if (sn == m_CurrentSerialNumber)
                {
                    errorCode = code;
                    isServerActivateCompleted = true;
                }
            }
            else
            {
                UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvResult, "Robot: Server Activate Failed, SN = " + sn + " Code = " + code + " Message = " + message);
                // 请求报错，清缓存
                if (code == RMActivationErrorCode.ServerRequestParamError ||
                    code == RMActivationErrorCode.ServerResponseDataError)
                {
                    if (m_Cache.ContainsKey(sn))
                    {
                        m_Cache.Remove(sn);
                        SaveToCache();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the empty cache with the stored JSON. Unreadable data falls back to an empty
        /// dictionary, and the stored copy stays until the next save.
        /// </summary>
        private void LoadFromCache()
        {
            string info = BRIRERELPlayerPrefs.GetString(ACTIVATION_CACHE_KEY);
            if (!string.IsNullOrEmpty(info))
            {
                try
                {
                    m_Cache = JsonConvert.DeserializeObject<Dictionary<string, BRIRERELActivationMessage>>(info);
                    Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Load Cache Succeeded! Count = " + m_Cache.Count);
                }
                catch (Exception e)
                {
                    Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Load Cache Failed! Error = " + e);
                    m_Cache = new Dictionary<string, BRIRERELActivationMessage>();
                }
            }
        }

        /// <summary>
        /// Writes the whole cache as JSON and flushes player prefs immediately.
        /// </summary>
        private void SaveToCache()
        {
            if (m_Cache == null)
            {
                return;
            }

            var cache = JsonConvert.SerializeObject(m_Cache);
            BRIRERELPlayerPrefs.SetString(ACTIVATION_CACHE_KEY, cache);
            BRIRERELPlayerPrefs.Save();
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "RobotActivation: Save To Cache Succeeded! Count = " + m_Cache.Count);
        }

        /// <summary>
        /// Builds the table on first use and returns the description for a server status code, or
        /// "Unknown Error(code)" for codes not listed.
        /// </summary>
        private string GetErrorDesc(int code)
        {
            if (m_ErrorDict == null)
            {
                m_ErrorDict = new Dictionary<int, string>();
                m_ErrorDict[0] = "激活成功！";
                m_ErrorDict[1] = "服务器数据错误（1）！";
                m_ErrorDict[2] = "网络未连接（2）！";
                m_ErrorDict[3] = "请求服务器失败（3）!";
                m_ErrorDict[4] = "设备激活失败（4）!";
                m_ErrorDict[5] = "激活数据解析错误（5）!";

                m_ErrorDict[1000] = "信息不全（1000），激活失败";
                m_ErrorDict[1002] = "参数错误（1002），激活失败";
                m_ErrorDict[1003] = "信息不全（1003），激活失败";
                m_ErrorDict[1100] = "信息不全（1100），激活失败";
                m_ErrorDict[1101] = "信息不全（1101），激活失败";
                m_ErrorDict[1102] = "信息不全（1102），激活失败";
                m_ErrorDict[1103] = "信息不全（1103），激活失败";
                m_ErrorDict[1105] = "您的设备被禁止激活，请联系客服";
                m_ErrorDict[1106] = "该状态码未应用在APP激活（1106）";
                m_ErrorDict[1107] = "不支持该产品，请联系客服（1107）";
                m_ErrorDict[1108] = "手机号验证错误，请重启APP后重试（1108）";
                m_ErrorDict[1111] = "不支持的模块（1111）";
            }

            if (m_ErrorDict.ContainsKey(code))
            {
                return m_ErrorDict[code];
            }
            return "Unknown Error(" + code + ")";
        }

        private void ShowMessageBox(string msg)
        {
            return;
        }

        /// <summary>
        /// Raises OnOfflineActivateStatusChanged only when it has subscribers.
        /// </summary>
        private void UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus status, string message)
        {
            if (OnOfflineActivateStatusChanged != null)
            {
                OnOfflineActivateStatusChanged(status, message);
            }
        }

        /// <summary>
        /// Waits 5 seconds, then marks the robot step timed out only if it is still running and
        /// incomplete. A cancel or device status in the meantime leaves errorCode untouched.
        /// </summary>
        private System.Collections.IEnumerator ActivateTimeoutTimer()
        {
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "Start ActivateTimeoutTimer");

            yield return new WaitForSeconds(5);

            if (errorCode == RMActivationErrorCode.RobotActivating && !isRobotActivateCompleted)
            {
                errorCode = RMActivationErrorCode.RobotActivateTimeout;
                isRobotActivateCompleted = true;
            }

            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "Activate Timeout ...");

            yield return true;
        }
    }
}

namespace Internal
{
    using BRIREREL.Activation;

    /// <summary>
    /// Byte helpers: a rolling XOR cipher and lowercase hex formatting.
    /// </summary>
    public static class BRIRERELAlgorithmImpl
    {
        public static string GetSignature()
        {
            return null;
        }

        /// <summary>
        /// XORs each byte with a key that starts at 7 and then becomes (key + 7) XOR 178, truncated
        /// to a byte: 7, then 14 XOR 178 = 188, and so on. The output has the same length as the
        /// input.
        /// </summary>
        public static byte[] SimpleEncrypt(byte[] data)
        {
            byte[] result = new byte[data.Length];

            byte key = 7;
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ key);
                // The sum is an int, so a key of 250 gives 257 XOR 178 = 435, which the byte cast
                // cuts to 179.
                key = (byte)(((key + 7) ^ 178));
            }

            return result;
        }

        /// <summary>
        /// Identical to SimpleEncrypt; with the same key sequence, XOR applied twice restores the
        /// input, so SimpleDecrypt(SimpleEncrypt(x)) equals x.
        /// </summary>
        public static byte[] SimpleDecrypt(byte[] data)
        {
            byte[] result = new byte[data.Length];

            byte key = 7;
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ key);
                key = (byte)(((key + 7) ^ 178));
            }

            return result;
        }

        /// <summary>
        /// Two lowercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0aff"; an empty array gives
        /// an empty string.
        /// </summary>
        public static string ToHexString(byte[] data)
        {
            string buffer = "";

            for (int i = 0; i < data.Length; ++i)
            {
                buffer += string.Format("{0:x2}", data[i]);
            }

            return buffer;
        }

    }
}
