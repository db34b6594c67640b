/*
 * Turns controller reports about the gamepad, its mouse and keyboard, and the robot battery into
 * status popups, and republishes gamepad button presses as EventMachine events. Each connection
 * handler reacts only to a change of its stored flag and routes the result through
 * OpenGamePadStatusView, which shows at most one popup at a time. While a popup is open, or during
 * the first 4 seconds after start, a new status is held instead of shown. Gamepad battery warnings
 * go into a FIFO list, and every other status goes into a single slot where the latest wins. The
 * slot is replayed when the 4-second clock fires and after each close, the list is drained one
 * entry per close, and start must run before stop because only start assigns mController.
 */
using System;
using System.Collections.Generic;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using LOGIC;
using UnityEngine;

namespace Module.GamePadStatus.System
{
    /// <summary>
    /// 遥控器状态栏相关
    /// </summary>
    public class SystemGamePadStatus : ISystem
    {
        protected IControl mController;
        /// <summary>
        /// Set when Event_UIView_Open for MT_GamePadStatus is seen and cleared 0.2 s after the view
        /// reports its close, so it marks that a popup is on screen.
        /// </summary>
        private bool mIsOpenGamePadStatusView;
        /// <summary>
        /// Stays false for 4 s after start; until then every status is held instead of shown.
        /// </summary>
        private bool mAppInit = false;

        /// <summary>
        /// The status last shown; a pending status equal to it is dropped when the popup closes.
        /// </summary>
        private GamePadStatusType mCurrentStatus = GamePadStatusType.None;
        /// <summary>
        /// Single pending slot: a later non-battery status overwrites an earlier one that was never
        /// shown.
        /// </summary>
        private GamePadStatusType mNextStatus = GamePadStatusType.None;
        /// <summary>
        /// Pending gamepad low-battery popups, kept in arrival order; repeats are kept.
        /// </summary>
        private List<GamePadStatusType> mLowBatteryStatusList = new List<GamePadStatusType>();

        private bool mGamePadConnect = false;
        private bool mGamePadMouseConnect = false;
        private bool mGamePadKeyboardConnect = false;
        /// <summary>
        /// One-shot guards for the two robot battery popups, re-armed only when the robot reports a
        /// disconnect.
        /// </summary>
        private bool mDeviceLowBatteryTips = false;
        private bool mDeviceLowestBatteryTips = false;

