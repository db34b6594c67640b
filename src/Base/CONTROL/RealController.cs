/*
 * Connects the app's control interface to a key-based command controller for a physical robot.
 * Outgoing methods turn app values such as stick positions, colors, angles, speeds and modes into
 * value writes or actions. Incoming key pushes are unpacked into typed arguments and re-sent on a
 * local RobotListener hub that UI code subscribes to. Start subscribes for the object's whole life
 * to connection, gimbal attitude, task, working-device and exception keys, while AddListener and
 * RemoveListener attach and detach other keys on demand. Several fields link these paths: the
 * cached attitude feeds SendPose, the position-move flag ties SendUnderpanPosition to the task
 * handler and SendUnderpanStop, the script push decides whether SendCustomSkill starts or stops,
 * and the stored page, scene and function-enable cache are replayed on every reconnect.
 */
using UnityEngine;
using System.Collections;
using BRIREREL;
using System;
using System.Collections.Generic;
using Base.TOOL;
using COMMON;
using BRIRERELColorTypeParamValue = BRIREREL.BRIRERELGameColorConfigParamValue;

namespace Base.CONTROL
{
    /// <summary>
    /// Keeps no queue of its own: each command goes straight to
    /// BRIRERELCommandController.Instance(), and replies come back on that controller's callbacks.
    /// Cached state read here (connection flag, attitude, link mode, running script key) therefore
    /// reflects only the latest push that has been handled.
    /// </summary>
    public class RealController : IControl
    {
        /// <summary>
        /// Static so callers can reach the controller through Instance without a reference; the
        /// first Awake assigns it, and later instances do not replace it.
        /// </summary>
        protected static IControl mInstance;

        /// <summary>
        /// Returns null until some instance has run Awake, so callers that may run earlier must
        /// check for null.
        /// </summary>
        public static IControl Instance
        {
            get
            {
                return mInstance;
            }
        }
        /// <summary>
        /// Enforces a single instance: the first object to wake claims the static slot, and any
        /// later one logs an error and removes itself.
        /// </summary>
        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else
            {
                Debuger.LogError("RealController: There can only be one instance.");
                // Destroy(this) removes only this component, not the GameObject it sits on.
                Destroy(this);
            }
        }

        /// <summary>
        /// Stays None until a link-mode push arrives through the WiFi link-mode branch of
        /// AddListener; GetLinkMode returns whatever was stored last.
        /// </summary>
        LinkMode mLinkMode = LinkMode.None;
        /// <summary>
        /// Written only by the system connection handler registered in Start, and read by
        /// IsConnect.
        /// </summary>
        bool mIsConnect;
        /// <summary>
        /// Written by the attitude push in Start and by the attitude branch of PullValue. SendPose
        /// copies pitch, yaw and yawOpposite from it on every call, so those values lag the robot
        /// by at most one push.
        /// </summary>
        GimbalAttitude mGimbalAttitude;
        /// <summary>
        /// Stores the last requested gimbal mode number; the setter also sends the matching value
        /// to the gimbal.
        /// </summary>
        int mGimbalControlMode;
        /// <summary>
        /// Created on first use by the Listener property; all pushes in this class are re-sent
        /// through it.
        /// </summary>
        RobotListener mListener;
        /// <summary>
        /// Snapshot of the previous buff push, which the buff handler diffs against to emit
        /// separate add and remove events.
        /// </summary>
        List<BRIRERELBuffInfoParamValue> mOldBuffs = new List<BRIRERELBuffInfoParamValue>();
        /// <summary>
        /// Countdown used by SendFire to throttle the local fire event while the trigger stays
        /// held; it starts at 0.
        /// </summary>
        float mFireTime;
        /// <summary>
        /// Period of that countdown; SendFire resets mFireTime to exactly this value and compares
        /// with ==, so the two must stay in sync.
        /// </summary>
        float mFireClock = 0.12f;
        /// <summary>
        /// Zoom the smoothing coroutine is moving toward; set on every SendCameraDigitalZoom call.
        /// </summary>
        long mTargetZoom = 100;
        /// <summary>
        /// Zoom last sent to the camera; both fields start at 100, so the first smooth call begins
        /// its interpolation from 100.
        /// </summary>
        long mCurrZoom = 100;
        /// <summary>
        /// Set by SendUnderpanPosition and cleared by the task status handler when the chassis
        /// position task leaves the running state; SendUnderpanStop reads it to decide whether to
        /// send a cancel.
        /// </summary>
        bool isUnderpanPositionMove = false;
        /// <summary>
        /// Selects the chassis key used by every underpan method: the speed-mode key for angular
        /// velocity, the follow-mode key for anything else.
        /// </summary>
        UnderpanMode underpanMode = UnderpanMode.UnderpanModeAngularVelocity;

