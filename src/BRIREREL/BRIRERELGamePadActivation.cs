/*
 * Drives gamepad activation against a server. It watches the gamepad's connection,
 * activation-settings and firmware-version keys. Once the device reports it is not activated and a
 * firmware version and a signed-in user are known, it builds and signs a request, stores it by
 * serial number in a persisted cache, and posts it when the network is reachable. A reply that
 * passes validation is cached and written back to the device as activated settings, and success
 * removes the cache entry. Reachability changes resend cached requests that still lack a reply.
 */
using System;
using System.Collections.Generic;
using System.Net;

using BRIREREL.Activation;
using ValnoRex;
using Newtonsoft.Json;
using UnityEngine;
using Base.AppService;
using COMMON;

namespace BRIREREL
{

    /// <summary>
    /// 遥控器激活模块
    /// </summary>
    public class BRIRERELGamePadActivation : BRIRERELActivationBase
    {
        private const string iosKey = "IOS_APP_KEY_PLACEHOLDER";
        private const string androidKey = "ANDROID_APP_KEY_PLACEHOLDER";
        private const string windowsKey = "WINDOWS_APP_KEY_PLACEHOLDER";
        private const string macKey = "MAC_APP_KEY_PLACEHOLDER";

        private const string GAME_PAD_ACTIVATION_CACHE_KEY = "3e45eca1-e265-40ec-a637-10869973b1d2";

        /// <summary>
        /// 服务器返回Http回调
        /// </summary>
        public Action<string,int> OnHttpResponse;
        internal const string ProductName = "Robomaster";
        /// <summary>
        /// Keyed by gamepad serial number. Each entry holds the signed request and, once received,
        /// the server reply. This is the only persisted state, so entries survive restarts until
        /// the device write succeeds or the server rejects the request.
        /// </summary>
        private Dictionary<string, BRIRERELGamePadActivationInfo> mActivationRequestDict = new Dictionary<string, BRIRERELGamePadActivationInfo>();
        /// <summary>
        /// Posts still in flight, each tagged with its serial number. StartServerActivation checks
        /// this list so that one serial number never has two posts running at once.
        /// </summary>
        private List<BRIRERELHttpService> mHttpServices = new List<BRIRERELHttpService>();

        /// <summary>
        /// Serial number of the gamepad being handled now. HandleServerResponse applies replies
        /// only for this one; cached replies for other gamepads wait until that gamepad comes back.
        /// </summary>
        private string mGamePadSerialNumber;
        private string mGamePadFirmwareVersion;
        /// <summary>
        /// Null until the device reports its activation settings. Only the first successful report
        /// is kept, and later reports are ignored until a successful connection-key event resets
        /// this field.
        /// </summary>
        private BRIRERELGamePadActivationSettingsParamValue mSettings = null;

        private string mUserId;
        private string mUserEmail;
        private string mUserToken;