        public void start()
        {
            // The simulator flag picks the controller implementation. Every listener below is
            // attached to it with this as owner, and stop removes the same set.
            var mode = GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real;
            mController = ControllerFactory.GetControl(mode);
            
            /// 遥控器连接 
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, OnGamePadConnect, this);
            /// 遥控器鼠标连接 
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadHasMouse, OnGamePadMouseConnect, this);
            /// 遥控器键盘连接  
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadHasKeyboard, OnGamePadKeyboardConnect, this);
            /// 遥控器电池低电量  
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryWarning, OnGamePadBatteryWarning, this);
            /// 遥控器发现摇杆没有矫正  
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadNoCalibrate	, OnGamePadNoCalibrate, this);
            /// 遥控器发现摇杆没有在中间位置发现摇杆没有在中间位置    
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadNotAtMiddle	, OnGamePadNotAtMiddle, this);
            ///  遥控器电池电量  
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent	, OnGamePadBatteryPercent, this);
            ///  机器人电池电量  
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent	, OnDeviceLowBatteryWarning, this);
            /// 机器人连接状态
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnDeviceConnection, this);
            /// 遥控器和机器人通信异常状态码
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemExceptions, OnRobomasterSystemExceptions, this);

            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadMouseRightButton, OnGamePadMouseRightButton, this);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadMouseLeftButton, OnGamePadMouseLeftButton, this);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadC1, OnGamePadC1, this);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadC2, OnGamePadC2, this);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadFire, OnGamePadFire, this);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadFn, OnGamePadFn, this);


            // Event_UIView_Open is the event that OpenGamePadStatusView sends, so listening to it
            // is how mIsOpenGamePadStatusView becomes true.
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnOpenGamePadStatusView);
            EventMachine.Register(GamePadEventID.Event_CloseAnimFinish, OnGamePadStatusViewFinish);

            // After 4 s the app counts as ready and the pending slot, if any, is shown; queued
            // low-battery entries wait for the next close.
            Singleton<ClockMachine>.It.CreateClock(4, () =>
            {
                mAppInit = true;
                if (mNextStatus != GamePadStatusType.None)
                {
                    OpenGamePadStatusView(mNextStatus);
                    mNextStatus = GamePadStatusType.None;
                }
            });
        }

        public void update()
        {
        }

        public void stop()
        {
            // Only the low-battery list is cleared; the pending slot and the connection flags keep
            // their values.
            mLowBatteryStatusList.Clear();
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection, OnGamePadConnect, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadHasMouse, OnGamePadMouseConnect, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadHasKeyboard, OnGamePadKeyboardConnect, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryWarning, OnGamePadBatteryWarning, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadNoCalibrate	, OnGamePadNoCalibrate, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadNotAtMiddle	, OnGamePadNotAtMiddle, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent	, OnGamePadBatteryPercent, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent	, OnDeviceLowBatteryWarning, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnDeviceConnection, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemExceptions, OnRobomasterSystemExceptions, this);

            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadMouseRightButton, OnGamePadMouseRightButton, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadMouseLeftButton, OnGamePadMouseLeftButton, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadC1, OnGamePadC1, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadC2, OnGamePadC2, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadFire, OnGamePadFire, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadFn, OnGamePadFn, this);
            
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnOpenGamePadStatusView);
            EventMachine.Unregister(GamePadEventID.Event_CloseAnimFinish, OnGamePadStatusViewFinish);
        }

        /// <summary>
        /// Runs when the view signals its close, and after 0.2 s it frees the popup and picks what
        /// to show next. The pending slot comes first, unless it equals the status just shown; then
        /// it is discarded and nothing is shown this round. With no pending slot, the oldest
        /// low-battery entry is shown. Example: the gamepad reconnects while a Disconnected popup
        /// is open, so the slot holds Connected, which differs from Disconnected, and Connected is
        /// shown.
        /// </summary>
        void OnGamePadStatusViewFinish(params object[] args)
        {
            Debug.Log("OnGamePadStatusViewFinish");
            Singleton<ClockMachine>.It.CreateClock(0.2f, () => {
                mIsOpenGamePadStatusView = false;
                if (mNextStatus != GamePadStatusType.None)
                {
                    if (mNextStatus == mCurrentStatus)
                    {
                        mNextStatus = GamePadStatusType.None;
                        return;
                    }
                    OpenGamePadStatusView(mNextStatus);
                    mNextStatus = GamePadStatusType.None;
                }
                else if (mLowBatteryStatusList.Count > 0) {
                    GamePadStatusType nextType = mLowBatteryStatusList[0];
                    mLowBatteryStatusList.RemoveAt(0);
                    OpenGamePadStatusView(nextType);
                }
            });
        }

        private void OnGamePadConnect(params object[] args)
        {
            Debug.Log("OnGamePadConnect:" + args[0]);
            // While the firmware controller reports a gamepad upgrade, connection changes are
            // ignored and mGamePadConnect is not updated. The first report after the upgrade is
            // therefore compared with the value from before it.
            if (BRIRERELControllerManager.Instance().GetFirmwareController().mGamePadIsUpgrading)
            {
                return;
            }
            var status = (bool)args[0];
            // mGamePadConnect starts false, so an initial disconnected report shows nothing; only
            // a change opens a popup.
            if (mGamePadConnect != status)
            {
                mGamePadConnect = status;
                if (status)
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadConnected);
                }
                else
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadDisConnected);
                }
            }
        }

        private void OnGamePadMouseConnect(params object[] args)
        {
            Debug.Log("OnGamePadMouseConnect:" + args[0]);
            var status = (bool)args[0];
            // Uses the same change-only rule as the gamepad connection, also starting from false.
            if (mGamePadMouseConnect != status)
            {
                mGamePadMouseConnect = status;
                if (status)
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadMouseConnected);
                }
                else
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadMouseDisConnected);
                }
            }
        }

        private void OnGamePadKeyboardConnect(params object[] args)
        {
            Debug.Log("OnGamePadKeyboardConnect:" + args[0]);
            var status = (bool)args[0];
            if (mGamePadKeyboardConnect != status)
            {
                mGamePadKeyboardConnect = status;
                if (status)
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadKeybordConnected);
                }
                else
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadKeybordDisConnected);
                }
            }
        }

        private void OnGamePadBatteryWarning(params object[] args)
        {
            Debug.Log("OnGamePadBatteryWarning:");
            // There is no guard here: every warning opens or queues a popup, so repeated warnings
            // while a popup is open queue repeated entries.
            OpenGamePadStatusView(GamePadStatusType.GamePadLowBattery);
        }

        /// <summary>
        /// Threshold in percent: a robot battery report of 19 triggers the popup, while 20 does
        /// not.
        /// </summary>
        const int MIN_BATTERY_PERCENT = 20;

        private void OnDeviceLowBatteryWarning(params object[] args)
        {
            // args[0] must be a boxed int. After the first popup, the flag blocks further ones
            // until OnDeviceConnection sees a disconnect.
            if (!mDeviceLowBatteryTips && ((int)args[0]) < MIN_BATTERY_PERCENT)
            {
                mDeviceLowBatteryTips = true;
                Debug.Log("OnDeviceLowBatteryWarning:");
                OpenGamePadStatusView(GamePadStatusType.DevicesLowBattery);
            }
        }

        private void OnRobomasterSystemExceptions(params object[] args)
        {
            // The payload is a list of exception codes; only ME_PC_Low_Voltage is acted on, and
            // only once per connection.
            var exceptions = (List<int>)args[0];
            if(exceptions.Contains((int)MARSExceptionEnum.ME_PC_Low_Voltage) && !mDeviceLowestBatteryTips)
            {
                mDeviceLowestBatteryTips = true;
                Debug.Log("OnDeviceLowestBatteryWarning:");
                OpenGamePadStatusView(GamePadStatusType.DevicesLowestBattery);
            }
        }

        private void OnDeviceConnection(params object[] args)
        {
            // Only a disconnect re-arms the two battery popups; a connect report leaves them as
            // they are.
            if (!(bool)args[0])
            {
                mDeviceLowBatteryTips = false;
                mDeviceLowestBatteryTips = false;
            }
        }
        //摇杆没有校准
        private void OnGamePadNoCalibrate(params object[] args)
        {
        }
        //摇杆不在中间位置
        private void OnGamePadNotAtMiddle(params object[] args)
        {
        }

        private void OnGamePadBatteryPercent(params object[] args)
        {
        }

        private void OnGamePadMouseRightButton(params object[] arg)
        {
            Debug.Log("OnGamePadMouseRightButton");
            SendGamePadEvent(GamePadButtonType.GamePadMouseRightButton, arg);
        }

        private void OnGamePadMouseLeftButton(params object[] arg)
        {
            Debug.Log("OnGamePadMouseLeftButton");
            SendGamePadEvent(GamePadButtonType.GamePadMouseLeftButton, arg);
        }

        private void OnGamePadC1(params object[] arg)
        {
            Debug.Log("OnGamePadC1");
            SendGamePadEvent(GamePadButtonType.GamePadC1, arg);
        }

        private void OnGamePadC2(params object[] arg)
        {
            SendGamePadEvent(GamePadButtonType.GamePadC2, arg);
            Debug.Log("OnGamePadC2");
        }

        private void OnGamePadFire(params object[] arg)
        {
            Debug.Log("OnGamePadFire");
            SendGamePadEvent(GamePadButtonType.GamePadFire, arg);

        }

        private void OnGamePadFn(params object[] arg)
        {
            Debug.Log("OnGamePadFn");
            SendGamePadEvent(GamePadButtonType.GamePadFn, arg);
        }

        private void OnOpenGamePadStatusView(params object[] args)
        {
            // Any other module opening leaves the flag untouched.
            if (((ModuleType)args[0]) == ModuleType.MT_GamePadStatus)
            {
                mIsOpenGamePadStatusView = true;
            }
        }

        private void OpenGamePadStatusView(GamePadStatusType pType)
        {
            // Shows the status only when no popup is open and the 4 s start delay has passed. It
            // then records the status as current, asks for the view to open and sends the status
            // type for the view to display.
            if (!mIsOpenGamePadStatusView && mAppInit)
            {
                mCurrentStatus = pType;
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_GamePadStatus);
                EventMachine.SendEvent(GamePadEventID.Event_UIOpenStatusType, pType);
            }
            else
            {
                // Otherwise, gamepad low-battery warnings queue in the list and every other type
                // replaces the single slot. For example, MouseConnected then KeybordConnected
                // while a popup is open leaves only KeybordConnected pending.
                if (pType == GamePadStatusType.GamePadLowBattery)
                {
                    mLowBatteryStatusList.Add(pType);
                }
                else
                {
                    mNextStatus = pType;
                }
            }
        }

        /// <summary>
        /// Maps each button type to its CommonEventID and forwards the listener's arguments; a type
        /// with no case throws ArgumentOutOfRangeException.
        /// </summary>
        private void SendGamePadEvent(GamePadButtonType buttonType, params object[] arg)
        {
            switch (buttonType)
            {
                case GamePadButtonType.GamePadMouseRightButton:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadMouseRightButton, arg);
                    break;
                case GamePadButtonType.GamePadMouseLeftButton:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadMouseLeftButton, arg);
                    break;
                case GamePadButtonType.GamePadC1:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadC1, arg);
                    break;
                case GamePadButtonType.GamePadC2:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadC2, arg);
                    break;
                case GamePadButtonType.GamePadFire:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadFire, arg);
                    break;
                case GamePadButtonType.GamePadFn:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadFn, arg);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("buttonType", buttonType, null);
            }
        }
    }
}