        /// <summary>
        /// Merged copy of every function-enable entry ever sent; replayed as one action after each
        /// reconnect so the robot keeps the app's restrictions.
        /// </summary>
        BRIRERELFunctionEnableParamValue mFunctionEnableCache = new BRIRERELFunctionEnableParamValue();
        /// <summary>
        /// Registers the lifetime subscriptions. Each handler ignores failed results, and each
        /// forwards its data on the Listener hub so UI code never talks to the command controller
        /// directly.
        /// </summary>
        void Start()
        {
            // The countdown coroutine runs for the object's whole life, lowering the gun-lock
            // timer by the frame time each frame.
            StartCoroutine(GunLockCountdown());
            // While this lock is set SendFire replaces every fire id with 0.
            GunLock = true;
            // Keeps mGimbalAttitude fresh for SendPose and GetGimbalAttitude, then re-broadcasts
            // the full attitude.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELGimbalAttitude, this, result =>
            {
                if (result.Succeeded)
                {
                    // The as-cast yields null for any other value type, and the push is then
                    // dropped without updating the cache.
                    BRIRERELGimbalAttitudeParamValue param = result.Value as BRIRERELGimbalAttitudeParamValue;
                    if (param != null)
                    {
                        mGimbalAttitude.Pitch = param.pitch;
                        mGimbalAttitude.Yaw = param.yaw;
                        mGimbalAttitude.YawOpposite = param.yawOpposite;
                        // Argument order on the hub is pitch, yaw, roll, yawOpposite, pitchSpeed,
                        // yawSpeed, rollSpeed; subscribers read them by position.
                        Listener.Send(BRIRERELKeys.BRIRERELGimbalAttitude, param.pitch, param.yaw, param.roll, param.yawOpposite, param.pitchSpeed, param.yawSpeed, param.rollSpeed);
                    }
                }
            }, true);
            // Tracks the link to the robot and restores app-side state after every reconnect.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemConnection, this, result =>
            {
                if (result.Succeeded)
                {
                    mIsConnect = result.Value.BoolValue;
                    if (mIsConnect)
                    {
                        // Replays the stored page and scene first, then the merged function-enable
                        // cache, then forces the chassis into FPV control; all three are sent
                        // before listeners hear about the connection on the Send below.
                        SendCurrState(mAppPage, mAppScene);
                        SendRobomasterSystemFunctionEnableCache();
                        SendUnderpanControlMode(ControlMode.FPV);
                    }
                    else
                    {
                        // Dropping the list makes GetWorkingDeviceIDList return a new empty list
                        // until the next working-device push.
                        WorkingDeviceList = null;
                    }
                    // Sent for both connect and disconnect, after the state above has been
                    // updated, so listeners can read fresh values from this class inside their
                    // handler.
                    Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemConnection, mIsConnect);
                    Debuger.Log("RealController----->BRIRERELRobomasterSystemConnection mIsConnect: " + mIsConnect);
                }
            }, true);

            // When the gimbal reports connected, requests both the chassis speed stream and the
            // attitude stream; the main-controller handler below sends the same two actions, so
            // both connecting sends them twice.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELGimbalConnection, this, result =>
            {
                if (result.Succeeded && result.Value.BoolValue)
                {
                    BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterOpenChassisSpeedUpdates);
                    BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELGimbalOpenAttitudeUpdates);

                }
            }, true);

            // Same two update requests as the gimbal branch, triggered by the main controller
            // connecting instead.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerConnection, this, result =>
            {
                if (result.Succeeded && result.Value.BoolValue)
                {
                    BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterOpenChassisSpeedUpdates);
                    BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELGimbalOpenAttitudeUpdates);

                }
            }, true);

            // Relays task progress and keeps isUnderpanPositionMove in step with the chassis
            // position task.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemTaskStatus, this, result =>
            {
                if (result.Succeeded)
                {
                    // The log on the next line reads param fields before the null check that
                    // follows it.
                    BRIRERELTaskStatusParamValue param = result.Value as BRIRERELTaskStatusParamValue;
                    Debuger.Log("BRIRERELRobomasterSystemTaskStatus task: " + param.taskId + " percent: " + param.percent + " status: " + param.status);
                    if (param != null)
                    {
                        // Any status but Runing of a chassis position task clears the flag, so
                        // SendUnderpanStop no longer sends a cancel.
                        if (param.status != BRIRERELTaskStatus.Runing && param.taskId == BRIRERELTaskType.ChassisPosition)
                        {
                            isUnderpanPositionMove = false;
                        }
                        // Forwards task id, percent and status in that order for every task type,
                        // not only chassis position.
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemTaskStatus, param.taskId, param.percent, param.status);
                    }
                }
            }, true);
            // Replaces the working-device list on every push; the old list object is not reused.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices, this, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELListParamValue param = result.Value as BRIRERELListParamValue;
                    if (param != null)
                    {
                        List<BRIRERELRobotDeviceType> list = new List<BRIRERELRobotDeviceType>();
                        // Each raw int is cast to BRIRERELRobotDeviceType without a range check,
                        // so an id with no enum member is kept as a bare numeric enum value.
                        for (int i = 0; i < param.list.Count; i++)
                        {
                            list.Add((BRIRERELRobotDeviceType)param.list[i]);
                        }
                        WorkingDeviceList = list;
                        // Sends the same list object that WorkingDeviceList holds, so a subscriber
                        // that changes it also changes the cached list.
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices, WorkingDeviceList);
                    }
                }
            }, true);
            // Rebuilds the per-device exception lists from scratch on every push, so codes absent
            // from the latest push disappear.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemExceptions, this, result =>
            {
                if (result.Succeeded)
                {
                    // The state dictionary is pre-filled by GetWorkingDeviceState with one list
                    // per enum value, and the loop below empties each of them in place.
                    Dictionary<BRIRERELRobotDeviceType, List<int>> state = GetWorkingDeviceState();
                    foreach (var item in state)
                    {
                        if (item.Value.Count != 0)
                        {
                            item.Value.Clear();
                        }
                    }
                    // The flat message list is cleared here too, before the new data is parsed, so
                    // a push with no list leaves both structures empty.
                    GetWorkingDeviceMessageList().Clear();
                    BRIRERELListParamValue param = result.Value as BRIRERELListParamValue;
                    if (param != null && param.list != null)
                    {
                        for (int i = 0; i < param.list.Count; i++)
                        {
                            // The upper 16 bits of each code select the device. For example,
                            // 0x00030005 masks to 0x00030000 and shifts to 3, so the full code
                            // lands in device 3's list.
                            int id = (int)((param.list[i] & 0xFFFF0000) >> 16);
                            // Codes whose device id is not an enum member are skipped here, but
                            // they still reach the hub and the flat list below.
                            if (state.ContainsKey((BRIRERELRobotDeviceType)id))
                            {
                                state[(BRIRERELRobotDeviceType)id].Add(param.list[i]);
                            }
                        }
                        // Listeners are notified before the flat list is refilled on the next
                        // line, so a subscriber that reads GetWorkingDeviceMessageList inside its
                        // handler sees it still empty, while the per-device lists are already
                        // filled.
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemExceptions, param.list);
                        GetWorkingDeviceMessageList().AddRange(param.list);
                    }
                }
            }, true);
        }

        /// <summary>
        /// Releases every subscription registered under this object as listener; subscriptions that
        /// AddListener made under a caller-supplied object or under the Listener hub are not named
        /// here.
        /// </summary>
        private void OnDestroy()
        {
            BRIRERELCommandController.Instance().StopListening(this);
        }

        /// <summary>
        /// Reflects the last connection push; false until the first one arrives.
        /// </summary>
        public override bool IsConnect()
        {
            return mIsConnect;
        }

        /// <summary>
        /// Returns the cached link mode, which stays None unless some caller used AddListener for
        /// the WiFi link-mode key.
        /// </summary>
        public override LinkMode GetLinkMode()
        {
            return mLinkMode;
        }

        /// <summary>
        /// Returns the cached attitude, filled only by pushes and by PullValue of the attitude key.
        /// </summary>
        public override GimbalAttitude GetGimbalAttitude()
        {
            return mGimbalAttitude;
        }

        /// <summary>
        /// Setting the mode also sends it to the gimbal. SendPose assigns 0 on every call, so this
        /// setter runs at the stick update rate.
        /// </summary>
        public override int GimbalControlMode
        {
            get
            {
                return mGimbalControlMode;
            }
            set
            {
                mGimbalControlMode = value;
                // Modes 0 and 2 both send 0 and mode 1 sends 1; any other number is stored but
                // nothing is sent.
                switch (mGimbalControlMode)
                {
                    case 0://云台模式
                        BRIRERELCommandController.Instance().directSendValue(BRIRERELKeys.BRIRERELGimbalControlMode, 0UL);//普通模式
                        break;
                    case 1://射击模式
                        BRIRERELCommandController.Instance().directSendValue(BRIRERELKeys.BRIRERELGimbalControlMode, 1UL);//快速模式
                        break;
                    case 2://车头模式
                        BRIRERELCommandController.Instance().directSendValue(BRIRERELKeys.BRIRERELGimbalControlMode, 0UL);//普通模式
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Kept to satisfy the base contract; it performs no work here.
        /// </summary>
        public override void CreateConnect(string search, string scene)
        {

        }

        /// <summary>
        /// 发送wifi的SSID(wifi的名字)
        /// </summary>
        /// <param name="ssid"></param>
        public override void SendWifiSSID(string ssid)
        {
            Debuger.LogWarning("---------->Send Wifi SSID : " + ssid);
            // Sent with no completion callback, so a failed write is neither logged nor reported.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkSSID, new BRIRERELStringParamValue(ssid));
        }

        /// <summary>
        /// 发送wifi密码
        /// </summary>
        /// <param name="password"></param>
        public override void SendWifiPassword(string password)
        {
            // Logs only that a password is being sent; the value itself is not written to the log.
            Debuger.LogWarning("---------->Send Wifi password");

            // Like the SSID write, this has no completion callback.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkPassword, new BRIRERELStringParamValue(password));
        }

        /// <summary>
        /// 发送WIFI重启命令
        /// </summary>
        public override void SendWifiReboot()
        {
            Debuger.LogWarning("---------->Send Wifi Reboot");
            // Fire-and-forget action; nothing here waits for the link to come back.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELWiFiLinkReboot);
        }

        /// <summary>
        /// 发送设备重启命令。
        /// </summary>
        public override void SendRebootDevice()
        {
            Debuger.LogWarning("---------->Send Reboot Device");
            // Uses the battery reboot action to restart the whole device.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterBatteryReboot);
        }

        /// <summary>
        /// 发送国家码
        /// </summary>
        /// <param name="countryCode"></param>
        public override void SendCountryCode(string countryCode)
        {
            // A stored value of 0 disables country-code sending; when the preference has never
            // been set the default 1 lets it through.
            if (BRIRERELPlayerPrefs.GetInt("WiFiCountryCodeSwitch", 1) == 0)
                return;
            // Null or empty codes are ignored silently, with no log.
            if (!string.IsNullOrEmpty(countryCode))
            {
                BRIRERELCountryCodeParamValue param = new BRIRERELCountryCodeParamValue();
                param.countryCode = countryCode;
                // On Android the 5G flag comes from the native controller; every other platform
                // reports support unconditionally.
                if (Application.platform == RuntimePlatform.Android)
                {
                    param.isSupport5G = BRIRERELControllerManager.Instance().GetNativeController().GetIsMobileSupport5G();
                }
                else
                {
                    param.isSupport5G = true;
                }
                // Written with no completion callback; the log below runs whether or not the write
                // succeeds.
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELAirLinkCountryCode, param);
                Debuger.Log("设置国家码为:" + countryCode);
            }
        }

        /// <summary>
        /// Subscribes one key on demand. The callback is stored on the local hub, and for known
        /// keys a remote subscription is added whose handler converts the result into typed
        /// arguments before re-sending it on the hub.
        /// </summary>
        public override void AddListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener)
        {
            // Runs for every key before any branch, so a key with no branch below still gets its
            // callback stored; it fires only when some other path, such as the Start handlers,
            // sends that key.
            Listener.Add(key, callback); //添加callback事件监听
            // A null listener falls back to this object, which is also what RemoveListener
            // substitutes, so unsubscribing with null undoes subscribing with null.
            if (listener == null)
            {
                listener = this;
            }
            if (key == BRIRERELKeys.BRIRERELRobomasterSystemFirmwareVersion)
            {
                // Firmware version is forwarded as a string.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemFirmwareVersion, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemFirmwareVersion, result.Value.StringValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardIsFormatting)
            {
                // Forwards the formatting flag as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraSDCardIsFormatting, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraSDCardIsFormatting, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardRemaingSpaceInMB)
            {
                // Remaining space is forwarded as a long without unit conversion.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraSDCardRemaingSpaceInMB, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraSDCardRemaingSpaceInMB, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber)
            {
                // The current channel is forwarded as an int.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkMode)
            {
                // Besides forwarding, stores the mode so GetLinkMode can answer synchronously; the
                // int is cast to LinkMode without a range check.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkMode, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        mLinkMode = (LinkMode)result.Value.IntValue;
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkMode, mLinkMode);
                        Debuger.Log("RealController----->BRIRERELWiFiLinkMode mLinkMode: " + mLinkMode);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELAirLinkSignalQuality)
            {
                // Signal quality is forwarded as an int, unscaled.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELAirLinkSignalQuality, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELAirLinkSignalQuality, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkInterference)
            {
                // Interference is forwarded as a long, unlike signal quality above.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkInterference, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkInterference, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent)
            {
                // Battery percent is forwarded as an int exactly as received.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTotalMileage)
            {
                // Mileage is forwarded as a raw long.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemTotalMileage, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemTotalMileage, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTotalDrivingTime)
            {
                // Driving time is forwarded as a raw long.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemTotalDrivingTime, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemTotalDrivingTime, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkSSID)
            {
                // Unlike most branches this reads the string through a typed as-cast rather than a
                // value accessor.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkSSID, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELStringParamValue param = result.Value as BRIRERELStringParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkSSID, param.value);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkPassword)
            {
                // Mirrors the SSID branch for the password; the value goes to subscribers but is
                // not logged.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkPassword, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELStringParamValue param = result.Value as BRIRERELStringParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkPassword, param.value);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionDetectionEnable)
            {
                // Forwards only the detection type from the enable parameter.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELVisionDetectionEnable, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELDetectionEnableParamValue param = result.Value as BRIRERELDetectionEnableParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELVisionDetectionEnable, param.type);
                        Debuger.Log("RealController:-----> 当前的视觉功能为：" + param.type);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionHeadAndShoulderStatus)
            {
                // Only the rectangles are forwarded for head-and-shoulder status; status and
                // exception code are not.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELVisionHeadAndShoulderStatus, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionHeadAndShoulderStatus, param.Rects);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionAimbotRunningStatus)
            {
                // Forwards rectangles only, like the head-and-shoulder branch.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELVisionAimbotRunningStatus, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionAimbotRunningStatus, param.Rects);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionTrackingRunningStatus)
            {
                // Tracking status also forwards Status and ExceptionCode after the rectangles, so
                // subscribers expect three arguments.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, param.Rects, param.Status, param.ExceptionCode);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionHumanDetectionRunningStatus)
            {
                // Same three-argument shape as tracking: rectangles, status, exception code.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELVisionHumanDetectionRunningStatus, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionHumanDetectionRunningStatus, param.Rects, param.Status, param.ExceptionCode);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionMarkerRunningStatus)
            {
                // Forwards rectangles only; this subscription passes false as the final argument,
                // unlike most branches.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, param.Rects);
                        }

                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadConnection)
            {
                // Gamepad connection state is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadHasKeyboard)
            {
                // Keyboard presence on the gamepad is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadHasKeyboard, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadHasKeyboard, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadHasMouse)
            {
                // Mouse presence is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadHasMouse, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadHasMouse, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadBatteryWarning)
            {
                // The battery warning flag is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryWarning, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryWarning, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadNoCalibrate)
            {
                // The calibration flag is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadNoCalibrate, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadNoCalibrate, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadNotAtMiddle)
            {
                // The not-at-middle flag is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadNotAtMiddle, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadNotAtMiddle, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent)
            {
                // Gamepad battery percent is forwarded as a long, unlike the robot battery branch,
                // which uses int.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent, result.Value.LongValue);
                    }
                }, true);
            }

            else if (key == BRIRERELKeys.BRIRERELRobomasterClawConnection)
            {
                // Claw connection is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterClawConnection, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterClawConnection, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraVideoFormat)
            {
                // Converts the raw int into BRIRERELCameraVideoFormat before forwarding, so
                // subscribers receive the enum.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraVideoFormat, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraVideoFormat, (BRIRERELCameraVideoFormat)result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraAntiFlicker)
            {
                // Converts the raw int into BRIRERELCameraAntiFlickerType; PullValue for this key
                // instead delivers a plain int.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraAntiFlicker, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraAntiFlicker, (BRIRERELCameraAntiFlickerType)result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELArmorResetStatus)
            {
                // Armor reset status is forwarded as a raw int.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELArmorResetStatus, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELArmorResetStatus, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraConnection)
            {
                // Every camera connection change is logged and then forwarded.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraConnection, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        bool isConnection = result.Value.BoolValue;
                        Debuger.Log("----->BRIRERELCameraConnection:" + isConnection.ToString());
                        Listener.Send(BRIRERELKeys.BRIRERELCameraConnection, isConnection);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardIsInserted)
            {
                // Card insertion is logged and forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraSDCardIsInserted, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        bool isConnection = result.Value.BoolValue;
                        Debuger.Log("----->BRIRERELCameraSDCardIsInserted:" + isConnection.ToString());
                        Listener.Send(BRIRERELKeys.BRIRERELCameraSDCardIsInserted, isConnection);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardHasError)
            {
                // The card error flag is logged and forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraSDCardHasError, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        bool isConnection = result.Value.BoolValue;
                        Debuger.Log("----->BRIRERELCameraSDCardHasError:" + isConnection.ToString());
                        Listener.Send(BRIRERELKeys.BRIRERELCameraSDCardHasError, isConnection);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardAvailablePhotoCount)
            {
                // The photo count is forwarded as a long.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraSDCardAvailablePhotoCount, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        long availablePhotoCount = result.Value.LongValue;
                        Listener.Send(BRIRERELKeys.BRIRERELCameraSDCardAvailablePhotoCount, availablePhotoCount);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardAvailableRecordingTimeInSeconds)
            {
                // Remaining recording time is forwarded as a long count of seconds.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraSDCardAvailableRecordingTimeInSeconds, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        long seconds = result.Value.LongValue;
                        Listener.Send(BRIRERELKeys.BRIRERELCameraSDCardAvailableRecordingTimeInSeconds, seconds);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsShootingPhoto)
            {
                // Logs only when shooting starts, to keep the log quiet; both true and false are
                // forwarded.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraIsShootingPhoto, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        bool isConnection = result.Value.BoolValue;
                        if (isConnection)
                        {
                            Debuger.Log("----->BRIRERELCameraIsShootingPhoto:" + isConnection.ToString());
                        }
                        Listener.Send(BRIRERELKeys.BRIRERELCameraIsShootingPhoto, isConnection);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsRecording)
            {
                // Same pattern as photo shooting: logs when recording turns on and forwards every
                // change.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraIsRecording, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        bool isConnection = result.Value.BoolValue;
                        if (isConnection)
                        {
                            Debuger.Log("----->BRIRERELCameraIsRecording:" + isConnection.ToString());
                        }
                        Listener.Send(BRIRERELKeys.BRIRERELCameraIsRecording, isConnection);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSafeMode)
            {
                // Converts the int into BRIRERELSystemSafeMode before forwarding.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode, (BRIRERELSystemSafeMode)result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELArmorUnderAttack)
            {
                // Forwards armor index, damage cast to int, attacker player id and attack type, in
                // that order; passes false as the final subscription argument.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELArmorUnderAttack, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELArmorUnderAttackParamValue param = result.Value as BRIRERELArmorUnderAttackParamValue;
                        if (param != null)
                        {
                            Debuger.LogWarning("BRIRERELArmorUnderAttackParamValue index: " + param.index + "\tPlayer: " + param.playerID);
                            Listener.Send(BRIRERELKeys.BRIRERELArmorUnderAttack, param.index, (int)param.damage, param.playerID, param.attackType);
                        }
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency)
            {
                // Shot frequency is forwarded as an int; this subscription also passes false as
                // its final argument.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, result.Value.IntValue);
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionLaserPosition)
            {
                // Packs X and Y into a Vector2 unchanged, with no scaling, unlike the sight-bead
                // branch.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELVisionLaserPosition, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLaserPositionParamValue param = result.Value as BRIRERELLaserPositionParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELVisionLaserPosition, new Vector2(param.X, param.Y));
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraDigitalZoomFactor)
            {
                // Zoom factor is forwarded as an int on the same scale SendCameraDigitalZoom
                // writes.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled)
            {
                // Forwards the sound flag; PullValue offers a one-shot read of the same key.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack)
            {
                // Forwards attacker player id, skill id and hit device id, in that order.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELAbilitiesAttackParamValue param = result.Value as BRIRERELAbilitiesAttackParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack, param.playerID, param.skillID, param.deviceID);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchState)
            {
                // Tracks the running script and forwards the full state tuple: state, key, block
                // id, variables, lists and block execute state.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELScratchStateParamValue param = result.Value as BRIRERELScratchStateParamValue;
                        if (param != null)
                        {
                            // Executing records the running script key and Idle clears it. Other
                            // states leave it unchanged. The custom-skill flag is recomputed on
                            // every push.
                            if (param.state == BRIRERELScratchState.Executing)
                            {
                                // Stored for GetRunningSkillKey.
                                mRunningSkillId = param.key;
                            }
                            else if (param.state == BRIRERELScratchState.Idle)
                            {
                                mRunningSkillId = null;
                            }
                            // SendCustomSkill reads this flag to choose between launching and
                            // stopping skill 1200.
                            mIsRunningCustomSkill = (param.state == BRIRERELScratchState.CustomSkillRunning);
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, param.state, param.key, param.blockId, param.variables, param.lists, param.blockExecuteState);
                        }

                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchErrorInfo)
            {
                // Forwards the script key, error line and message, in that order.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchErrorInfo, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELScratchErrorInfoParamValue param = result.Value as BRIRERELScratchErrorInfoParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemScratchErrorInfo, param.key, param.errorLine, param.errorMsg);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchExecuteState)
            {
                // Logs each callback before checking success, so failed pushes are logged as well.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchExecuteState, listener, result =>
                {
                    Debuger.Log("did receive scratch log");
                    if (result.Succeeded)
                    {
                        BRIRERELScratchExecuteStateParamValue param = result.Value as BRIRERELScratchExecuteStateParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemScratchExecuteState, param);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterChassisSpeed)
            {
                // Subscribes under this object rather than the listener argument, so
                // RemoveListener with a different listener names a different subscriber.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterChassisSpeed, this, result =>
                {
                    if (result.Succeeded)
                    {
                        RMRobomasterChassisSpeedParamValue param = result.Value as RMRobomasterChassisSpeedParamValue;
                        if (param != null)
                        {
                            // Forwards the x, y and z speeds as three separate arguments.
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterChassisSpeed, param.xSpeed, param.ySpeed, param.zSpeed);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterChassisMode)
            {
                // Also registered under this object, and the whole mode parameter is forwarded
                // rather than one field.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterChassisMode, this, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELChassisModeParamValue param = result.Value as BRIRERELChassisModeParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterChassisMode, param);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerEscEncodingStatus)
            {
                // Forwards the encoding-status parameter object whole; SendEscEncodingFlag drives
                // the process it reports on.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterMainControllerEscEncodingStatus, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELEscEncodingStatusParamValue param = result.Value as BRIRERELEscEncodingStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterMainControllerEscEncodingStatus, param);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP)
            {
                // Current HP is logged at warning level on every push, then forwarded as a float.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Debuger.LogWarning("BRIRERELRobomasterSystemCurrentHP" + result.Value.FloatValue);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, result.Value.FloatValue);
                    }
                }, true);

            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTotalHP)
            {
                // Total HP is forwarded as a float; GetAvailableValue can read it synchronously.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, result.Value.FloatValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentBullets)
            {
                // The bullet count is forwarded as an int.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemCurrentBullets, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemCurrentBullets, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTotalBullets)
            {
                // The total bullet count is forwarded as an int.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemTotalBullets, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemTotalBullets, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraCurrentRecordingTimeInSeconds)
            {
                // The elapsed recording time is forwarded as int seconds.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraCurrentRecordingTimeInSeconds, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        int timeInSeconds = result.Value.IntValue;
                        Listener.Send(BRIRERELKeys.BRIRERELCameraCurrentRecordingTimeInSeconds, timeInSeconds);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig)
            {
                // Channels are divided by 255 to give a Unity Color; for example R=255, G=128, B=0
                // becomes (1, 0.502, 0).
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELColorTypeParamValue param = (BRIRERELColorTypeParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig, new Color((float)param.R / 255, (float)param.G / 255, (float)param.B / 255));
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELAirLinkCountryCodeUpdated)
            {
                // Forwards the raw parameter value without unpacking it.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELAirLinkCountryCodeUpdated, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELAirLinkCountryCodeUpdated, result.Value);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraMode)
            {
                // Reads the mode as a long and casts it to BRIRERELCameraMode; TakePhoto and
                // StartRecordVideo compare the same key against their target modes.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraMode, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraMode, (BRIRERELCameraMode)result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemBuffs)
            {
                // Turns full buff snapshots into per-buff add and remove events by diffing against
                // mOldBuffs.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELGameBuffsParamValue param = result.Value as BRIRERELGameBuffsParamValue;
                        if (param == null)
                            return;
                        List<BRIRERELBuffInfoParamValue> currBuffs = param.Buffs;

                        // First pass: each old buff whose id, fromSkill and fromPlayer triple is
                        // missing from the new list produces a remove event (last argument false);
                        // entries with id None are skipped on both sides.
                        for (int i = 0; i < mOldBuffs.Count; i++)
                        {
                            BRIRERELBuffInfoParamValue oldBuff = mOldBuffs[i];
                            bool isExist = false;
                            if (oldBuff.buffID != BRIRERELBuffType.None)
                            {
                                for (int j = 0; j < currBuffs.Count; j++)
                                {
                                    BRIRERELBuffInfoParamValue currBuff = currBuffs[j];
                                    if (currBuff.buffID == BRIRERELBuffType.None)
                                        continue;
                                    if (oldBuff.buffID == currBuff.buffID && oldBuff.fromSkill == currBuff.fromSkill && oldBuff.fromPlayer == currBuff.fromPlayer)
                                    {
                                        isExist = true;
                                        break;
                                    }
                                }
                                if (!isExist)
                                {
                                    Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, (int)oldBuff.fromPlayer, (int)oldBuff.buffID, (int)oldBuff.fromSkill, false);
                                    Debuger.Log("BRIRERELRobomasterSystemBuffs----->Remove Buff[" + oldBuff.buffID + "]\tfromPlayer[" + oldBuff.fromPlayer + "]\tfromSkill[" + oldBuff.fromSkill);
                                }
                            }
                        }
                        // Second pass: each new buff whose triple was absent before produces an
                        // add event (true). For example, old {A from player 1} and new {A from
                        // player 1, B from player 2} emit only an add for B.
                        for (int i = 0; i < currBuffs.Count; i++)
                        {
                            BRIRERELBuffInfoParamValue currBuff = currBuffs[i];
                            Debug.Log("currBuff:[" + i + "]" + currBuffs[i]);
                            bool isExist = false;
                            if (currBuff.buffID != BRIRERELBuffType.None)
                            {
                                for (int j = 0; j < mOldBuffs.Count; j++)
                                {
                                    BRIRERELBuffInfoParamValue oldBuff = mOldBuffs[j];
                                    if (oldBuff.buffID == BRIRERELBuffType.None)
                                        continue;
                                    if (oldBuff.buffID == currBuff.buffID && oldBuff.fromSkill == currBuff.fromSkill&&oldBuff.fromPlayer == currBuff.fromPlayer)
                                    {
                                        isExist = true;
                                        break;
                                    }
                                }
                                if (!isExist)
                                {
                                    Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, (int)currBuff.fromPlayer, (int)currBuff.buffID, (int)currBuff.fromSkill, true);
                                    Debuger.Log("BRIRERELRobomasterSystemBuffs----->Add Buff[" + currBuff.buffID + "]\tfromPlayer[" + currBuff.fromPlayer + "]\tfromSkill[" + currBuff.fromSkill);
                                }
                            }
                        }
                        // Keeps the pushed list object itself as the next baseline; the first push
                        // compares against the empty initial list, so every non-None buff in it is
                        // reported as added.
                        mOldBuffs = currBuffs;
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsTimeSynced)
            {
                // The time-sync flag is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELCameraIsTimeSynced, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraIsTimeSynced, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadMouseRightButton)
            {
                // Right mouse button state is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadMouseRightButton, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadMouseRightButton, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadMouseLeftButton)
            {
                // Left mouse button state is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadMouseLeftButton, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadMouseLeftButton, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadC1)
            {
                // C1 button state is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadC1, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadC1, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadC2)
            {
                // C2 button state is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadC2, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadC2, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadFire)
            {
                // Gamepad fire button state is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadFire, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadFire, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadFn)
            {
                // Fn button state is forwarded as a bool.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterGamePadFn, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterGamePadFn, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemGunCoolDown)
            {
                // The cooldown arrives as a long and is narrowed to int before forwarding.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemGunCoolDown, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemGunCoolDown, (int)result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus)
            {
                // Emits one event per skill in the push rather than one per push.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELSkillStatusParamValue param = (BRIRERELSkillStatusParamValue)result.Value;
                        foreach (BRIRERELSkillInfo skill in param.skillStatus)
                        {
                            // Cooldown is scaled by 0.001, so a raw 2500 is sent as 2.5.
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus, skill.skillID, (float)skill.skillCD * 0.001f);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSightBeadPosition)
            {
                // Converts both sight-bead positions from the device range into the -1..1 range.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemSightBeadPosition, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELSightBeadPositionParamValue param = (BRIRERELSightBeadPositionParamValue)result.Value;
                        // Each raw coordinate is scaled by 0.0001 and then mapped with x*2-1; for
                        // example 7500 becomes 0.75 and then 0.5, and 5000 becomes 0.
                        // SendSightRect applies the inverse.
                        Vector2 posOut = new Vector2(param.zoomOutSightBeadPositionX * 0.0001f, param.zoomOutSightBeadPositionY * 0.0001f) * 2 - Vector2.one;
                        Vector2 posIn = new Vector2(param.zoomInSightBeadPositionX * 0.0001f, param.zoomInSightBeadPositionY * 0.0001f) * 2 - Vector2.one;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemSightBeadPosition, posOut, posIn);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSpeakerLanguage)
            {
                // Speaker language is forwarded as a raw long, not converted back through
                // Languages.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerLanguage, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerLanguage, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSpeakerVolumn)
            {
                // Volume is forwarded as a long.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerVolumn, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerVolumn, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel)
            {
                // The chassis speed level is forwarded as a long.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel, result.Value.LongValue);
                    }
                }, true);
            }

            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled)
            {
                // The return-on-disconnect flag is forwarded as a bool; SendAutoBackWhenDisconnect
                // writes it.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo)
            {
                // Forwards the script output type, level and content, in that order.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELScratchOutputInfoParamValue param = (BRIRERELScratchOutputInfoParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo, param.infoType, param.infoLevel, param.infoContent);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemEnableAcceleratorSubscribe)
            {
                // Echoes the accelerometer subscription flag that EnableAccelerometerInfoPush
                // sets.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableAcceleratorSubscribe, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELBoolParamValue param = (BRIRERELBoolParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemEnableAcceleratorSubscribe, param.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe)
            {
                // This and the following gyro, calibration, channel-mode and SNR branches
                // subscribe under the Listener hub object instead of the listener argument.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELBoolParamValue param = (BRIRERELBoolParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe, param.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe)
            {
                // Echoes the gyro rotation-rate subscription flag.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELBoolParamValue param = (BRIRERELBoolParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe, param.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationState)
            {
                // Forwards the calibration status field; passes false as the final subscription
                // argument.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationState, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        DJIIMUCalibrateStatusParamValue param = (DJIIMUCalibrateStatusParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationStatus:" + param.status);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationState, param.status);
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationCurrSide)
            {
                // Forwards which side is currently being calibrated.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationCurrSide, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        DJIIMUCalibrateCurrSideParamValue param = (DJIIMUCalibrateCurrSideParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationCurrSide:" + param.curr_side);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationCurrSide, param.curr_side);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationProgress)
            {
                // Progress is forwarded as a long.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationProgress, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationProgress:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationProgress, param.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFailCode)
            {
                // The failure code is forwarded as a long without interpretation.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFailCode, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationFailCode:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFailCode, param.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag)
            {
                // The finish flag is forwarded as a long; this subscription passes false as its
                // final argument.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationFinishFlag:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag, param.LongValue);
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELGimbalCalibrationStatus)
            {
                // Forwards the gimbal calibration status started by StartGimbalAutoCalibrate.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELGimbalCalibrationStatus, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELGimbalCalibrateStatusParamValue param = (BRIRERELGimbalCalibrateStatusParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELGimbalCalibrationStatus:" + param.status);
                        Listener.Send(BRIRERELKeys.BRIRERELGimbalCalibrationStatus, param.status);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELGimbalCalibrationProgress)
            {
                // Gimbal calibration progress is forwarded as a long.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELGimbalCalibrationProgress, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELGimbalCalibrationProgress:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELGimbalCalibrationProgress, param.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode)
            {
                // Forwards the selection mode as a long; SendwifiChannelSelectionMode writes the
                // same key.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELWiFiLinkChannelSelectionMode:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, param.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkSNR)
            {
                // Logs the channel count and forwards the whole SNR parameter; pushes depend on
                // SendWiFiLinkSNRPushEnabled.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkSNR, Listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELWiFiSNRParamValue param = (BRIRERELWiFiSNRParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELWiFiLinkSNR:" + param.channels.Count);
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkSNR, param);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption)
            {
                // Forwards the enable flag and then the time, mirroring what
                // SetLowPowerConsumption writes.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLowPowerConsumptionParamValue param = (BRIRERELLowPowerConsumptionParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELRobomasterSystemLowPowerConsumption:" + param.enable.ToString() + "," + param.time);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, param.enable, param.time);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption)
            {
                // Forwards whether the robot is currently in low-power state.
                BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption, listener, result =>
                {
                    if (result.Succeeded)
                    {
                        BRIRERELBoolParamValue param = (BRIRERELBoolParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELRobomasterSystemIsLowPowerConsumption:" + param.BoolValue.ToString());
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption, param.BoolValue);
                    }
                }, true);
            }
        }

        /// <summary>
        /// Undoes AddListener for one key: stops the remote subscription for keys that have a
        /// branch here, then drops the local callback.
        /// </summary>
        public override void RemoveListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener)
        {
            // Same null-to-this substitution as AddListener, so both sides name the same
            // subscriber when no listener is given.
            if (listener == null)
            {
                listener = this;
            }
            if (key == BRIRERELKeys.BRIRERELRobomasterSystemFirmwareVersion)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemFirmwareVersion, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardIsFormatting)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraSDCardIsFormatting, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardRemaingSpaceInMB)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraSDCardRemaingSpaceInMB, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkMode)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELWiFiLinkMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELAirLinkSignalQuality)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELAirLinkSignalQuality, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkInterference)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELWiFiLinkInterference, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTotalMileage)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemTotalMileage, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTotalDrivingTime)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemTotalDrivingTime, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkSSID)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELWiFiLinkSSID, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkPassword)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELWiFiLinkPassword, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionDetectionEnable)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELVisionDetectionEnable, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionHeadAndShoulderStatus)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELVisionHeadAndShoulderStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionAimbotRunningStatus)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELVisionAimbotRunningStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionMarkerRunningStatus)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionTrackingRunningStatus)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionHumanDetectionRunningStatus)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELVisionHumanDetectionRunningStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadConnection)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadHasKeyboard)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadHasKeyboard, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadHasMouse)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadHasMouse, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadBatteryWarning)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryWarning, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadNoCalibrate)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadNoCalibrate, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadNotAtMiddle)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadNotAtMiddle, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraVideoFormat)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraVideoFormat, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraAntiFlicker)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraAntiFlicker, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELArmorResetStatus)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELArmorResetStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraConnection)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraConnection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardIsInserted)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraSDCardIsInserted, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardHasError)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraSDCardHasError, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardAvailablePhotoCount)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraSDCardAvailablePhotoCount, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardAvailableRecordingTimeInSeconds)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraSDCardAvailableRecordingTimeInSeconds, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsShootingPhoto)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraIsShootingPhoto, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsRecording)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraIsRecording, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSafeMode)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELArmorUnderAttack)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELArmorUnderAttack, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionLaserPosition)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELVisionLaserPosition, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraDigitalZoomFactor)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchState)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchExecuteState)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemScratchExecuteState, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterChassisSpeed)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterChassisSpeed, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterChassisMode)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterChassisMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerEscEncodingStatus)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterMainControllerEscEncodingStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTotalHP)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentBullets)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemCurrentBullets, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTotalBullets)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemTotalBullets, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraCurrentRecordingTimeInSeconds)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraCurrentRecordingTimeInSeconds, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELAirLinkCountryCodeUpdated)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELAirLinkCountryCodeUpdated, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraMode)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemBuffs)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsTimeSynced)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELCameraIsTimeSynced, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadMouseLeftButton)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadMouseLeftButton, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadMouseRightButton)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadMouseRightButton, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadC1)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadC1, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadC2)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadC2, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadFire)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadFire, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterGamePadFn)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterGamePadFn, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemGunCoolDown)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemGunCoolDown, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSightBeadPosition)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemSightBeadPosition, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSpeakerLanguage)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerLanguage, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSpeakerVolumn)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerVolumn, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationState)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationState, listener);
                // The log text names the calibration status key although this branch stops the
                // current-side key.
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationStatus");
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationCurrSide)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationCurrSide, listener);
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationStatus");
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationProgress)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationProgress, listener);
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationProgress");

            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFailCode)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFailCode, listener);
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationFailCode");

            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag, listener);
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationFinishFlag");

            }
            else if (key == BRIRERELKeys.BRIRERELGimbalCalibrationStatus)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELGimbalCalibrationStatus, listener);
                Debuger.Log("[UC] StopListening BRIRERELGimbalCalibrationStatus");

            }
            else if (key == BRIRERELKeys.BRIRERELGimbalCalibrationProgress)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELGimbalCalibrationProgress, listener);
                Debuger.Log("[UC] StopListening BRIRERELGimbalCalibrationProgress");

            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, listener);
                Debuger.Log("[UC] StopListening BRIRERELWiFiLinkChannelSelectionMode");

            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkSNR)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELWiFiLinkSNR, listener);
                Debuger.Log("[UC] StopListening BRIRERELWiFiLinkSNR");

            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, listener);
                Debuger.Log("[UC] StopListening BRIRERELRobomasterSystemLowPowerConsumption");

            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption)
            {
                BRIRERELCommandController.Instance().StopListening(BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption, listener);
                Debuger.Log("[UC] StopListening BRIRERELRobomasterSystemIsLowPowerConsumption");

            }
            // Runs for every key, including keys with no branch above, so the local callback is
            // dropped even when no remote unsubscribe happened.
            Listener.Remove(key, callback);
        }

        /// <summary>
        /// Created lazily so handlers in Start and AddListener can use it without any setup order.
        /// </summary>
        public RobotListener Listener
        {
            get
            {
                if (mListener == null)
                {
                    mListener = new RobotListener();
                }
                return mListener;
            }
        }

        /// <summary>
        /// Synchronous read of the controller's last known value; only current HP and total HP
        /// produce a callback, as floats, and any other key or a failed read returns without
        /// calling back.
        /// </summary>
        public override void GetAvailableValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback)
        {
            BRIRERELResult param = BRIRERELCommandController.Instance().GetAvailableValueForKey(key);
            if (param.Succeeded)
            {
                if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP)
                {
                    callback(param.Value.FloatValue);
                }
                else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTotalHP)
                {
                    callback(param.Value.FloatValue);
                }
            }
        }

        /// <summary>
        /// Asynchronous one-shot read: the callback runs later, only on success, with arguments
        /// shaped per key like the push handlers.
        /// </summary>
        public override void PullValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback)
        {
            BRIRERELCommandController.Instance().GetValueForKey(key, result =>
            {
                if (result.Succeeded)
                {
                    if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig)
                    {
                        BRIRERELColorTypeParamValue param = (BRIRERELColorTypeParamValue)result.Value;
                        // Same 0..255 to 0..1 conversion as the color push branch.
                        callback(new Color((float)param.R / 255, (float)param.G / 255, (float)param.B / 255));
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled)
                    {
                        callback(result.Value.BoolValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemLeftHeadlightBrightness)
                    {
                        // Only the left headlight is read; SendRobotHeadLightBrightness writes the
                        // same value to both sides.
                        callback(result.Value.LongValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELCameraAntiFlicker)
                    {
                        // Delivers anti-flicker as a plain int, whereas the push branch delivers
                        // the enum type.
                        callback((int)result.Value.LongValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemSightBeadPosition)
                    {
                        // Same sight-bead mapping as the push branch: raw*0.0001*2-1.
                        BRIRERELSightBeadPositionParamValue param = (BRIRERELSightBeadPositionParamValue)result.Value;
                        Vector2 posOut = new Vector2(param.zoomOutSightBeadPositionX * 0.0001f, param.zoomOutSightBeadPositionY * 0.0001f) * 2 - Vector2.one;
                        Vector2 posIn = new Vector2(param.zoomInSightBeadPositionX * 0.0001f, param.zoomInSightBeadPositionY * 0.0001f) * 2 - Vector2.one;
                        callback(posOut, posIn);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemConnection)
                    {
                        callback(result.Value.BoolValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemIsGameRunning)
                    {
                        callback(result.Value.BoolValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemIsActivated)
                    {
                        if (result.Succeeded)
                        {
                            callback(result.Value.BoolValue);
                        }
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemFirmwareVersion)
                    {
                        if (result.Succeeded)
                        {
                            callback(result.Value.StringValue);
                        }
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELGimbalAttitude)
                    {
                        if (result.Succeeded)
                        {
                            BRIRERELGimbalAttitudeParamValue param = result.Value as BRIRERELGimbalAttitudeParamValue;
                            if (param != null)
                            {
                                // Also refreshes the attitude cache, so a pull keeps SendPose's
                                // source current even without pushes.
                                mGimbalAttitude.Pitch = param.pitch;
                                mGimbalAttitude.Yaw = param.yaw;
                                mGimbalAttitude.YawOpposite = param.yawOpposite;
                                callback(param.pitch, param.yaw, param.roll, param.yawOpposite, param.pitchSpeed, param.yawSpeed, param.rollSpeed);
                            }
                        }
                    }
                    else if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                    {
                        // Keys without a branch get the raw result. This is skipped when the
                        // callback has no target or its target prints as "null", as a destroyed
                        // Unity object does.
                        callback(result);
                    }
                }
            });
        }
        
        /// <summary>
        /// Builds one packed virtual-stick word per call and sends it directly. The lv, lh, rv and
        /// rh arguments are overwritten by WSController's static values, so only the flags and
        /// ctrlMode come from the caller.
        /// </summary>
        public override void SendPose(float lv, float lh, float rv, float rh, bool isLeftCtl, bool isRightCtl, ulong ctrlMode, ulong reserved)
        {
            // Publishes the cached attitude to WSController before reading the sticks.
            WSController.pitch = mGimbalAttitude.Pitch;
            WSController.yaw = mGimbalAttitude.Yaw;
            WSController.yawOpposite = mGimbalAttitude.YawOpposite;
            lv = WSController.lv;
            lh = WSController.lh;
            rv = WSController.rv;
            rh = WSController.rh;
            // When the last WSController message is more than one second old, all four sticks are
            // zeroed and "Connection Lost" is broadcast, so a stale source stops the robot instead
            // of repeating old input.
            if (DateTime.Compare(DateTime.Now, WSController.lastMessageTime.AddSeconds(1)) == 1)
            {
                lv = 0;
                lh = 0;
                rv = 0;
                rh = 0;
                WSController.Broadcast("Connection Lost");

            }
            // Inverts the left vertical axis before encoding.
            lv = -lv;
            // Sending mode 0 through the setter puts the gimbal in its normal mode on every pose
            // update.
            GimbalControlMode = 0;
            // Maps -1..1 to 364..1684: (lv+1)*0.5 gives 0..1, Mathf.Lerp clamps it and scales to
            // -660..660, and 1024 is added. For example, 0 becomes 1024 and 0.5 becomes 1354.
            ulong lVspeed = (ulong)(Mathf.Lerp(-660, 660, (lv + 1) * 0.5f) + 1024);
            ulong lHspeed = (ulong)(Mathf.Lerp(-660, 660, (lh + 1) * 0.5f) + 1024);
            ulong lCtrlMode = isLeftCtl ? 1ul : 0ul;
            ulong rVspeed = (ulong)(Mathf.Lerp(-660, 660, (rv + 1) * 0.5f) + 1024);
            ulong rHspeed = (ulong)(Mathf.Lerp(-660, 660, (rh + 1) * 0.5f) + 1024);
            ulong rCtrlMode = isRightCtl ? 1ul : 0ul;
            BRIRERELPlayerSkillConfigs playerConfigs = new BRIRERELPlayerSkillConfigs(8, 0);

            // Layout: left vertical in bits 0-10, left horizontal 11-21, right vertical 22-32,
            // right horizontal 33-43, left flag bit 44, right flag bit 45, ctrlMode from bit 46
            // up. 1684 fits in the 11-bit fields because 2^11 is 2048.
            ulong result = lVspeed;
            result |= lHspeed << 11;
            result |= rVspeed << 22;
            result |= rHspeed << 33;
            result |= lCtrlMode << 44;
            result |= rCtrlMode << 45;
            result |= ctrlMode << 46;
            BRIRERELCommandController.Instance().directSendValue(BRIRERELKeys.BRIRERELMainControllerVirtualStick, result);
        }
        /// <summary>
        /// Sends the fire id on every call and throttles the local fire event. Called per frame
        /// while firing, it raises the event on the first call after the countdown resets and then
        /// once per mFireClock period.
        /// </summary>
        public override void SendFire(long id, int isFromRecorder = 0)
        {
            // Any lock, or a gun-lock countdown above zero, turns the shot into id 0, which is
            // still sent and also resets the throttle.
            if (ControlLock || GunLock || GunLockCoundown > 0)
            {
                id = 0;
            }
            BRIRERELCommandController.Instance().directSendValue(BRIRERELKeys.BRIRERELRobomasterWaterGunWaterGunFire, (ulong)id);
            if (id == 1)
            {
                // Exact float equality works because mFireTime is only ever set to mFireClock
                // itself. From the initial 0 the first id-1 call sends nothing and resets the
                // countdown, and the next call raises the event.
                if (mFireTime == mFireClock)
                {
                    Listener.Send(BRIRERELKeys.BRIRERELRobomasterWaterGunWaterGunFire);
                }
                // Counts down by the frame time. With 0.02 s frames the value falls 0.12, 0.10,
                // ... until it reaches 0 or below, and the following call resets it to 0.12 so the
                // event fires again.
                mFireTime = mFireTime <= 0 ? mFireClock : mFireTime - Time.deltaTime;
            }
            else
            {
                // Releasing fire (any id other than 1) re-arms the throttle, so the next id-1 call
                // raises the event at once.
                mFireTime = mFireClock;
            }
        }
        public override void SendInfraredRay(int skillID)
        {
            // The skill id is wrapped as a long and sent through the multiplayer skill launch
            // action, with no result callback.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemLaunchMultiPlayerSkill, new BRIRERELLongParamValue(skillID));
            Debuger.LogWarning("BRIRERELRobomasterSystemAbilitiesAttack : [" + skillID + "]");
        }
        /// <summary>
        /// Either jumps straight to the zoom or eases toward it over frames. Repeated smooth calls
        /// each start another coroutine; they share mTargetZoom and mCurrZoom, so the newest target
        /// redirects all of them.
        /// </summary>
        public override void SendCameraDigitalZoom(long zoom, bool isSmooth)
        {
            mTargetZoom = zoom;
            if (isSmooth)
            {
                StartCoroutine(LerpCameraDigitalZoom());
            }
            else
            {
                // The immediate path updates mCurrZoom too, so any running easing coroutine sees
                // the target reached and ends.
                mCurrZoom = zoom;
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, zoom);
            }
        }
        /// <summary>
        /// Moves the current zoom a fraction of the remaining distance each frame and writes each
        /// step to the camera.
        /// </summary>
        IEnumerator LerpCameraDigitalZoom()
        {
            while (mTargetZoom != mCurrZoom)
            {
                // Lerp fraction is frame time times 10, and the cast to long truncates. From 100
                // toward 200 with a 0.016 s frame the fraction is 0.16, giving 116 on the first
                // step.
                mCurrZoom = (long)Mathf.Lerp(mCurrZoom, mTargetZoom, Time.deltaTime * 10);
                // Snaps to the target once within 6 units, which lets the while condition end the
                // loop.
                mCurrZoom = Mathf.Abs(mTargetZoom - mCurrZoom) < 6 ? mTargetZoom : mCurrZoom;
                Debuger.Log("LerpCameraDigitalZoom:" + mCurrZoom);
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, mCurrZoom);
                // Yielding any non-null value resumes the coroutine on the next frame.
                yield return true;
            }
        }
        public override void SendBattleBegin(int teamNum, int playerID)
        {
            // Role configuration is written before the start action, so the robot has team count
            // and player id when the game begins.
            Debuger.LogWarning("BRIRERELRobomasterSystemGameRoleConfig:[" + playerID + "]\tTeamNUM:[" + teamNum + "]");
            BRIRERELGameRoleConfigParamValue param = new BRIRERELGameRoleConfigParamValue();
            param.numberOfTeams = teamNum;
            param.playerID = playerID;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemGameRoleConfig, param);
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemGameStart);
        }
        public override void SendBattleEnd(int result)
        {
            // The result code is wrapped as a long and passed with the game-end action.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemGameEnd, new BRIRERELLongParamValue(result));
        }
        public override void SendBattleConfigSkillTable()
        {
            // Builds a fixed table of ten entries (Red1-4, Blue1-4, the traffic light and the
            // front post), each created with second argument 0 and given the same two skills, then
            // sends it in one write.
            BRIRERELSkillTableParamValue param = new BRIRERELSkillTableParamValue();
            BRIRERELPlayerSkillConfigs config_Player0 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.Red1, 0);
            config_Player0.SkillA = BRIRERELSkillID.Dazzled;
            config_Player0.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player0);
            BRIRERELPlayerSkillConfigs config_Player1 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.Red2, 0);
            config_Player1.SkillA = BRIRERELSkillID.Dazzled;
            config_Player1.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player1);
            BRIRERELPlayerSkillConfigs config_Player2 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.Red3, 0);
            config_Player2.SkillA = BRIRERELSkillID.Dazzled;
            config_Player2.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player2);
            BRIRERELPlayerSkillConfigs config_Player3 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.Red4, 0);
            config_Player3.SkillA = BRIRERELSkillID.Dazzled;
            config_Player3.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player3);


            BRIRERELPlayerSkillConfigs config_Player4 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.Blue1, 0);
            config_Player4.SkillA = BRIRERELSkillID.Dazzled;
            config_Player4.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player4);
            BRIRERELPlayerSkillConfigs config_Player5 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.Blue2, 0);
            config_Player5.SkillA = BRIRERELSkillID.Dazzled;
            config_Player5.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player5);
            BRIRERELPlayerSkillConfigs config_Player6 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.Blue3, 0);
            config_Player6.SkillA = BRIRERELSkillID.Dazzled;
            config_Player6.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player6);
            BRIRERELPlayerSkillConfigs config_Player7 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.Blue4, 0);
            config_Player7.SkillA = BRIRERELSkillID.Dazzled;
            config_Player7.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player7);

            // 红绿灯
            BRIRERELPlayerSkillConfigs config_Player8 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.TrafficLight, 0);
            // Non-player entries get the same skill pair as the players.
            config_Player8.SkillA = BRIRERELSkillID.Dazzled;
            config_Player8.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player8);
            // 前哨站
            BRIRERELPlayerSkillConfigs config_Player9 = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerType.Front, 0);
            config_Player9.SkillA = BRIRERELSkillID.Dazzled;
            config_Player9.SkillB = BRIRERELSkillID.MagneticStorm;
            param.AddPlayer(config_Player9);

            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemConfigSkillTable, param);
        }
        /// <summary>
        /// 发送机器人颜色
        /// </summary>
        public override void SendRobotColor(Color color)
        {
            // Scales each channel to 0..255 and truncates; for example 0.5 becomes 127, and the
            // color push branch turns 127 back into about 0.498.
            BRIRERELColorTypeParamValue param = new BRIRERELColorTypeParamValue();
            param.R = (int)(color.r * 255);
            param.G = (int)(color.g * 255);
            param.B = (int)(color.b * 255);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemGameColorConfig, param);
        }
        /// <summary>
        /// 机器人头灯亮度
        /// </summary>
        /// <param name="brightness">0~100</param>
        public override void SendRobotHeadLightBrightness(float brightness)
        {
            // The fractional part of the brightness is dropped before the same parameter object is
            // written to the left and then the right headlight.
            BRIRERELLongParamValue param = new BRIRERELLongParamValue((long)brightness);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLeftHeadlightBrightness, param);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemRightHeadlightBrightness, param);
        }
        /// <summary>
        /// led颜色控制
        /// </summary>
        /// <param name="deviceID">位掩码，SDK指令为u8整型数。</param>
        /// <param name="time">亮暗切换的时间间隔，单位毫秒</param>
        /// <param name="color">颜色 rgb</param>
        public override void SendLEDColor(DJILEDDeviceIDMask deviceID, ushort time, Color color)
        {
            // Sets a flashing, dynamically controlled color. The interval is split evenly between
            // the two phases by integer division: 500 gives 250 and 250, and 501 also gives 250
            // and 250.
            DJILEDColorParamValue param = new DJILEDColorParamValue();
            param.deviceID = deviceID;
            param.flashMode = DJILEDFlashMode.Flash;
            param.controlMode = DJILEDControlMode.Dynamic;
            param.R = (byte)(color.r * 255f);
            param.G = (byte)(color.g * 255f);
            param.B = (byte)(color.b * 255f);
            // loopCount 0 is set the same way in all three LED methods.
            param.loopCount = 0;
            param.time1 = (ushort)(time / 2);
            param.time2 = (ushort)(time / 2);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLEDColor, param);
        }
        /// <summary>
        /// 关闭LED
        /// </summary>
        public override void SendLEDClose(DJILEDDeviceIDMask deviceID)
        {
            // Turns the masked LEDs off by flash mode AlwaysOff; the color and timing fields are
            // zeroed as well.
            DJILEDColorParamValue param = new DJILEDColorParamValue();
            param.deviceID = deviceID;
            param.flashMode = DJILEDFlashMode.AlwaysOff;
            param.controlMode = DJILEDControlMode.Dynamic;
            param.R = 0;
            param.G = 0;
            param.B = 0;
            param.loopCount = 0;
            param.time1 = 0;
            param.time2 = 0;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLEDColor, param);
        }
        /// <summary>
        /// 把LED还原为初始的状态(用于退出应用的时候)
        /// </summary>
        public override void SendLEDReset()
        {
            // The reset color converts to R 0, G 255 and B 70, since 0.27450982*255 is just over
            // 70 and truncates to 70; it is applied always-on to every LED.
            Color color = new Color(0f, 1f, 0.27450982f);
            DJILEDColorParamValue param = new DJILEDColorParamValue();
            param.R = (byte)(color.r * 255f);
            param.G = (byte)(color.g * 255f);
            param.B = (byte)(color.b * 255f);
            param.deviceID = DJILEDDeviceIDMask.All;
            param.controlMode = DJILEDControlMode.Dynamic;
            param.flashMode = DJILEDFlashMode.AlwaysOn;
            param.loopCount = 0;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLEDColor, param);
        }
        /// <summary>
        /// 云台复位指令
        /// </summary>
        public override void SendGimbalReset()
        {
            // Fire-and-forget reset action with no completion callback.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELGimbalResetPosition);
        }
        /// <summary>
        /// 云台上下左右旋转(速度)
        /// </summary>
        /// <param name="speed">速度范围-330～+330，单位：degree/s</param>
        public override void SendGimbalSpeedPose(int speed, int axis)
        {
            // Speed rotation is enabled before the speed command, and SendStopGimbal disables it
            // again after zeroing the speeds.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELGimbalSpeedRotationEnabled, new BRIRERELBoolParamValue(true));
            BRIRERELGimbalSpeedRotationParamValue param = new BRIRERELGimbalSpeedRotationParamValue();
            param.roll = 0;
            // Axis 0 drives pitch and axis 1 drives yaw, with the other axis zero; any other axis
            // sends all zeros. Speed is multiplied by 10, so 30 becomes 300 in the short field.
            param.pitch = (short)(axis == 0 ? speed * 10 : 0);
            param.yaw = (short)(axis == 1 ? speed * 10 : 0);
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELGimbalSpeedRotation, param);
        }
        /// <summary>
        /// 云台上下左右旋转（角度）
        /// </summary>
        /// <param name="angle">角度范围[-900～+900],单位:0.1度</param>
        public override void SendGimbalAnglePose(int angle, int axis, float duration)
        {
            // Incremental rotation: the angle is multiplied by 10 into the chosen axis, so 45
            // becomes 450, and duration 0.5 s becomes 500 in the time field.
            BRIRERELGimbalAngleRotationParamValue param = new BRIRERELGimbalAngleRotationParamValue();
            param.pitch = (short)(axis == 0 ? angle * 10 : 0);
            param.yaw = (short)(axis == 1 ? angle * 10 : 0);
            param.time = (short)(duration * 1000f);//时间 单位 毫秒
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELGimbalAngleIncrementRotation, param);
        }
        /// <summary>
        /// Absolute rotation relative to the front. Axis 1 drives yaw through the front-yaw action,
        /// and any other axis value drives pitch through the front-pitch action.
        /// </summary>
        public override void SendGimbalAbsoluteAnglePose(int angle, int axis, float duration)
        {
            if (axis == 1)
            {
                BRIRERELGimbalAngleRotationParamValue param = new BRIRERELGimbalAngleRotationParamValue();
                param.pitch = 0;
                param.yaw = (short)(angle * 10);
                param.time = (short)(duration * 1000f);//时间 单位 毫秒
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELGimbalAngleFrontYawRotation, param);
            }
            else
            {
                BRIRERELGimbalAngleRotationParamValue param = new BRIRERELGimbalAngleRotationParamValue();
                param.pitch = (short)(angle * 10);
                param.yaw = 0;
                param.time = (short)(duration * 1000f);//时间 单位 毫秒
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELGimbalAngleFrontPitchRotation, param);
            }
        }
        /// <summary>
        /// 停止云台的移动
        /// </summary>
        public override void SendStopGimbal()
        {
            // Zeroes all three speeds first and then disables speed rotation, the reverse of
            // SendGimbalSpeedPose's order.
            BRIRERELGimbalSpeedRotationParamValue param = new BRIRERELGimbalSpeedRotationParamValue();
            param.roll = 0;
            param.pitch = 0;
            param.yaw = 0;
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELGimbalSpeedRotation, param);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELGimbalSpeedRotationEnabled, new BRIRERELBoolParamValue(false));
        }
        /// <summary>
        /// 发送底盘模式
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="sucessCallBack"></param>
        public override void SendUnderpanControlMode(ControlMode mode, Action sucessCallBack = null)
        {
            // The callback runs only on success; a failed write is silent to the caller.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELMainControllerChassisCarControlMode, (long)mode, result =>
            {
                if (result.Succeeded)
                {
                    if (sucessCallBack != null)
                    {
                        sucessCallBack();
                    }
                }
            });
        }
        /// <summary>
        /// Remembers the mode, which selects the key for later underpan calls, then sends a packed
        /// word with the low flag set and schedules the same word with the flag cleared after 0.3
        /// s.
        /// </summary>
        public override void SendUnderpanMode(UnderpanMode mode)
        {
            underpanMode = mode;
            BRIRERELKeys key = mode == UnderpanMode.UnderpanModeAngularVelocity ? BRIRERELKeys.BRIRERELMainControllerChassisSpeedMode : BRIRERELKeys.BRIRERELMainControllerChassisFollowMode;
            // The fields equal what SendUnderpanMove(0, 0, 0) builds: flag 1, then 35 at bit 2, 35
            // at bit 9 and 3600 at bit 16, so the whole word is 235947661.
            uint value = 1;
            value |= 35 << 2;
            value |= 35 << 9;
            value |= 3600 << 16;
            BRIRERELCommandController.Instance().directSendValue(key, value);
            // The 0.3 s clock calls SendStopUnderpanMode, which uses whatever mode is current when
            // it fires.
            Singleton<ClockMachine>.It.CreateClock(0.3f, new Action(SendStopUnderpanMode));
        }

        /// <summary>
        /// Sends the zero-speed word with the low flag cleared (235947660) on the key chosen by the
        /// current mode.
        /// </summary>
        private void SendStopUnderpanMode()
        {
            BRIRERELKeys key = underpanMode == UnderpanMode.UnderpanModeAngularVelocity ? BRIRERELKeys.BRIRERELMainControllerChassisSpeedMode : BRIRERELKeys.BRIRERELMainControllerChassisFollowMode;
            uint value = 0;
            value |= 35 << 2;
            value |= 35 << 9;
            value |= 3600 << 16;
            BRIRERELCommandController.Instance().directSendValue(key, value);
        }

        /// <summary>
        /// Packs three speeds into one word. Each is multiplied by 10 and truncated, and an offset
        /// is added before the shift (addition binds tighter than &lt;&lt;): 35 for X at bit 2, 35
        /// for Y at bit 9, 3600 for Z at bit 16.
        /// </summary>
        public override void SendUnderpanMove(float speedX, float speedY, float speedZ)
        {
            BRIRERELKeys key = underpanMode == UnderpanMode.UnderpanModeAngularVelocity ? BRIRERELKeys.BRIRERELMainControllerChassisSpeedMode : BRIRERELKeys.BRIRERELMainControllerChassisFollowMode;
            uint value = 1;
            // Example: speedX 1.0 becomes 10, plus 35 gives 45, shifted to 180. speedZ -30 becomes
            // -300, plus 3600 gives 3300, placed from bit 16.
            value |= (uint)((int)(speedX * 10.0f) + 35 << 2);
            value |= (uint)((int)(speedY * 10.0f) + 35 << 9);
            value |= (uint)((int)(speedZ * 10.0f) + 3600 << 16);
            BRIRERELCommandController.Instance().directSendValue(key, value);
        }

        public override void SendUnderpanPosition(float pX, float pY, float pYaw)
        {
            // Position control mode is 1 in angular-velocity mode and 0 otherwise.
            int controlMode = underpanMode != UnderpanMode.UnderpanModeAngularVelocity ? 0 : 1;
            BRIRERELChassisPositionParamValue param = new BRIRERELChassisPositionParamValue();
            param.taskId = (int)BRIRERELTaskType.ChassisPosition;
            param.isCancel = (int)BRIRERELTaskStopType.FINE;
            param.controlMode = controlMode;
            param.positionX = pX;
            param.positionY = pY;
            param.positionYaw = pYaw;
            // Raised before the action is sent; only the task status handler in Start lowers it,
            // when the chassis position task reports anything but running.
            isUnderpanPositionMove = true;
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELMainControllerChassisPosition, param);
        }
        /// <summary>
        /// First sends the zero-speed word with the flag cleared, then cancels an outstanding
        /// position task if one is flagged.
        /// </summary>
        public override void SendUnderpanStop()
        {
            BRIRERELKeys key = underpanMode == UnderpanMode.UnderpanModeAngularVelocity ? BRIRERELKeys.BRIRERELMainControllerChassisSpeedMode : BRIRERELKeys.BRIRERELMainControllerChassisFollowMode;
            uint value = 0;
            value |= 35 << 2;
            value |= 35 << 9;
            value |= 3600 << 16;
            BRIRERELCommandController.Instance().directSendValue(key, value);
            if (isUnderpanPositionMove)
            {
                int controlMode = underpanMode != UnderpanMode.UnderpanModeAngularVelocity ? 0 : 1;
                BRIRERELChassisPositionParamValue param = new BRIRERELChassisPositionParamValue();
                // The cancel carries IMMEDIATE as its stop type and the current control mode.
                param.isCancel = (int)BRIRERELTaskStopType.IMMEDIATE;
                param.controlMode = controlMode;
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELMainControllerChassisPosition, param);
            }
        }
        public override void SendWaterGunFire(int times)
        {
            // The shot count is sent as a long with the fire-with-times action and no callback.
            BRIRERELLongParamValue param = new BRIRERELLongParamValue(times);
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterWaterGunWaterGunFireWithTimes, param);
        }
        /// <summary>
        /// Toggles skill 1200. Whether it launches or stops depends on mIsRunningCustomSkill, which
        /// only the script state push updates, so two quick calls before a push both launch.
        /// </summary>
        public override void SendCustomSkill(System.Action<bool> CallbackAction = null)
        {
            int skill = 1200;
            if (!mIsRunningCustomSkill)
            {
                // Only the launch path reports back; the stop path below sends no callback, so
                // CallbackAction is not invoked when stopping.
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemLaunchMultiPlayerSkill, skill, (result) =>
                {
                    Debuger.LogWarning("SendCustomSkill Call back:" + result.Succeeded);
                    if (CallbackAction != null)
                    {
                        CallbackAction(result.Succeeded);
                    }
                });
            }
            else
            {
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemStopMultiPlayerSkill, skill);
            }
            Debuger.Log("[UC] SendCustomSkill mAppPage[" + mAppPage + "]\tSkill [" + skill + "]");
        }
        public override void StopCustomSkill(System.Action<bool> sucessAction = null)
        {
            int skill = 1200;
            // Always stops, regardless of the running flag, and reports the result when a callback
            // is given.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemStopMultiPlayerSkill, skill, (result) =>
            {
                if (sucessAction != null)
                {
                    sucessAction(result.Succeeded);
                }
            });
            Debuger.Log("[UC] SendStopCustomSkill mAppPage[" + mAppPage + "]\tSkill [" + skill + "]");
        }

        /// <summary>
        /// Key of the script last reported as executing; null at startup and after an Idle push.
        /// </summary>
        string mRunningSkillId;
        public override string GetRunningSkillKey()
        {
            return mRunningSkillId;
        }

        /// <summary>
        /// True only while the last script push reported a custom skill running.
        /// </summary>
        bool mIsRunningCustomSkill;

        public override void SendRunScript(string key, string sign, bool start, System.Action<bool> callback)
        {
            BRIRERELControlScratchParamValue param = new BRIRERELControlScratchParamValue();
            // start chooses between the Start and Stop control types; the guid carries the key and
            // sign is passed through unchanged.
            param.type = start ? BRIRERELControlScratchType.Start : BRIRERELControlScratchType.Stop;
            param.guid = key;
            param.sign = sign;
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemControlScratch, param, (result) =>
            {
                // Guards against a null result as well as a missing callback.
                if (result != null && callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }

        public override void SetRobotState(RobotState robotState)
        {
            // The state enum is sent as a long through the revive action.
            BRIRERELLongParamValue param = new BRIRERELLongParamValue((long)robotState);
            Debug.LogWarning("设置小车状态:" + robotState);
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemRevive, param);
        }
        public override void SendKill()
        {
            // Fire-and-forget kill action with no parameter.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemKill);
        }
        /// <summary>
        /// Turns detection off, then requests the new type, retrying up to three attempts in total.
        /// The callback runs after the first successful attempt, or after the third attempt whether
        /// it succeeded or not.
        /// </summary>
        public override void SendDetectionEnable(BRIRERELDetectionType type, System.Action<bool> callback)
        {
            BRIRERELDetectionEnableParamValue paramValueOff = new BRIRERELDetectionEnableParamValue();
            paramValueOff.type = BRIRERELDetectionType.Off;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELVisionDetectionEnable, paramValueOff, result =>
            {
                Debuger.Log("RealController:-----> SendDetectionEnable：" + paramValueOff.type + ",result:" + result.Succeeded);

                BRIRERELDetectionEnableParamValue paramValue = new BRIRERELDetectionEnableParamValue();
                paramValue.type = type;
                // The new type is requested whatever the outcome of the Off write, since its
                // result is only logged.
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELVisionDetectionEnable, paramValue, result1 =>
                {
                    if (result1.Succeeded)
                    {
                        Debuger.Log("RealController:-----> SendDetectionEnable：第一次" + paramValue.type + ",result:" + result1.Succeeded);
                        if (callback != null)
                        {
                            callback(result.Succeeded);
                        }
                    }
                    else
                    {
                        BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELVisionDetectionEnable, paramValue, result2 =>
                        {
                            if (result2.Succeeded)
                            {
                                Debuger.Log("RealController:-----> SendDetectionEnable：第二次" + paramValue.type + ",result:" + result2.Succeeded);
                                if (callback != null)
                                {
                                    callback(result.Succeeded);
                                }
                            }
                            else
                            {
                                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELVisionDetectionEnable, paramValue, result3 =>
                                {
                                    if (result3.Succeeded)
                                    {
                                        Debuger.Log("RealController:-----> SendDetectionEnable：第三次" + paramValue.type + ",result:" + result3.Succeeded);
                                    }
                                    else
                                    {
                                        Debuger.LogWarning("RealController:-----> SendDetectionEnable：第三次都失败了" + paramValue.type + ",result:" + result3.Succeeded);
                                    }
                                    if (callback != null)
                                    {
                                        callback(result.Succeeded);
                                    }
                                });
                            }
                        });
                    }
                });
            });
        }
        /// <summary>
        /// 计算机视觉自动追随
        /// </summary>
        public override void SendUserConfirmAutoAim(BRIRERELDetectionType type, bool isActive, System.Action<bool> callback)
        {
            // isActive picks the confirm action and false picks the cancel action; the detection
            // type travels as a long in both cases.
            Debuger.LogWarning("-------------->ConfirmFollow : " + type);
            BRIRERELCommandController.Instance().performAction(isActive ? BRIRERELKeys.BRIRERELVisionUserConfirm : BRIRERELKeys.BRIRERELVisionUserCancel, new BRIRERELLongParamValue((long)type), (result) =>
            {
                if (result.Succeeded)
                {
                    Debuger.LogWarning("-------------->VisionUserConfirm : " + type + " Success!");
                }
                else
                {
                    Debuger.LogWarning("-------------->VisionUserConfirm : " + type + " failure!");
                }
                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }

        /// <summary>
        /// 自动追随发点
        /// </summary>
        /// <param name="point"></param>
        public override void SendAutoFollowTracking(Vector2 point, System.Action<bool> callback)
        {
            Debuger.LogWarning("-------------->SendAutoFollowTracking : " + point);
            // A zero width and height turn the point into a rectangle with no size.
            BRIRERELTrackingRectParamValue param = new BRIRERELTrackingRectParamValue();
            param.X = point.x;
            param.Y = point.y;
            param.Width = 0;
            param.Height = 0;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELVisionUserTrackingRect, param, (result) =>
            {
                if (result.Succeeded)
                {
                    Debuger.LogWarning("-------------->SendAutoFollowTracking : " + point + " Success!");
                }
                else
                {
                    Debuger.LogWarning("-------------->SendAutoFollowTracking : " + point + " failure!");
                }
                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }

        /// <summary>
        /// 自动追随设置追随距离
        /// </summary>
        /// <param name="value"></param>
        public override void SendVisionTrackingDistance(float value)
        {
            Debuger.LogWarning("-------------->SendVisionTrackingDistance : " + value);
            // The distance is multiplied by 100 and truncated, so 1.5 becomes 150; the result
            // callback is empty.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELVisionTrackingDistance, new BRIRERELLongParamValue((long)(value * 100)), (result) =>
            {

            });
        }

        /// <summary>
        /// 获取当前工作的设备
        /// </summary>
        /// <returns></returns>
        public override List<BRIRERELRobotDeviceType> GetWorkingDeviceIDList()
        {
            // Returns the cached list object itself when present, so callers share it with the
            // working-device handler; a new empty list is built on each call while nothing is
            // cached.
            if (WorkingDeviceList == null)
            {
                return new List<BRIRERELRobotDeviceType>();
            }
            return WorkingDeviceList;
        }

        /// <summary>
        /// 获取当前工作设备的状态
        /// </summary>
        /// <returns></returns>
        public override Dictionary<BRIRERELRobotDeviceType, List<int>> GetWorkingDeviceState()
        {
            // Built once with one empty list for every BRIRERELRobotDeviceType value; the
            // exception handler in Start relies on that pre-fill when it looks devices up.
            if (mWorkingDeviceState == null)
            {
                mWorkingDeviceState = new Dictionary<BRIRERELRobotDeviceType, List<int>>();
                foreach (BRIRERELRobotDeviceType item in Enum.GetValues(typeof(BRIRERELRobotDeviceType)))
                {
                    mWorkingDeviceState.Add(item, new List<int>());
                }
            }
            return mWorkingDeviceState;
        }

        /// <summary>
        /// 获取当前工作设备的异常列表
        /// </summary>
        /// <returns></returns>
        public override List<int> GetWorkingDeviceMessageList()
        {
            // Created once and then cleared and refilled in place by the exception handler, so
            // holders of the returned list see later pushes.
            if (WorkingDeviceMessageList == null)
            {
                WorkingDeviceMessageList = new List<int>();
            }
            return WorkingDeviceMessageList;
        }

        /// <summary>
        ///拍照
        /// </summary>
        public override void TakePhoto()
        {
            // Reads the camera mode first and switches to photo mode only when needed; the local
            // capture starts only after the mode is confirmed, and a failed read does nothing.
            BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELCameraMode, result =>
            {
                if (result.Succeeded)
                {
                    int b = (int)result.Value.LongValue;
                    if (b != (int)BRIRERELCameraMode.TakePhoto)//"拍照"
                    {
                        BRIRERELLongParamValue param = new BRIRERELLongParamValue((int)BRIRERELCameraMode.TakePhoto);
                        BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraMode, param, result1 =>
                        {
                            if (result1.Succeeded)
                            {
                                BRIRERELControllerManager.Instance().GetLocalAlbumController().StartTakePhoto();
                            }
                        });
                    }
                    else
                    {
                        Debuger.Log("BRIRERELCameraStartShootPhoto");
                        BRIRERELControllerManager.Instance().GetLocalAlbumController().StartTakePhoto();
                    }
                }
            });
        }

        /// <summary>
        /// 开始录像
        /// </summary>
        public override void StartRecordVideo()
        {
            // Local recording starts at once, before the camera mode is checked, so it runs even
            // if the remote start below never happens.
            Debuger.Log("开始录像");
            BRIRERELControllerManager.Instance().GetLocalAlbumController().StartRecording();
            BRIRERELCommandController.Instance().GetValueForKey(BRIRERELKeys.BRIRERELCameraMode, result =>
            {
                if (result.Succeeded)
                {
                    int record = (int)result.Value.LongValue;
                    // When the camera is not in video mode it is switched first, and the remote
                    // start is sent only if that switch succeeds.
                    if (record != (int)BRIRERELCameraMode.RecordVideo)//"录像"
                    {
                        BRIRERELLongParamValue param = new BRIRERELLongParamValue((int)BRIRERELCameraMode.RecordVideo);
                        BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraMode, param, result1 =>
                        {
                            if (result1.Succeeded)
                            {
                                Debuger.Log("BRIRERELCameraStartRecordVideo");
                                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELCameraStartRecordVideo);
                            }
                        });
                    }
                    else
                    {
                        Debuger.Log("BRIRERELCameraStartRecordVideo");
                        BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELCameraStartRecordVideo);
                    }
                }
            });
        }

        /// <summary>
        /// 结束录像
        /// </summary>
        public override void StopRecordVideo()
        {
            Debuger.Log("结束录像");
            // Local recording stops inside the callback whatever the result, keeping the local
            // recording tied to the camera's reply.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELCameraStopRecordVideo, result =>
            {
                Debuger.Log("结束相机录像的回调:" + result);
                BRIRERELControllerManager.Instance().GetLocalAlbumController().StopRecording();
            });
        }
        /// <summary>
        /// 发送编码盘标记
        /// </summary>
        /// <param name="flag">0:无请求,1:开始标记2:结束标记</param>
        public override void SendEscEncodingFlag(int flag)
        {
            // A start request first writes 2 and writes 1 only after that write succeeds, so a new
            // marking always follows an end marker. Flag 2 writes 2 directly, and any other flag
            // sends nothing.
            if (flag == 1)
            {
                BRIRERELLongParamValue param = new BRIRERELLongParamValue(2);
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterMainControllerEscEncodeFlag, param,
                    (result) =>
                    {
                        if (result.Succeeded)
                        {
                            BRIRERELLongParamValue param2 = new BRIRERELLongParamValue(1);
                            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterMainControllerEscEncodeFlag, param2);
                        }
                    });

            }
            else if (flag == 2)
            {
                BRIRERELLongParamValue param = new BRIRERELLongParamValue(2);
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterMainControllerEscEncodeFlag, param);
            }

        }
        /// <summary>
        /// 设置底盘转速
        /// </summary>
        /// <param name="value"></param>
        public override void SendMainControllerWheelSpeed(BRIRERELChassisWheelSpeedParamValue value)
        {
            // Passes the caller's wheel-speed object through unchanged, with no callback.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELMainControllerWheelSpeed, value);
        }

        /// <summary>
        /// 设置视频分辨率
        /// </summary>
        /// <param name="type"></param>
        public override void SendVideoResolution(int type)
        {
            // The format number is written as a long without validation.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraVideoFormat, new BRIRERELLongParamValue(type));
        }

        /// <summary>
        /// 设置视频抗闪烁
        /// </summary>
        /// <param name="type"></param>
        public override void SendAntiFlicker(int type)
        {
            // The anti-flicker number is written as a long without validation.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraAntiFlicker, new BRIRERELLongParamValue(type));
        }
        /// <summary>
        /// 设置音频
        /// </summary>
        /// <param name="value"></param>
        public override void SendAudio(bool value)
        {
            // Writes the sound flag; the push branch and PullValue read it back.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemSoundEnabled, new BRIRERELBoolParamValue(value));
        }
        /// <summary>
        /// 确认固件升级
        /// </summary>
        public override void SendFirmwareUpgrade()
        {

        }
        /// <summary>
        /// 格式化SD卡
        /// </summary>
        public override void SendSDCardFormat()
        {
            Debuger.Log("Format SD Card!");
            // Fire-and-forget format action; progress arrives through the formatting push key.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELCameraFormatSDCard);
        }

        /// <summary>
        /// 发送应用的界面状态
        /// </summary>
        /// <param name="state"></param>
        public override void SendCurrState(BRIRERELAppPage state, BRIRERELAppScene scene)
        {
            // Stores page and scene before sending, so a later reconnect in Start replays the
            // latest values even if this send was lost.
            mAppPage = state;
            mAppScene = scene;
            BRIRERELAppStatusParamValue param = new BRIRERELAppStatusParamValue(BRIRERELAppSupportedDevice.Windows);
            param.currentPage = state;
            param.currentScene = scene;
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemAppStatus, param);
            Debuger.Log("SendCurrState:" + state + " Scene:" + scene);
        }

        /// <summary>
        /// Replays the merged function-enable cache on reconnect; the outcome is only logged.
        /// </summary>
        void SendRobomasterSystemFunctionEnableCache()
        {
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemFunctionEnable, mFunctionEnableCache, (result) =>
            {
                Debuger.Log("[UC] Reset RobomasterSystemFunctionEnable with cache return:" + result.Succeeded + " errorcode:" + result.ErrorCode);
            });
        }

        /// <summary>
        /// Default enum values until SendCurrState runs; the reconnect handler sends whatever is
        /// stored.
        /// </summary>
        BRIRERELAppPage mAppPage;
        BRIRERELAppScene mAppScene;
        public override BRIRERELAppPage GetCurrState()
        {
            return mAppPage;
        }
        /// <summary>
        /// Sends the current page once a second for as long as the coroutine runs, using a
        /// different supported-device value than SendCurrState and no scene.
        /// </summary>
        IEnumerator SendAppStatus()
        {
            while (true)
            {
                BRIRERELAppStatusParamValue param = new BRIRERELAppStatusParamValue(BRIRERELAppSupportedDevice.iPhone);
                param.currentPage = mAppPage;
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemAppStatus, param);
                yield return new WaitForSeconds(1);
            }
        }
        /// <summary>
        /// 系统安全模式
        /// </summary>
        /// <param name="mode"></param>
        public override void SendSystemSafeMode(BRIRERELSystemSafeMode mode)
        {
            BRIRERELLongParamValue param = new BRIRERELLongParamValue((int)mode);
            // Safe mode is written as a long; the success branch of the callback does nothing.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode, param, result =>
            {
                if (result.Succeeded)
                {

                }
            });
        }
        /// <summary>
        /// 机械爪控制
        /// </summary>
        /// <param name="claw">夹爪，-1最大范围没有夹子在里面，+1为最大力度能夹住夹子</param>
        /// <param name="height">上下，-1最低，+1最高</param>
        public override void SendControlClaw(float claw, float height)
        {
            // Both axes map -1..1 to 364..1684 around 1024: claw 0 gives 1024, -1 gives 364 and +1
            // gives 1684, then the value is cast to ushort.
            BRIRERELClawControlParamValue param = new BRIRERELClawControlParamValue();
            param.OpenAndClose = (ushort)(1024 + claw * 660);
            param.UpAndDown = (ushort)(1024 + height * 660);
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterClawCtrl, param);
        }

        /// <summary>
        /// Started once in Start; each frame it lowers GunLockCoundown by the frame time, never
        /// below 0, which SendFire checks.
        /// </summary>
        IEnumerator GunLockCountdown()
        {
            while (true)
            {
                GunLockCoundown = Mathf.Max(GunLockCoundown - Time.deltaTime, 0);
                yield return true;
            }
        }

        /// <summary>
        /// 装甲板进入ID识别
        /// </summary>
        public override void SendArmorEnterResetID()
        {
            // Starts armor ID assignment; progress is pushed on the armor reset status key.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELArmorEnterResetID);
        }

        /// <summary>
        /// 装甲板取消ID识别
        /// </summary>
        public override void SendArmorCancelResetID()
        {
            // Leaves armor ID assignment.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELArmorCancelResetID);
        }

        /// <summary>
        /// 装甲板ID跳过
        /// </summary>
        public override void SendArmorResetIDSkip()
        {
            // Skips the armor ID currently being assigned.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELArmorSkipCurrentID);
        }

        /// <summary>
        /// 发送手柄设置
        /// </summary>
        public override void SendGamePadParameter(BRIRERELKeys key, BRIRERELParamValue paramValue)
        {
            // Writes any key with any parameter value, leaving type checking to the command
            // controller.
            BRIRERELCommandController.Instance().SetValueForKey(key, paramValue);
        }

        /// <summary>
        /// Parses a comma list into ints and writes it as the game config list. The last element is
        /// dropped: "1,2,3," yields 1, 2, 3, while "1,2,3" yields only 1 and 2.
        /// </summary>
        public override void SendJudgeConfiguration(string value, Action<bool> callback)
        {
            Debuger.Log("[UC] SendJudgeConfiguration");
            string[] values = value.Split(',');
            List<int> list = new List<int>();
            for (int i = 0; i < values.Length - 1; i++)
            {
                // int.Parse throws on a non-numeric element, which aborts the send.
                list.Add(int.Parse(values[i]));
            }
            BRIRERELListParamValue param = new BRIRERELListParamValue();
            param.list = list;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemGameConfigList, param, (result) =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[RC] Send ConfigList Success");
                }
                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }

        /// <summary>
        /// Same parsing as SendJudgeConfiguration, including dropping the last element, but written
        /// to the car-and-skill key and logging each element.
        /// </summary>
        public override void SendBattleInfo(string value, Action<bool> callback)
        {
            Debuger.Log("[UC] SendBattleInfo");

            string[] values = value.Split(',');
            List<int> list = new List<int>();

            for (int i = 0; i < values.Length - 1; i++)
            {
                Debuger.Log("[UC] " + values[i]);
                list.Add(int.Parse(values[i]));
            }
            BRIRERELListParamValue param = new BRIRERELListParamValue();
            param.list = list;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemCarAndSkillID, param, result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] Send SendBattleInfo Success");
                }
                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }

        /// <summary>
        /// Maps a -1..1 sight position to the device's 0..10000 range and writes it as both the
        /// zoomed-in and zoomed-out positions.
        /// </summary>
        public override void SendSightRect(Vector2 value)
        {
            Debuger.LogWarning("[UC] Send SightRect : " + value);
            // For example 0.5 becomes 0.75, which is stored as 7500; the push branch maps 7500
            // back to 0.5.
            value = (value + Vector2.one) * 0.5f;
            BRIRERELSightBeadPositionParamValue newParam = new BRIRERELSightBeadPositionParamValue();
            newParam.zoomInSightBeadPositionX = (int)(value.x * 10000);
            newParam.zoomInSightBeadPositionY = (int)(value.y * 10000);
            newParam.zoomOutSightBeadPositionX = (int)(value.x * 10000);
            newParam.zoomOutSightBeadPositionY = (int)(value.y * 10000);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemSightBeadPosition, newParam, result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] Send Sight Rect Success");
                }
            });
        }

        public override void SendDeviceSpeakerLanguage(BRIRERELLanguageType value)
        {
            // The app's language value is converted to the robot's numbering before it is written.
            value = Languages.AppLanguageType2RobotLanguageType(value);
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerLanguage, new BRIRERELLongParamValue((long)value), result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] SendDeviceSpeakerLanguage Success");
                }
            });
        }

        public override void SendDeviceSpeakerVolumn(long value)
        {
            // Volume is passed through unchanged; success is only logged.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerVolumn, new BRIRERELLongParamValue(value), result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] SendDeviceSpeakerVolumn Success");
                }
            });
        }

        public override void SendSystemChassisSpeedLevel(long value)
        {
            // The speed level is passed through unchanged.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel, new BRIRERELLongParamValue(value), result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] SendSystemChassisSpeedLevel Success");
                }
            });
        }

        public override void SendSystemChassisParam(BRIRERELKeys key, float value)
        {
            // Writes any chassis key with a float parameter and logs both success and failure.
            BRIRERELCommandController.Instance().SetValueForKey(key, new BRIRERELFloatParamValue(value), result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] SendSystemChassisParam Success");
                }
                else
                {
                    Debuger.Log("[UC] SendSystemChassisParam Error");

                }
            });
        }

        public override void SendAutoBackWhenDisconnect(bool value)
        {
            // The return-on-disconnect flag is written and success is logged.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, new BRIRERELBoolParamValue(value), result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] BRIRERELRobomasterSystemReturnEnabled Success");
                }
            });
        }

        public override void SendAcceleratorInfo(float x, float y, float z)
        {
            // Phone accelerometer axes are sent unchanged with no callback; the robot requests
            // them through the accelerator subscription key.
            BRIRERELMobileAcceleratorInfoParamValue param = new BRIRERELMobileAcceleratorInfoParamValue();
            param.X = x;
            param.Y = y;
            param.Z = z;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemMobileAccelerInfo, param);
        }

        public override void SendGyroRotationRate(float x, float y, float z)
        {
            // Phone gyro rotation rate is sent unchanged with no callback.
            BRIRERELMobileGyroRotationRateParamValue param = new BRIRERELMobileGyroRotationRateParamValue();
            param.X = x;
            param.Y = y;
            param.Z = z;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemMobileGyroRotationRateInfo, param);
        }

        public override void SendGyroAttitudeAngle(float x, float y, float z)
        {
            // Phone attitude angles are sent unchanged with no callback.
            BRIRERELMobileGyroAttitudeAngleParamValue param = new BRIRERELMobileGyroAttitudeAngleParamValue();
            param.X = x;
            param.Y = y;
            param.Z = z;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemMobileGyroAttitudeAngleInfo, param);
        }

        public override void EnableAccelerometerInfoPush(bool enable)
        {
            // Toggles the accelerometer subscription; AddListener's branch for this key forwards
            // the robot's echo of it.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableAcceleratorSubscribe, new BRIRERELBoolParamValue(enable));

        }

        public override void EnableGyroAttitudeAnglePush(bool enable)
        {
            // Toggles the gyro attitude subscription.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe, new BRIRERELBoolParamValue(enable));

        }

        public override void EnableGyroRotationRatePush(bool enable)
        {
            // Toggles the gyro rotation-rate subscription.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe, new BRIRERELBoolParamValue(enable));
        }

        public override void SendRobomasterSystemBarrelCoolDown()
        {
            // Requests a barrel cooldown; only success is logged.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemBarrelCoolDown, result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] Send RobomasterSystemBarrelCoolDown Success");
                }
            });
        }

        public override void RobomasterSystemResetBarrelOverheat()
        {
            // Clears barrel overheat; only success is logged.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemResetBarrelOverheat, result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] Send RobomasterSystemResetBarrelOverheat Success");
                }
            });
        }

        /// <summary>
        /// Starts gimbal calibration and reports true to the callback whenever the action
        /// completes, with the real result only logged; progress arrives on the calibration keys.
        /// </summary>
        public override void StartGimbalAutoCalibrate(Action<bool> callback)
        {
            Debuger.Log("开始云台校准");
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELGimbalAutoCalibrate, (result) =>
            {
                Debuger.Log("[UC] StartGimbalAutoCalibrate return:" + result.Succeeded + " errorcode:" + result.ErrorCode);
                // Same target check as PullValue: no call for a missing target or one that prints
                // as "null".
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback.Invoke(true);
                }
            });
        }

        public override void StartMainControllerIMUCalibrate(Action<bool> callback)
        {
            Debuger.Log("开始底盘校准");
            // Starts the main controller IMU calibration; unlike the gimbal variant, the callback
            // receives the actual result.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterMainControllerStartIMUCalibration, (result) =>
            {
                Debuger.Log("[UC] StartMainControllerIMUCalibrate return");
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback.Invoke(result.Succeeded);
                }
            });
        }
        public override void StopMainControllerIMUCalibrate(Action<bool> callback)
        {
            Debuger.Log("停止底盘校准");
            // Stops IMU calibration and passes the actual result to a live callback.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterMainControllerStopIMUCalibration, (result) =>
            {
                Debuger.Log("[UC] StopMainControllerIMUCalibrate return:" + result.Succeeded + " errorcode:" + result.ErrorCode);
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback.Invoke(result.Succeeded);
                }
            });
        }

        #region 能力屏蔽接口

        /// <summary>
        /// Merges every entry into the cache before sending, so the next reconnect replays the
        /// union of all calls, with later values for the same id winning.
        /// </summary>
        public override void SendRobomasterSystemFunctionEnable(BRIRERELFunctionEnableParamValue pFunctionEnableParam)
        {
            foreach (var item in pFunctionEnableParam.list)
            {
                mFunctionEnableCache.SetFunctionEnable(item.id, item.enable);
            }
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemFunctionEnable, pFunctionEnableParam, (result) =>
            {
                Debuger.Log("[UC] SendRobomasterSystemFunctionEnable return:" + result.Succeeded + " errorcode:" + result.ErrorCode);
            });
        }

        #endregion
        public override void SendRobotShutdown(Action<bool> callback)
        {
            // The battery shutdown action is sent and the result passed to the callback when one
            // is given.
            BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterBatteryShutdown, (result) =>
            {
                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }
        /// <summary>
        /// Writes the enable flag with the time in both branches; the branches differ only in the
        /// flag, and time defaults to 300.
        /// </summary>
        public override void SetLowPowerConsumption(bool isOn, int time = 300, Action<bool> callback = null)
        {
            if (isOn == true)
            {
                BRIRERELLowPowerConsumptionParamValue param = new BRIRERELLowPowerConsumptionParamValue();
                param.enable = true;
                param.time = time;
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, param, result =>
                {
                    if (callback != null)
                    {
                        callback(result.Succeeded);
                    }
                });
            }
            else
            {
                BRIRERELLowPowerConsumptionParamValue param = new BRIRERELLowPowerConsumptionParamValue();
                param.enable = false;
                param.time = time;
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, param, result =>
                {
                    if (callback != null)
                    {
                        callback(result.Succeeded);
                    }
                });
            }
        }

        /// <summary>
        /// Picks the enter or exit action by flag and reports the result to an optional callback.
        /// </summary>
        public override void SetLowPowerConsumptionEnterOrExit(bool isEnter, Action<bool> callback = null)
        {
            if (isEnter == true)
            {
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemEnterLowPowerConsumption, result =>
                {
                    if (callback != null)
                    {
                        callback(result.Succeeded);
                    }
                });
            }
            else
            {
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemExitLowPowerConsumption, result =>
                {
                    if (callback != null)
                    {
                        callback(result.Succeeded);
                    }
                });
            }

        }

        public override void SendwifiChannelSelectionMode(BRIRERELWiFiChannelSelectionMode mode)
        {
            // The mode enum is sent as a long; SNR and channel pushes report its effect.
            long param = (long)mode;
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, new BRIRERELLongParamValue(param), result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] BRIRERELWiFiLinkChannelSelectionMode Success");
                }
            });
        }

        public override void SendWiFiLinkSNRPushEnabled(bool value)
        {
            // Turns SNR pushes on or off; the SNR branch of AddListener forwards them.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkSNRPushEnabled, new BRIRERELBoolParamValue(value), result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] BRIRERELWiFiLinkSNRPushEnabled Success");
                }
            });
        }

        public override void SendWiFiLinkCurrentChannelNumber(long value)
        {
            // Requests a specific channel number; success is only logged.
            BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, new BRIRERELLongParamValue(value), result =>
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] BRIRERELWiFiLinkCurrentChannelNumber Success");
                }
            });
        }
    }
}
