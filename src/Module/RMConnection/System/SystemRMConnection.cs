/*
 * Keeps a cached view of the robot link by listening to controller keys and the network manager.
 * The cache holds the connection flag, signal quality, Wi-Fi mode, phone SSID, battery percent and
 * low-power flag, and each change is re-broadcast as an internal event. Other modules read a
 * cached value by sending a Get request; its handler answers on the same change event that live
 * updates use. Requests for the link SSID or password, stored passwords, the connection GUID and
 * the settings page are passed on to the command or controller managers. start must run before
 * stop, because stop removes listeners through mControl, which start assigns.
 */
using COMMON;
using Base.CONTROL;
using Base.TOOL;
using UnityEngine;
using BRIREREL;
using Base.Analytic;

namespace Module.RMConnection.System
{
    /// <summary>
    /// 服务端与客户端连接检测系统
    /// </summary>
    public class SystemRMConnection : LOGIC.ISystem
    {
        //获取事件控制器
        Base.CONTROL.IControl mControl;

        //连接状态
        bool IsConnect = false;

        //信号强度
        int SignalQuality = 0;

        //WiFi Mode
        Module.RMConnection.View.RMWifiMode WiFiMode = View.RMWifiMode.None;
        /// <summary>
        /// Phone-side network name, filled from the network manager in OnWifiSSIDChange and
        /// returned by OnGetWiFiSSID.
        /// </summary>
        string WiFiSSID = "";
        string ConnectedSSID = "";
        //电池电量
        int BatteryPowerPercent = 0;

        /// <summary>
        /// Previous low-power flag, kept so the autosleep toast fires only on a false-to-true
        /// transition.
        /// </summary>
        bool isInLowePowerMode;

        //start.
        public void start()
        {
            // The simulator flag selects the UnReal controller; RobotInfo makes the same choice,
            // so both listen on the same kind of control.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            // Two handlers share this key: one updates the cached state and the other only toasts.
            // Each is registered separately so stop can remove each one by its own delegate.
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterSystemConnection, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterSystemConnectionToast, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELAirLinkSignalQuality, OnAirLinkSignalQuality, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnWiFiLinkMode, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, OnRobomasterBatteryPowerPercent, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkInterference, OnWiFiLinkInterference, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption, this.OnIsLowPowerConsumption, this);
            // The handler is subscribed first and then called once with the current SSID, so
            // WiFiSSID is filled before any change fires.
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWifiSSIDChange;
            OnWifiSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);

            //add internal event receiver
            EventMachine.Register(RMConnectionEvent.GetIsConnect, OnGetIsConnect);
            EventMachine.Register(RMConnectionEvent.GetSignalQuality, OnGetSignalQuality);
            EventMachine.Register(RMConnectionEvent.GetBatteryPowerPercent, OnGetBatteryPowerPercent);
            EventMachine.Register(RMConnectionEvent.GetWiFiMode, OnGetWiFiMode);
            EventMachine.Register(RMConnectionEvent.GetWiFiSSID, OnGetWiFiSSID);

            // Unlike the Get requests above, these three are answered through a callback or a
            // reply event that the handlers below build themselves.
            EventMachine.Register(RMConnectionEvent.GetBRIRERELWifiLinkSSID, OnGetBRIRERELWifiLinkSSID);
            EventMachine.Register(RMConnectionEvent.GetBRIRERELWifiLinkPassword, OnGetBRIRERELWifiLinkPassword);
            EventMachine.Register(RMConnectionEvent.GetWifiPassword, OnGetWifiPassword);
            EventMachine.Register(RMConnectionEvent.GetConnectionGUID, OnGetConnectionGUID);
            EventMachine.Register(RMConnectionEvent.SaveWiFiPassword, OnSaveWiFiPassword);
            EventMachine.Register(RMConnectionEvent.OpenSettingView, OnOpenSettingView);
            // The common connect query shares OnGetIsConnect, so both request ids are answered
            // with Event_RobotIsConnect.
            EventMachine.Register(CommonEventID.Event_GetRobotIsConnect, OnGetIsConnect);

