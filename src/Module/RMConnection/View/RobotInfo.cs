/*
 * Status-bar widget that reads controller keys directly and shows connection, Wi-Fi signal, robot
 * battery and gamepad state. Awake caches child objects by path, subscribes to the keys and
 * applies the current connection state; OnDestroy removes the same subscriptions. Connection and
 * Wi-Fi mode reports can arrive in either order, so the mode is cached and its layout is drawn
 * only while IsRobotConnect is true, either when the mode arrives or when the link comes back.
 * Signal bars use sprites chosen by mode and level, and clicking the widget opens the connection
 * module view.
 */
using Base.CONTROL;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using Base.TOOL;
using BRIREREL;

namespace Module.RMConnection.View
{
    public class RobotInfo : MonoBehaviour
    {
        IControl mControl;

        Image mRMConnectBackground;
        GameObject mRMConnected;
        GameObject mRMDisconnected;
        Image mRobotBatteryImage;
        Text mRobotBatteryText;
        GameObject mGamePad;
        Image mGamePadBatteryImage;
        Image mAPSignalImage;
        Image mStationSignalImage;
        /// <summary>
        /// None until a mode report arrives, and reset to None on disconnect.
        /// </summary>
        private RMWifiMode mWiFiMode = RMWifiMode.None;

        /// <summary>
        /// White for normal readings; the red below marks low battery.
        /// </summary>
        Color batteryColor3 = new Color(1, 1, 1);
        Color batteryColor1 = new Color(231 / 255f, 1 / 255f, 2 / 255f);

        /// <summary>
        /// Gates OnWiFiModeChange: modes that arrive while offline are cached but not drawn.
        /// </summary>
        private bool IsRobotConnect = false;
        private bool IsGamePadConnect = false;

