/*
 * Drives the connection page of settings, mirroring pushed link values from the controller into
 * the UI and sending user choices back. Awake subscribes ten handlers to controller keys plus the
 * target IP event, fills the AP and station IP fields and draws the initial connection state;
 * OnDestroy removes the same listeners and turns the SNR push off. Connection and link-mode
 * changes both rerun OnUpdateConnectionState, which shows the AP, station or SDR panel for the
 * current mode. In manual channel mode SNR pushes build one row per channel, and tapping a row
 * other than the current channel asks for confirmation before sending the new channel number.
 */
using Base.CONTROL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using BRIREREL.Features;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Setting.View
{
    using InfoShow = COMMON.InfoShow;
    /// <summary>
    /// 连接页面
    /// </summary>
    public class ViewSettingConnect : MonoBehaviour
    {
        /// <summary>
        /// Chosen by the simulator flag in Awake; every listener and outgoing command on this page
        /// goes through it.
        /// </summary>
        private IControl mControl;

        private int mSignalQuality;
        /// <summary>
        /// Cached by the WifiInfoViewShow getter on first use.
        /// </summary>
        private WifiInfoView mWifiInfoView;
        /// <summary>
        /// Last pushed SSID and password, kept whole so the info view always receives the
        /// untruncated SSID and both values together whenever either one changes.
        /// </summary>
        private string mSSID;
        private string mPassword;

        /// <summary>
        /// Parent of the per-channel rows; resolved lazily by the SNR and connection handlers.
        /// </summary>
        private Transform mChannelContent;
        /// <summary>
        /// Current working channel from the last push; -1 until one arrives, which matches no row,
        /// so no row is marked selected and no tap is treated as the current channel.
        /// </summary>
        private int mCurrChannel = -1;
        
        #region Unity回调
        private void Awake()
        {
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            // Two handlers share the connection key: one refreshes the panels, the other clears
            // the channel rows on disconnect. Each AddListener here has a matching RemoveListener
            // in OnDestroy.
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterConnection, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterSystemConnection, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnRobomasterWiFiLinkMode, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELAirLinkSignalQuality, OnAirLinkSignalQuality, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, OnLinkCurrentChannelChange, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkSSID, OnWiFiLinkSSIDChange, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkPassword, OnWiFiLinkPasswordChange, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, OnRobomasterSystemReturnEnabled, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, OnWiFiLinkChannelSelectionMode, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkSNR, OnBRIRERELWiFiLinkSNR, this);

            BRIRERELConnectionController.Instance().OnTargetIPChanged += OnShowConnectRobotIp;
            // Shows the IP already known when the page opens; later changes arrive through
            // OnTargetIPChanged.
            OnShowConnectRobotIp(BRIRERELControllerManager.Instance().GetConnectionController().TargetIP);

            // The AP panel's IP is the controller's default AP address, set only here.
            transform.Find("Viewport/Content/APPanel/RobotIp/Text").GetComponent<Text>().text = BRIRERELConnectionController.Instance().GetAPDefaultRobotIp();
            // Draws the panels for the state at open time, before any push arrives.
            OnUpdateConnectionState();
        }

        private void Start()
        {
            // Passing true includes inactive children, so scroll rects inside hidden panels also
            // get the default sensitivity.
            ScrollRect[] allScrollRects = GetComponentsInChildren<ScrollRect>(true);
            foreach (ScrollRect scrollRect in allScrollRects)
            {
                scrollRect.scrollSensitivity = (float) GlobeValue.DefaultScrollSensitivity;
            }
        }

        private void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterConnection, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterSystemConnection, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnRobomasterWiFiLinkMode, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELAirLinkSignalQuality, OnAirLinkSignalQuality, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, OnLinkCurrentChannelChange, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkSSID, OnWiFiLinkSSIDChange, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkPassword, OnWiFiLinkPasswordChange, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, OnRobomasterSystemReturnEnabled, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, OnWiFiLinkChannelSelectionMode, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkSNR, OnBRIRERELWiFiLinkSNR, this);

            BRIRERELConnectionController.Instance().OnTargetIPChanged -= OnShowConnectRobotIp;

            // Matches the true sent when manual channel mode is shown, so SNR pushes stop once
            // this page is gone.
            mControl.SendWiFiLinkSNRPushEnabled(false);
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// 机器人连接状态回调
        /// </summary>
        /// <param name="args">参数</param>
        private void OnRobomasterConnection(params object[] args)
        {
            OnUpdateConnectionState();
        }

        /// <summary>
        /// 链路模式回调
        /// </summary>
        /// <param name="args">参数</param>
        private void OnRobomasterWiFiLinkMode(params object[] args)
        {
            OnUpdateConnectionState();
        }

        /// <summary>
        /// 工作频率变化
        /// </summary>
        /// <param name="args">参数</param>
        private void OnLinkCurrentChannelChange(params object[] args)
        {
            Debug.LogWarning("-------------->CurrentChannel : " + args[0]);
            // Channels up to 14 are labeled 2.4 GHz and higher ones 5.8 GHz, e.g. 6 gives 2.4 GHz
            // and 149 gives 5.8 GHz; args[0] must be a boxed int. The number is stored so SNR rows
            // can mark and guard the current channel.
            string band = (int) args[0] <= 14 ? "2.4 GHz" : "5.8 GHz";
            transform.Find("Viewport/Content/APPanel/WifiChannel/Text").GetComponent<Text>().text = band;
            transform.Find("Viewport/Content/StationPanel/WifiChannel/Text").GetComponent<Text>().text = band;
            
            mCurrChannel = (int)args[0];
        }

        /// <summary>
        /// 信号质量改变
        /// </summary>
        /// <param name="args">参数</param>
        private void OnAirLinkSignalQuality(params object[] args)
        {
            // The same quality number is written to all three panels so it is current whichever
            // panel is visible.
            int quality = (int) args[0];
            transform.Find("Viewport/Content/APPanel/WifiSignalQuality/Text").GetComponent<Text>().text = quality.ToString();
            transform.Find("Viewport/Content/StationPanel/WifiSignalQuality/Text").GetComponent<Text>().text = quality.ToString();
            transform.Find("Viewport/Content/SDRPanel/WifiSignalQuality/Text").GetComponent<Text>().text = quality.ToString();
        }
        
        private WifiInfoView WifiInfoViewShow
        {
            get
            {
                // Found once through the grandparent's WifiInfoView child and then reused.
                if (mWifiInfoView == null)
                {
                    mWifiInfoView = transform.parent.parent.Find("WifiInfoView").GetComponent<WifiInfoView>();
                }

                return mWifiInfoView;
            }
        }

        /// <summary>
        /// SSID改变
        /// </summary>
        /// <param name="args">参数</param>
        private void OnWiFiLinkSSIDChange(params object[] args)
        {
            mSSID = (string) args[0];

            string text = mSSID;
            // Only the displayed text is shortened: a 20-character SSID shows its first 16
            // characters plus "...", while mSSID keeps the full value for the info view.
            if (text.Length > 16)
            {
                text = text.Substring(0, 16) + "...";
            }
            
            transform.Find("Viewport/Content/APPanel/WifiSSID/Text").GetComponent<InputField>().text = text;
            transform.Find("Viewport/Content/StationPanel/WifiSSID/Text").GetComponent<Text>().text = text;
            
            WifiInfoViewShow.SetSSIDAndPassword(mSSID, mPassword);
        }

        /// <summary>
        /// 密码改变
        /// </summary>
        /// <param name="args">参数</param>
        private void OnWiFiLinkPasswordChange(params object[] args)
        {
            mPassword = (string) args[0];

            Debug.Log("PasswordChange!!!!");
            // The AP panel shows the pushed password in its input field, and the info view gets
            // both stored values again.
            transform.Find("Viewport/Content/APPanel/WifiPassword/Text").GetComponent<InputField>().text = (string) args[0];
            WifiInfoViewShow.SetSSIDAndPassword(mSSID, mPassword);
        }

        /// <summary>
        /// 失联自动返航
        /// </summary>
        /// <param name="args">参数</param>
        private void OnRobomasterSystemReturnEnabled(params object[] args)
        {
            // Sets the switch to the pushed state without animation; args[0] must be a boxed bool.
            transform.Find("Viewport/Content/AutoBackDisconnectNode/SwitchButton").GetComponent<ButtonSwitch>().SetIsOnImmediately((bool) args[0]);
        }

        /// <summary>
        /// WiFi模式
        /// </summary>
        /// <param name="args">参数</param>
        private void OnWiFiLinkChannelSelectionMode(params object[] args)
        {
            // The value is unboxed as long and then narrowed, so the pushed object must be a boxed
            // long; unboxing it directly as int would throw. Auto collapses the panel to 200 high
            // and stops SNR pushes; any other mode expands it to 864, starts the spinner and
            // requests SNR pushes.
            if ((int)(long)args[0] == (int) BRIRERELWiFiChannelSelectionMode.Auto)
            {
                transform.Find("Viewport/Content/WiFiSignalQualityPanel/TapToggle").GetComponent<TapToggle>().SetType(0);
                transform.Find("Viewport/Content/WiFiSignalQualityPanel").GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 200), 0.2f).SetEase(Ease.OutSine);
                mControl.SendWiFiLinkSNRPushEnabled(false);
            }
            else
            {
                transform.Find("Viewport/Content/WiFiSignalQualityPanel/TapToggle").GetComponent<TapToggle>().SetType(1);
                transform.Find("Viewport/Content/WiFiSignalQualityPanel").GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400, 864), 0.2f).SetEase(Ease.OutSine);
                transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/loading").gameObject.SetActive(true);
                // SetLoops(-1) repeats forever; the spinner is hidden when an SNR report arrives.
                transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/loading").DORotate(Vector3.forward * -360, 2.4f, RotateMode.FastBeyond360)
                    .SetLoops(-1).SetEase(Ease.Linear);
                mControl.SendWiFiLinkSNRPushEnabled(true);
            }
        }

        private void OnBRIRERELWiFiLinkSNR(params object[] args)
        {
            if (mChannelContent == null)
            {
                mChannelContent = transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/Viewport/Content");
            }
            // Any report hides the loading spinner started when manual mode was shown.
            transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/loading").gameObject.SetActive(false);
            
            BRIRERELWiFiSNRParamValue value = (BRIRERELWiFiSNRParamValue) args[0];
            for (int i = 0; i < value.channels.Count; i++)
            {
                // Rows are named "channel" plus the channel number, so a later report for the same
                // channel reuses its row and the click listener is attached only once.
                Transform go = mChannelContent.Find("channel" + value.channels[i].channel);
                if (go == null)
                {
                    // New rows are cloned from the row named "channel" under the same parent and
                    // then activated.
                    GameObject goTemplate = mChannelContent.Find("channel").gameObject;
                    go = GameObject.Instantiate(goTemplate, goTemplate.transform.parent).transform;
                    go.name = "channel" + value.channels[i].channel;
                    go.gameObject.SetActive(true);
                    // Copied into a local declared inside the loop so each click closure keeps its
                    // own channel number.
                    long currchannel = value.channels[i].channel;
                    go.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // Tapping the current channel does nothing; any other channel shows a
                        // prompt, and only confirming sends the new channel number.
                        if (mCurrChannel == currchannel)
                        {
                            return;
                        }
                        InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_connect_channel_popup_content"), 
                            () =>
                            {
                                mControl.SendWiFiLinkCurrentChannelNumber(currchannel);
                            }, null, 
                            Languages.GetTextByKey("setting_connect_channel_popup_title"), "", "");
                    });
                }

                go.Find("Num").GetComponent<Text>().text = value.channels[i].channel.ToString();
                go.Find("Value").GetComponent<Text>().text = value.channels[i].value.ToString();
                
                // Values above -70 get the red sprites and -70 or below get green, e.g. -65 is red
                // and -75 is green.
                if (value.channels[i].value > -70)
                {
                    go.Find("Show").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/img-setting-signal-red-top");
                    go.Find("Back").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/img-setting-signal-red-bg");
                }
                else
                {
                    go.Find("Show").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/img-setting-signal-green-top");
                    go.Find("Back").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/img-setting-signal-green-bg");
                }
                
                // Only the row matching the last pushed channel shows its Select mark.
                go.Find("Select").gameObject.SetActive(value.channels[i].channel == mCurrChannel);
                
                // Bar height scales over -100 to -60: percent is (100 + value) / 40 with a floor
                // of 0.1, and Mathf.Lerp clamps it at 1. E.g. -80 gives 0.5 and height 158, -50
                // gives 1.25 clamped to 316, and -100 gives 0 raised to 0.1, so 31.6.
                float percent = Mathf.Max((100 + value.channels[i].value) / 40f, 0.1f);
                go.Find("Show").GetComponent<RectTransform>().DOSizeDelta(new Vector2(50, Mathf.Lerp(0, 316, percent)), 0.2f)
                    .SetEase(Ease.OutSine);
            }
        }

        private void OnRobomasterSystemConnection(params object[] args)
        {
            bool connection = (bool) args[0];
            if (mChannelContent == null)
            {
                mChannelContent = transform.Find("Viewport/Content/WiFiSignalQualityPanel/Form/Viewport/Content");
            }
            // On disconnect every row except the child at index 0 is destroyed, so the next SNR
            // report after reconnecting rebuilds them.
            if (!connection)
            {
                for (int i = mChannelContent.childCount - 1; i >= 1; i--)
                {
                    Destroy(mChannelContent.GetChild(i).gameObject);
                }
            }
        }
        
        /// <summary>
        /// 更新连接信息
        /// </summary>
        private void OnUpdateConnectionState()
        {
            // Panels show only when connected and the link mode is not None; otherwise all four
            // panels are hidden and the button shows the not-connected text.
            if (mControl.IsConnect() && mControl.GetLinkMode() != LinkMode.None)
            {
                transform.Find("Viewport/Content/ConnectButton/Text").GetComponent<TextLanguages>().Key
                    = "setting_connect_connected_chance_btn";
                transform.Find("Viewport/Content/ConnectButton/name").GetComponent<TextLanguages>().Key
                    = "setting_connect_toconnect_desc";
                // A mode outside AP, Station and SDR leaves panel visibility as it was.
                switch (mControl.GetLinkMode())
                {
                    case LinkMode.AP:
                    {
                        transform.Find("Viewport/Content/APPanel").gameObject.SetActive(true);
                        transform.Find("Viewport/Content/StationPanel").gameObject.SetActive(false);
                        transform.Find("Viewport/Content/SDRPanel").gameObject.SetActive(false);
                        transform.Find("Viewport/Content/WiFiSignalQualityPanel").gameObject.SetActive(true);
                        break;
                    }

                    case LinkMode.Station:
                    {
                        transform.Find("Viewport/Content/APPanel").gameObject.SetActive(false);
                        transform.Find("Viewport/Content/StationPanel").gameObject.SetActive(true);
                        transform.Find("Viewport/Content/SDRPanel").gameObject.SetActive(false);
                        transform.Find("Viewport/Content/WiFiSignalQualityPanel").gameObject.SetActive(false);
                        break;
                    }

                    // In SDR mode the signal quality panel keeps whatever active state it already
                    // had.
                    case LinkMode.SDR:
                    {
                        transform.Find("Viewport/Content/APPanel").gameObject.SetActive(false);
                        transform.Find("Viewport/Content/StationPanel").gameObject.SetActive(false);
                        transform.Find("Viewport/Content/SDRPanel").gameObject.SetActive(true);

                        break;
                    }
                }
            }
            else
            {
                transform.Find("Viewport/Content/ConnectButton/Text").GetComponent<TextLanguages>().Key
                    = "setting_connect_notconnect_desc";
                transform.Find("Viewport/Content/APPanel").gameObject.SetActive(false);
                transform.Find("Viewport/Content/StationPanel").gameObject.SetActive(false);
                transform.Find("Viewport/Content/SDRPanel").gameObject.SetActive(false);
                transform.Find("Viewport/Content/WiFiSignalQualityPanel").gameObject.SetActive(false);
                transform.Find("Viewport/Content/ConnectButton/name").GetComponent<TextLanguages>().Key
                    = "setting_connect_toconnect_desc";
            }
        }

        /// <summary>
        /// 修改是否开启失联自动返航
        /// <param name="value">开启或关闭 true-开启 false-关闭</param>
        /// </summary>
        public void OnAutoBackDisconnect(bool value)
        {
            mControl.SendAutoBackWhenDisconnect(value);
        }

        /// <summary>
        /// 打开WiFi详情界面
        /// </summary>
        public void OnOpenWifiView()
        {
            // Activates the info view before seeding it with the stored SSID and password, which
            // stay null until their first push.
            WifiInfoViewShow.gameObject.SetActive(true);
            WifiInfoViewShow.SetInitSSIDAndPassword(mSSID, mPassword);
        }

        /// <summary>
        /// 点击连接机器人
        /// </summary>
        public void OnConnectRobot()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
        }

        public void OnShowConnectRobotInfo()
        {
            WifiInfoViewShow.gameObject.SetActive(true);
            WifiInfoViewShow.OnChannelSelect();
        }

        /// <summary>
        /// 修改WiFi模式
        /// <param name="value"></param>
        /// </summary>
        public void OnSelectWifiLinkChannelSelectionMode(int value)
        {
            // The int from the toggle is cast to the mode; Auto sends the mode and then shows a
            // prompt whose confirm calls SendRebootDevice, Manual only sends the mode, and any
            // other value sends nothing.
            BRIRERELWiFiChannelSelectionMode mode = (BRIRERELWiFiChannelSelectionMode) value;
            if (mode == BRIRERELWiFiChannelSelectionMode.Auto)
            {
                mControl.SendwifiChannelSelectionMode(mode);
                InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_connect_channel_change_popup_content"),
                    mControl.SendRebootDevice, null, Languages.GetTextByKey("common_popup_title_tip"), null,
                    Languages.GetTextByKey("setting_connect_channel_change_popup_reboot"));
            }
            else if (mode == BRIRERELWiFiChannelSelectionMode.Manual)
            {
                mControl.SendwifiChannelSelectionMode(mode);
            }
        }

        private void OnShowConnectRobotIp(string ip)
        {
            // Null or empty IPs are ignored, so the station panel keeps the last address it
            // showed.
            if (string.IsNullOrEmpty(ip))
            {
                return;
            }
                    
            transform.Find("Viewport/Content/StationPanel/RobotIp/Text").GetComponent<Text>().text = ip;
        }
        
        #endregion
    }
}