            // Seeds the state with the current link status, wrapped in an object[] to match the
            // listener signature. This also broadcasts Event_RobotIsConnect and, when
            // disconnected, resets WiFiMode to None.
            OnRobomasterSystemConnection(new object[] { mControl.IsConnect() });
        }

        private void OnIsLowPowerConsumption(params object[] args)
        {
            // The local shadows the field, so this.isInLowePowerMode below is the previous value.
            var isInLowePowerMode = (bool)args[0];
            // Traced: previous false and new true shows the toast; true then true stays silent;
            // any report of false only stores it. The field starts false, so a first report of
            // true also toasts.
            if (this.isInLowePowerMode == false)
            {
                if (isInLowePowerMode == true)
                {
                    COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("setting_system_autosleep_toast"), COMMON.ToastSheme.Sucess);
                }
            }
            this.isInLowePowerMode = isInLowePowerMode;
        }

        void OnRobomasterSystemConnectionToast(params object[] args)
        {
            //success
            var status = (bool)args[0];
            // Only a connected report toasts; a disconnect shows nothing here.
            if (status == true)
            {
                Toast.MakeMessage(Languages.GetTextByKey("common_connect_sucess_toast"), ToastSheme.Sucess);
            }
        }

        //网络连接状态发生变化
        void OnRobomasterSystemConnection(params object[] args)
        {
            // args[0] must be a boxed bool, or the unboxing cast throws.
            var isConnect = (bool)args[0];
            Debug.Log("RMConnection: OnRobomasterSystemConnection:" + isConnect);
            if(isConnect)
            {
                // Runs on every connected report, not only on a change.
                AnalyticTool.SetRobotConnectedFlag();
            }
            if(isConnect != IsConnect)
            {
                // The end-of-duration analytic goes out only on a true-to-false transition. It
                // runs before WiFiMode is cleared below, so the event still names the mode that
                // was active.
                if(!isConnect)
                {
                   EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_wifi_mode_duration", false, WiFiMode.ToString());
                }
            }
            IsConnect = isConnect;
            // Broadcast on every report, even when the value is unchanged.
            EventMachine.SendEvent(CommonEventID.Event_RobotIsConnect, IsConnect);

            if (!IsConnect)
            {
                // Clearing the mode means the next link-mode report counts as a change, which
                // starts a fresh duration analytic in OnWiFiLinkMode.
                WiFiMode = View.RMWifiMode.None;
                EventMachine.SendEvent(RMConnectionEvent.WiFiModeChange, WiFiMode);
            }

        }

        //空中链路信号质量
        void OnAirLinkSignalQuality(params object[] args)
        {
            // Stored and broadcast as given; no range check is made.
            var value = (int)args[0];
            SignalQuality = value;
            EventMachine.SendEvent(RMConnectionEvent.SignalQualityChange, SignalQuality);
        }

        //wifi 连接模式
        void OnWiFiLinkMode(params object[] args)
        {
            // args[0] is unboxed as int and then cast to the enum, so the payload must be a boxed
            // int.
            var value = (View.RMWifiMode)(int)args[0];
            Debug.Log("RMConnection: OnWiFiLinkMode:"+value);
            // Traced: None to AP sends both the mode event and the duration-start event with "AP";
            // AP to AP sends neither; a change to None sends nothing here.
            if (value != WiFiMode)
            {
                if(value != View.RMWifiMode.None)
                {
                    EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_wifi_mode", value.ToString());
                    EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_wifi_mode_duration", true, value.ToString());
                }
            }
            // Stored and broadcast whether or not the mode changed.
            WiFiMode = value;
            EventMachine.SendEvent(RMConnectionEvent.WiFiModeChange, WiFiMode);
        }

        //获取电池电量百分比
        void OnRobomasterBatteryPowerPercent(params object[] args)
        {
            // Raw value, unchecked; RobotInfo does its own colouring from the same key.
            var value = (int)args[0];
            Debug.Log("RMConnection: OnRobomasterBatteryPowerPercent:" + value);
            BatteryPowerPercent = value;
            EventMachine.SendEvent(RMConnectionEvent.BatteryPowerPercentChange, BatteryPowerPercent);
        }

        //获取当前信道signal_quality
        void OnWiFiLinkInterference(params object[] args)
        {
            // This key delivers a boxed long, unlike the int-valued keys above; unboxing it as int
            // would throw.
            var value = (long)args[0];
            //判断值为0~5
            switch (value)
            {
                // The switch only logs warnings and changes no state; values outside 0 to 5 are
                // ignored.
                case 0:
                    //无干扰
                    break;
                case 1:
                    Debug.LogWarning("当前无线环境干扰大，请谨慎操作");
                    break;
                case 2:
                    Debug.LogWarning("图传链路遭遇干扰");
                    break;
                case 3:
                    Debug.LogWarning("遥控链路遭遇干扰");
                    break;
                case 4:
                    Debug.LogWarning("信号弱，请避免遮挡，调整天线或适当返回设备");
                    break;
                case 5:
                    // The saturation message depends on the cached mode, so in None mode nothing
                    // is logged for case 5.
                    if (this.WiFiMode == View.RMWifiMode.AP)
                    {
                        Debug.LogWarning("信号饱和，建议与移动设备保持适当距离");
                    }
                    else if (this.WiFiMode == View.RMWifiMode.Station)
                    {
                        Debug.LogWarning("信号饱和，建议与路由器保持适当距离");
                    }
                    break;
                default:
                    break;
            }
        }

        void OnWifiSSIDChange(string wifiName)
        {
            // Stored as received, then broadcast on the same event that OnGetWiFiSSID replies on.
            WiFiSSID = wifiName;
            Debug.Log("RMConnection: OnWifiSSIDChange:" + wifiName);
            EventMachine.SendEvent(RMConnectionEvent.WiFiSSIDChange, WiFiSSID);
        }

        #region 内部事件通知处理

        //获取当前连接状态
        void OnGetIsConnect(params object[] args)
        {
            // Each Get handler ignores args and replies on the live change event, so listeners
            // treat request replies and updates alike.
            EventMachine.SendEvent(CommonEventID.Event_RobotIsConnect, IsConnect);
        }

        //信号质量通知
        void OnGetSignalQuality(params object[] args)
        {
            EventMachine.SendEvent(RMConnectionEvent.SignalQualityChange, SignalQuality);
        }

        //电池电量通知
        void OnGetBatteryPowerPercent(params object[] args)
        {
            EventMachine.SendEvent(RMConnectionEvent.BatteryPowerPercentChange, BatteryPowerPercent);
        }

        //获取WiFi Mode
        void OnGetWiFiMode(params object[] args)
        {
            EventMachine.SendEvent(RMConnectionEvent.WiFiModeChange, WiFiMode);
        }

        //获取WiFi SSID
        void OnGetWiFiSSID(params object[] args)
        {
            EventMachine.SendEvent(RMConnectionEvent.WiFiSSIDChange, WiFiSSID);
        }

        void OnGetBRIRERELWifiLinkSSID(params object[] args)
        {
            // args[0] is expected to be an Action<string>. The value is fetched asynchronously,
            // and the callback runs only when the fetch succeeds, so a failed fetch never calls
            // back.
            var callBack = args[0] as global::System.Action<string>;
            BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkSSID, result =>
            {
                if (result.Succeeded)
                {
                    callBack(result.Value.StringValue);
                }
            });
        }

        void OnGetBRIRERELWifiLinkPassword(params object[] args)
        {
            // Same pattern as the SSID request: the callback runs only when the fetch succeeds.
            var callBack = args[0] as global::System.Action<string>;
            BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkPassword, result =>
            {
                if (result.Succeeded)
                {
                    callBack(result.Value.StringValue);
                }
            });
        }

        void OnGetWifiPassword(params object[] args)
        {
            // The SSID comes in args[0]; the password looked up for it is sent on the WifiPassword
            // event rather than returned to the caller.
            string ssid = args[0] as string;
            string pw = BRIRERELControllerManager.Instance().GetConnectionController().GetWiFiPassword(ssid);
            EventMachine.SendEvent(RMConnectionEvent.WifiPassword, pw);
        }

        void OnGetConnectionGUID(params object[] args)
        {
            // AppID is converted to a string before it is sent on the ConnectionGUID event.
            string GUID = BRIRERELControllerManager.Instance().GetConnectionController().AppID.ToString();
            EventMachine.SendEvent(RMConnectionEvent.ConnectionGUID, GUID);
        }

        void OnSaveWiFiPassword(params object[] args)
        {
            string value = args[0] as string;
            // Only the password string from args[0] is passed on; no SSID travels with it.
            BRIRERELControllerManager.Instance().GetConnectionController().SetWiFiPassword(value);
        }

        void OnOpenSettingView(params object[] args)
        {
            Debug.Log("go to phone seeting page! OnOpenSettingView event");
            // Jumps to the phone's native Wi-Fi settings page.
            BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.Wifi);
        }

        #endregion 内部事件通知处理


        //update
        public void update()
        {

        }

        //stop
        public void stop()
        {
            // Each removal uses the same key, delegate and owner triple that start registered.
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterSystemConnection, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterSystemConnectionToast, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELAirLinkSignalQuality, OnAirLinkSignalQuality, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnWiFiLinkMode, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, OnRobomasterBatteryPowerPercent, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkInterference, OnWiFiLinkInterference, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption, this.OnIsLowPowerConsumption, this);

            // GetIsConnect, GetSignalQuality, GetBatteryPowerPercent, GetWiFiMode and GetWiFiSSID
            // registered in start are unregistered here as well.
            EventMachine.Unregister(RMConnectionEvent.GetIsConnect, OnGetIsConnect);
            EventMachine.Unregister(RMConnectionEvent.GetSignalQuality, OnGetSignalQuality);
            EventMachine.Unregister(RMConnectionEvent.GetBatteryPowerPercent, OnGetBatteryPowerPercent);
            EventMachine.Unregister(RMConnectionEvent.GetWiFiMode, OnGetWiFiMode);
            EventMachine.Unregister(RMConnectionEvent.GetWiFiSSID, OnGetWiFiSSID);
            EventMachine.Unregister(RMConnectionEvent.GetBRIRERELWifiLinkSSID, OnGetBRIRERELWifiLinkSSID);
            EventMachine.Unregister(RMConnectionEvent.GetBRIRERELWifiLinkPassword, OnGetBRIRERELWifiLinkPassword);
            EventMachine.Unregister(RMConnectionEvent.GetWifiPassword, OnGetWifiPassword);
            EventMachine.Unregister(RMConnectionEvent.GetConnectionGUID, OnGetConnectionGUID);
            EventMachine.Unregister(RMConnectionEvent.SaveWiFiPassword, OnSaveWiFiPassword);
            EventMachine.Unregister(RMConnectionEvent.OpenSettingView, OnOpenSettingView);
            EventMachine.Unregister(CommonEventID.Event_GetRobotIsConnect, OnGetIsConnect);

            // Detaches the SSID handler that start attached.
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWifiSSIDChange;
        }
    }
}