        public BRIRERELGamePadActivation()
        {
            //读取Cache
            LoadFromCache();

            //监听设备连接
            BRIRERELCommandController.Instance().StartListeningOnKey(
                    BRIRERELKeys.BRIRERELRobomasterGamePadConnection, this, new Action<BRIRERELResult>(result =>
                    {
                        // Any successful connection-key result clears the settings and the
                        // firmware version, so that the next reports from the connected gamepad
                        // are read fresh and can start activation again.
                        if(result.Succeeded)
                        {
                            mSettings = null;
                            mGamePadFirmwareVersion = null;
                        }
                    }), true
                    );

            //监听设备激活状态
            BRIRERELCommandController.Instance().StartListeningOnKey(
                BRIRERELKeys.BRIRERELRobomasterGamePadActivationSettings, this, new Action<BRIRERELResult>(result =>
                {
                    // The mSettings == null check keeps only the first report after a reset.
                    // Activation starts here if the firmware version arrived first; otherwise the
                    // firmware-version listener starts it, so either order of arrival works.
                    if (result.Succeeded && mSettings == null)
                    {
                        mSettings = result.Value as BRIRERELGamePadActivationSettingsParamValue;
                        Debug.Log("[RDK] GamePad: BRIRERELRobomasterGamePadActivationSettings Update: SN: " + (mSettings.SerialNumber) + " Activated: " + mSettings.IsActivated + " ActivateTime: " + mSettings.ActivateTime);

                        //开启激活流程
                        if (!mSettings.IsActivated && !string.IsNullOrEmpty(mGamePadFirmwareVersion))
                        {
                            AddActivationModule(mSettings.SerialNumber, mGamePadFirmwareVersion, mSettings.ActivateTime);
                        }
                    }
                }),true
            );

            //监听设备固件版本
            BRIRERELCommandController.Instance().StartListeningOnKey(
                BRIRERELKeys.BRIRERELRobomasterGamePadFirmwareVersion, this, new Action<BRIRERELResult>(result =>
                {
                    if (result.Succeeded)
                    {
                        Debug.Log("[RDK] GamePad: BRIRERELRobomasterGamePadFirmwareVersion Update: " + result.Value.StringValue);
                        mGamePadFirmwareVersion = result.Value.StringValue;
                        //开启激活流程
                        if (mSettings != null && !mSettings.IsActivated)
                        {
                            // Mirrors the settings listener and starts activation when the
                            // settings arrived earlier. A repeated firmware report calls
                            // AddActivationModule again, which then finds the serial number in the
                            // cache and only replays a stored reply.
                            AddActivationModule(mSettings.SerialNumber, mGamePadFirmwareVersion, mSettings.ActivateTime);
                        }
                    }
                }), true
            );

            //监听网络连通性
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnServerReachabilityChanged;
            // Called once with the current state, so cached requests without a reply are posted at
            // once when the network is already up.
            OnServerReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
        }

        public void Destroy()
        {
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnServerReachabilityChanged;
            BRIRERELCommandController.Instance().StopListening(this);
        }

        /// <summary>
        /// 设置用户信息
        /// </summary>
        /// <param name="userid">用户ID</param>
        /// <param name="email">用户email</param>
        /// <param name="usertoken">用户Token</param>
        public void SetUserInfo(string userid, string email, string usertoken)
        {
            mUserId = userid;
            mUserEmail = email;
            mUserToken = usertoken;

            // The token is masked in the log; only whether it is empty is shown.
            Debug.Log("[RDK] GamePad: Set UserId = " + mUserId + " mEmail = " + mUserEmail + " UserToken = " + (string.IsNullOrEmpty(mUserToken) ? "" : "******"));

            //开启激活流程
            if (!string.IsNullOrEmpty(mUserId) &&
                    !string.IsNullOrEmpty(mUserToken) &&
                    mSettings != null && 
                    !mSettings.IsActivated &&
                    !string.IsNullOrEmpty(mGamePadFirmwareVersion))
            {
                // Covers login arriving after the device reports. All three sources (settings,
                // firmware version and user info) lead to AddActivationModule, whichever of them
                // arrives last.
                AddActivationModule(mSettings.SerialNumber, mGamePadFirmwareVersion, mSettings.ActivateTime);
            }

        }


        /// <summary>
        /// 添加激活功能模块
        /// </summary>
        /// <param name="version">固件版本号</param>
        /// <param name="timestamp">用户开机时间</param>
        /// <returns>添加是否成功/param>
        public bool AddActivationModule(string sn, string firmwareVersion, ulong timestamp)
        {
            // Returns false without touching any state when the serial number or the firmware
            // version is missing.
            if (string.IsNullOrEmpty(sn) || string.IsNullOrEmpty(firmwareVersion))
            {
                return false;
            }
            
            // Set before the cache check, so a reply handled later by HandleServerResponse or
            // OnHttpServiceCompleted is matched against this gamepad.
            mGamePadSerialNumber = sn;
            //UPdateOffline
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvRequest, "GamePad: Recv Activate Request From Device, SN = " + sn);

            Debug.Log("[RDK] GamePad: Start Handle Activation Request, SN = " + sn);