        private void Awake()
        {
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            // These paths must match the prefab; a missing child makes the .gameObject or
            // GetComponent call throw here.
            mRMConnected = transform.Find("Connecting").gameObject;
            mRMDisconnected = transform.Find("Disconnected").gameObject;
            mRobotBatteryImage = transform.Find("Connecting/Battery/BatteryBg/BatteryImage").GetComponent<Image>();
            mRobotBatteryText = transform.Find("Connecting/Battery/Text").GetComponent<Text>();
            mGamePad = transform.Find("Connecting/GamePad").gameObject;
            mGamePadBatteryImage = transform.Find("Connecting/GamePad/BatteryBg/BatteryImage").GetComponent<Image>();
            mAPSignalImage = transform.Find("Connecting/Signal/APSignal").GetComponent<Image>();
            mStationSignalImage = transform.Find("Connecting/Signal/StationSignal").GetComponent<Image>();

            //监听是否连接的状态
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnIsConnectChange, this);
            // A plain bool is passed, which params wraps into object[]. On a connected result with
            // no cached mode yet, the Connecting view keeps its prefab state until a mode arrives.
            OnIsConnectChange(mControl.IsConnect());
            //监听连接信号强度
            mControl.AddListener(BRIRERELKeys.BRIRERELAirLinkSignalQuality, OnSignalQualityChange, this);
            //监听连接模式
            mControl.AddListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnWiFiModeChange, this);
            //监听连接电量
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, OnBatteryPowerPercentChange, this);
            //监听
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, OnGamePadConnect, this);
            // Gamepad battery arrives as a boxed long, unlike the robot battery's int.
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent, OnGamePadBattery, this);

            // Requires a Button on the same object.
            GetComponent<Button>().onClick.AddListener(OnConnectionInfoButtonClick);
            // Rebuilds the layout when the language changes, since text widths shift.
            Languages.mListener += UpdateLayout; ;
        }

        private void OnDestroy()
        {
            //移除监听
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnIsConnectChange, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELAirLinkSignalQuality, OnSignalQualityChange, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELWiFiLinkMode, OnWiFiModeChange, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, OnBatteryPowerPercentChange, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, OnGamePadConnect, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent, OnGamePadBattery, this);
            Languages.mListener -= UpdateLayout;
        }

        //连接状态变化
        void OnIsConnectChange(params object[] args)
        {
            var status = (bool)args[0];
            // Returns early when the child is null; Unity's overloaded null check also catches a
            // destroyed object.
            if (mRMConnected == null)
                return;
            Debug.Log("robotinfo-----> Update isConnect:" + status);
            ///修改，区分图标变化和其余变化
            if (!status)
            {
                mRMConnected.SetActive(false);
                mRMDisconnected.SetActive(true);
                // On disconnect the cached mode is cleared, and the battery is redrawn at 100.
                // UpdateBattery(100) gives a full white bar and disables the Animator, so a stale
                // low reading does not stay red.
                mWiFiMode = RMWifiMode.None;
                UpdateBattery(100);
            }
            else
            {
                // On reconnect, a mode that arrived first is drawn now.
                if (mWiFiMode != RMWifiMode.None)
                {
                    UpdateWifiModeUI(mWiFiMode);
                }
            }
            IsRobotConnect = status;
            // The layout is rebuilt in both branches, after the view toggles.
            UpdateLayout();
        }

        void OnGamePadConnect(params object[] args)
        {
            if (this.mRMConnected == null)
            {
                return;
            }
            var status = (bool)args[0];
            Debug.Log("robotinfo-----> OnGamePadConnect:" + status);
            if (status)
            {
                this.mGamePad.SetActive(true);
            }
            else
            {
                this.mGamePad.SetActive(false);
            }
            IsGamePadConnect = status;
        }

        void OnGamePadBattery(params object[] args)
        {
            if (this.mRMConnected == null)
            {
                return;
            }
            var status = (long)args[0];
            Debug.Log("robotinfo-----> OnGamePadBattery:" + status);
            // Traced: 55 gives fill 0.55 in white; 10 gives the 0.2 floor in red; 0 or below shows
            // a full white bar.
            if (status >= 20)
            {
                mGamePadBatteryImage.fillAmount = status / 100.0f;
                mGamePadBatteryImage.color = batteryColor3;
            }
            else if (status > 0)
            {
                mGamePadBatteryImage.fillAmount = 0.2f;
                mGamePadBatteryImage.color = batteryColor1;
            }
            else
            {
                mGamePadBatteryImage.fillAmount = 1.0f;
                mGamePadBatteryImage.color = batteryColor3;
            }
        }

        //信号强度变化
        void OnSignalQualityChange(params object[] args)
        {
            // Unboxed as int, matching the robot-side key.
            var value = (int)args[0];
            UpdateSignalQuality(value);
        }

        //电量百分比变化
        void OnBatteryPowerPercentChange(params object[] args)
        {
            var value = (int)args[0];
            UpdateBattery(value);
        }

        //WiFi模式变化
        void OnWiFiModeChange(params object[] args)
        {
            if (this.mRMConnected == null)
            {
                return;
            }
            var value = (RMWifiMode)args[0];
            Debug.Log("robotinfo-----> Update Wifimode:" + value);
            mWiFiMode = value;
            //机甲不在线，优先设置为断开样式
            if (!IsRobotConnect)
            {
                // Ordering between connect and mode reports is not guaranteed, so the mode is only
                // cached here and OnIsConnectChange draws it later.
                Debug.Log("robotinfo-----> wifimode:" + value + "  isConnect:"+ IsRobotConnect + ",顺序无法保证");
                return;
            }

            UpdateWifiModeUI(value);
        }

        void UpdateSignalQuality(int quality)
        {
            // In None mode quality reports are dropped and the signal image stays unchanged.
            if (this.mWiFiMode == RMWifiMode.Station)
            {
                int num = GetWiFiSignalQualityLevelStation(quality);
                this.mAPSignalImage.gameObject.SetActive(false);
                this.mStationSignalImage.gameObject.SetActive(true);
                // The sprite name ends in the level number: Station levels run 0 to 3 and AP
                // levels run 0 to 4.
                Sprite Sprite = Resources.Load<Sprite>(string.Format("UIs/Common/Status/newUI/ic-topbar-statebar-wifi-level{0}", num));
                this.mStationSignalImage.sprite = Sprite;
            }
            else if (this.mWiFiMode == RMWifiMode.AP)
            {
                int num = GetWiFiSignalQualityLevelAP(quality);
                this.mAPSignalImage.gameObject.SetActive(true);
                this.mStationSignalImage.gameObject.SetActive(false);
                Sprite Sprite = Resources.Load<Sprite>(string.Format("UIs/Common/Status/newUI/ic-topbar-statebar-phone-level{0}", num));
                this.mAPSignalImage.sprite = Sprite;
            }
        }

        int GetWiFiSignalQualityLevelStation(int value)
        {
            // Traced: 15 gives 0, 25 gives 1, 35 gives 2, 45 gives 3.
            if (value < 20)
            {
                //红 +- or XX
                return 0;
            }
            else if (value < 30)
            {
                //白 2
                return 1;
            }
            else if (value < 40)
            {
                //白 3
                return 2;
            }
            else
            {
                //白 4
                return 3;
            }
        }

        int GetWiFiSignalQualityLevelAP(int value)
        {
            // Only values below -1 give 0. Traced: -1 or 10 gives 1, 25 gives 2, 35 gives 3, 50
            // gives 4.
            if (value < -1)
            {
                //红 +- or XX
                return 0;
            }
            else if (value < 20)
            {
                //白 1
                return 1;
            }
            else if (value < 30)
            {
                //白 2
                return 2;
            }
            else if (value < 40)
            {
                //白 3
                return 3;
            }
            else
            {
                //白 4
                return 4;
            }

        }

        /// <summary>
        /// UpdateBattery only checks for level 1, so levels 2 and 3 look the same.
        /// </summary>
        int GetBatteryLevel(int value)
        {
            if (value < 20)
            {
                return 1;
            }
            else if (value < 40)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        void UpdateBattery(int value)
        {
            Debug.Log("robotinfo-----> Update Battery:"+ value);
            // The text shows the raw value, unclamped.
            mRobotBatteryText.text = value + "%";

            if (GetBatteryLevel(value) == 1)
            {
                this.mRobotBatteryImage.color = this.batteryColor1;
                this.mRobotBatteryText.color = this.batteryColor1;
            }
            else
            {
                this.mRobotBatteryImage.color = this.batteryColor3;
                this.mRobotBatteryText.color = this.batteryColor3;
            }
            // Traced: 65 gives fill 0.65 with the Animator off; 15 gives the 0.2 floor and enables
            // the Animator, if one is on this object.
            if (value >= 20)
            {
                this.mRobotBatteryImage.fillAmount = value / 100.0f;
                Animator component = base.GetComponent<Animator>();
                if (component != null)
                {
                    component.enabled = false;
                }
            }
            else
            {
                this.mRobotBatteryImage.fillAmount = 0.2f;
                Animator component2 = base.GetComponent<Animator>();
                if (component2 != null)
                {
                    component2.enabled = true;
                }
            }
        }

        /// <summary>
        /// Only AP and Station switch to the Connecting view; any other mode is just logged.
        /// </summary>
        void UpdateWifiModeUI(RMWifiMode mode)
        {
            if (mode == RMWifiMode.AP)
            {
                this.mRMConnected.SetActive(true);
                this.mRMDisconnected.SetActive(false);
                this.mAPSignalImage.gameObject.SetActive(true);
                this.mStationSignalImage.gameObject.SetActive(false);
            }
            else if (mode == RMWifiMode.Station)
            {
                this.mRMConnected.SetActive(true);
                this.mRMDisconnected.SetActive(false);
                this.mAPSignalImage.gameObject.SetActive(false);
                this.mStationSignalImage.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("robotinfo update wifimode:" + mode);
            }
        }

        void UpdateLayout()
        {
            // Both containers are rebuilt at once so their text and icon widths are laid out right
            // away.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("Disconnected/UnConnecting").GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("Connecting").GetComponent<RectTransform>());
        }

        void OnConnectionInfoButtonClick()
        {
            // Asks the UI to open the RMConnection module view.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
        }
    }
}