            // A cached entry means a signed request already exists, so no new one is built. A
            // stored reply is applied at once; otherwise the request waits to be resent on a
            // reachability change. In both cases the call returns true.
            if (mActivationRequestDict.ContainsKey(sn))
            {
                Debug.Log("[RDK] GamePad: Activation Request already exist in Cache");
                BRIRERELGamePadActivationInfo requestInfo = mActivationRequestDict[sn];
                if (requestInfo.Response != null)
                {
                    Debug.Log("[RDK] GamePad: Response for Activation Request already exist, Start Handle Response ");
                    HandleServerResponse(requestInfo.Response);
                }

                return true;
            }

            // The user checks come after the cache check, so a cached reply can still be applied
            // while no user is signed in.
            if (string.IsNullOrEmpty(mUserId) ||
                string.IsNullOrEmpty(mUserToken))
            {
                Debug.Log("[RDK] GamePad: The UserId or UserToken is empty, exit Activation Request");
                return false;
            }

            BRIRERELGamePadActivationRequestInfo request = new BRIRERELGamePadActivationRequestInfo(sn, firmwareVersion, timestamp);
            request.SetUserInfo(mUserId, mUserToken, mUserEmail);

            // HandleServerResponse later uses the same key to validate the reply.
            string key = BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELGamePadActivateSignatureKey);
            if (request.Sign(key))
            {
                BRIRERELGamePadActivationInfo record = new BRIRERELGamePadActivationInfo();
                record.Request = request;
                record.Response = null;
                // Cached before any post, so a request signed while offline is kept and is sent by
                // OnServerReachabilityChanged once the network returns.
                mActivationRequestDict.Add(sn, record);
                SaveToCache();

              

                Debug.Log("[RDK] GamePad: Save Activation Request Into Cache");
                // When the network is unreachable, nothing is posted now and the call still
                // returns true.
                if (BRIRERELNetworkManager.DefaultManager().InternetReachable)
                {
                    Debug.Log("[RDK] GamePad: Server Reachable");
                    StartServerActivation(sn, request.GetActivationParams());
                }

                return true;

            }

            Debug.Log("[RDK] GamePad: Sign Activation Request Failed, exit Activation Request");
            return false;
        }

        /// <summary>
        /// 服务器连通性检测
        /// </summary>
        /// <param name="reachable">是否连通/param>
        public void OnServerReachabilityChanged(bool reachable)
        {
            Debug.Log("[RDK] GamePad: Server Reachable Changed: " + reachable);
            if (reachable)
            {
                // Entries that already have a reply are skipped. StartServerActivation also skips
                // serial numbers whose post is still running, so repeated reachability events do
                // not post twice.
                foreach (var record in mActivationRequestDict)
                {
                    if (record.Value.Response != null)
                    {
                        Debug.Log("GamePad: Response exist, Skipped! SN: " + record.Key);
                        continue;
                    }

                    StartServerActivation(record.Key, record.Value.Request.GetActivationParams());
                }
            }
        }

        private void HandleServerResponse(BRIRERELGamePadActivationResponseInfo response)
        {
            // Without a current serial number the reply cannot be matched to a device, so it is
            // dropped here. It stays in the cache.
            if (string.IsNullOrEmpty(mGamePadSerialNumber))
            {
                return;
            }

            if (response == null)
            {
                return;
            }
            
            Debug.Log("[RDK] GamePad: Start Handle Server Response");

            //验签
            string key = BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELGamePadActivateSignatureKey);
            
            // Validation also fails on an empty key or a status other than 200. In every failure
            // branch the cached entry is kept, so the next AddActivationModule for this serial
            // number tries the reply again.
            if (response.Validation(key))
            {
                BRIRERELGamePadResponseItem data = response.GetActivationData(mGamePadSerialNumber);
                if (data != null)
                {
                    Debug.Log("[RDK] GamePad: Get activation data from Server Response Succeeded. timestamp: " + data.timestamp + " enabled:" + data.enabled);
                    // The reply's timestamp string is parsed as int and becomes the device's
                    // activate time; for example, "1600000000" is written as ActivateTime
                    // 1600000000. The enabled field is only logged.
                    UpdateActivationSettings(mGamePadSerialNumber, int.Parse(data.timestamp), true);
                    return;
                }

                Debug.Log("[RDK] GamePad: Get activation data from Server Response failed, exist handle");
                return;
            }

            Debug.Log("[RDK] GamePad: Server Response Validation failed, exist handle");
        }


        /// <summary>
        /// Writes activated settings to the gamepad. OnHttpResponse fires before the device write,
        /// so it is raised even if the write then fails. The cache entry is removed and an
        /// analytics event is sent only after a successful write.
        /// </summary>
        private void UpdateActivationSettings(string sn, int activatetime, bool activated)
        {
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSendResult,"GamePad: Send Activate Result To Device, SN = " + sn);
            Debug.Log("[RDK] GamePad: UpdateActivationSettings SN = " + sn + " ActivateTime = " + activatetime + " IsActivated = " + activated);
            BRIRERELGamePadActivationSettingsParamValue settings = new BRIRERELGamePadActivationSettingsParamValue();
            settings.ActivateTime = (uint)activatetime;
            settings.IsActivated = activated;
            settings.SerialNumber = sn;
            if (OnHttpResponse!=null)
            {
                OnHttpResponse(sn, activatetime);
            }
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterGamePadActivationSettings, settings, resut =>
            {
                if(resut.Succeeded)
                {
                    OnActivateResult(true, "Activate Succeeded!");

                    Debug.Log("[RDK] GamePad: UpdateActivationSettings Succeeded!!!!");
                    UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSuccess,"GamePad: Activate Succeeded, SN = " + sn);
                    // Removing the entry after a confirmed write ends the cycle. If the write
                    // fails, the entry and its reply remain, so the next AddActivationModule for
                    // this serial number replays them.
                    if (mActivationRequestDict.ContainsKey(sn))
                    {
                        
                        mActivationRequestDict.Remove(sn);
                        SaveToCache();
                    }

               




                    Dictionary<string,string> dic = new Dictionary<string, string>();
                    dic.Add("sn", sn);
                    EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, new object[] { "rm_app_gamepad_activate", dic });

                }
                else
                {
                    OnActivateResult(false, "GamePad Activate Failed, Error = " + resut.ErrorDesc);
                    Debug.Log("[RDK] GamePad: UpdateActivationSettings Failed: " + resut.ErrorDesc );
                    UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateFailed,"GamePad: Activate Failed, SN = " + sn + " Error:" + resut.ErrorDesc);
                }
            });


        }

        //以下是缓存相关处理
        private void LoadFromCache()
        {
            // When there is no cache data, the field keeps its empty dictionary. A deserialization
            // exception is only logged.
            string objStr = BRIRERELPlayerPrefs.GetString(GAME_PAD_ACTIVATION_CACHE_KEY);
            if (string.IsNullOrEmpty(objStr))
            {
                return;
            }

            try {
                mActivationRequestDict = JsonConvert.DeserializeObject<Dictionary<string, BRIRERELGamePadActivationInfo>>(objStr);
                Debug.Log("[RDK] GamePad: Load Cache Succeeded! Count = " + mActivationRequestDict.Count);
            } catch (Exception e) {
                Debug.Log("[RDK] GamePad: Load Cache Failed! Error = " + e);
            }
        }

        //以下是缓存相关处理
        private void SaveToCache()
        {
            // The whole dictionary is rewritten and saved after each add, reply or removal, so the
            // stored copy follows memory.
            string objStr = JsonConvert.SerializeObject(mActivationRequestDict);
            BRIRERELPlayerPrefs.SetString(GAME_PAD_ACTIVATION_CACHE_KEY, objStr);
            BRIRERELPlayerPrefs.Save();
        }

        private void StartServerActivation(string sn, Dictionary<string, string> dict)
        {
            // Returns early while a post for this serial number is still running, which keeps at
            // most one request in flight per serial number.
            foreach (var item in mHttpServices)
            {
                if (item.Tag == sn)
                {
                    return;
                }
            }
            Debug.Log("[RDK] GamePad: Send Activation Request To Server: SN = " + sn );
            //UpdateOffline
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSendRequest,"GamePad: Send Activate Request To Server, SN = " + sn);
            // NetworkConst.isDebug selects the target URL. The parameters go out as a form-encoded
            // POST.
            BRIRERELHttpService service = new BRIRERELHttpService(BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.GamePadActivation, NetworkConst.isDebug));
            service.SendParams = dict;
            service.Tag = sn;
            service.ContentType = "application/x-www-form-urlencoded";
            service.Method = "POST";
            service.OnHttpCompleted += OnHttpServiceCompleted;
            service.Start();
            mHttpServices.Add(service);
        }

        private void OnHttpServiceCompleted(BRIRERELHttpService service, BRIRERELHttpError error, string message)
        {
            // The service is destroyed and removed from the in-flight list first, so after any
            // outcome below StartServerActivation may post this serial number again.
            service.Destroy();
            mHttpServices.Remove(service);
            if (error == BRIRERELHttpError.None) {

                if (string.IsNullOrEmpty(message)) {
                    Debug.Log("[RDK] GamePad: Server Activation Response Error: Result = null  SN = " + service.Tag);
                   OnActivateResult(false,"Server Activation Response Error: Result = null  SN = " + service.Tag);
                    
                    return;
                }

                try {
                    BRIRERELGamePadActivationResponseInfo responseInfo = JsonConvert.DeserializeObject<BRIRERELGamePadActivationResponseInfo>(message);
                    // There are two separate failure paths. Transport errors take the final else
                    // branch. A parsed body whose own status is not 200 counts as a rejection and
                    // deletes the cached request, so the next device report builds and signs a new
                    // one.
                    if (responseInfo.status == (int)HttpStatusCode.OK) {
                        Debug.Log("[RDK] GamePad: Server Activation Response Succeeded: " + message + " SN = " + service.Tag);
                        BRIRERELGamePadActivationInfo record = mActivationRequestDict[service.Tag];
                        if (record != null) {
                            record.Response = responseInfo;
                        }

                        // The reply is cached before it is applied, so it survives a restart or a
                        // change of the current gamepad.
                        SaveToCache();
                        Debug.Log("[RDK] GamePad: Save Server Activation Response To Cache ");
                        UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvResult, "GamePad: Recv Activate Result From Server, SN = " + service.Tag);
                        // Replies for a gamepad that is not current stay cached and are applied
                        // when AddActivationModule next sees that serial number.
                        if (mGamePadSerialNumber == service.Tag) {
                            Debug.Log("[RDK] GamePad: Server Activation Response is current activation ");
                            HandleServerResponse(responseInfo);
                        }
                    } else {
                        UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvResult, "GamePad: Recv Activate Result From Server, Error = " + responseInfo.status_msg);
                        Debug.Log("[RDK] GamePad: Server Activation Response Error: Status = " + responseInfo.status + " Message = " + responseInfo.status_msg);
                        OnActivateResult(false, "Server Activation Response Error: Status = " + responseInfo.status + " Message = " + responseInfo.status_msg);
                        if (mActivationRequestDict.ContainsKey(service.Tag))
                        {
                            mActivationRequestDict.Remove(service.Tag);
                            SaveToCache();
                        }
                    }
                } catch (Exception e) {
                    // Parse failures, like transport errors, leave the cached request without a
                    // reply, so the next reachability change posts it again.
                    Debug.Log("[RDK] GamePad: Server Activation Response Parse Error: "+ e.Message + "  Message:  " + message + " SN = " + service.Tag);
                    OnActivateResult(false,"Server Activation Response Parse Error: "+ e.Message + "  Message:  " + message + " SN = " + service.Tag);
                }
            }
            else {
                Debug.Log("[RDK] GamePad: Server Activation Response Error: " + message + " SN = " + service.Tag);
                OnActivateResult(false,"Server Activation Response Error: " + message + " SN = " + service.Tag);
            }
        }


        private void OnActivateResult(bool succeeded,string msg)
        {
        }
    }
}
