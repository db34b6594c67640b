/*
 * Sets up the lab's first-person view panel. An FPVExpand event switches it between a collapsed
 * state and an expanded state, which shows the joystick, fire panel and reticle, unlocks the gun
 * and turns on multitouch. It talks to the robot through an IControl picked once in Awake, Real or
 * UnReal by GlobeValue.IsSimulator. The connection listener stays from Awake to OnDestroy, and the
 * other listeners run from OnEnable to OnDisable. On connect it sends the LAB configuration table,
 * and it passes the gun fire frequency on as a RobotFire event.
 */
using Module.LAB.Virtual;
using Base.TOOL;
using Base.CONTROL;
using COMMON;
using UnityEngine;
using System.Collections.Generic;
using BRIREREL;

namespace Module.LAB.View
{
    public class LABFPVPanel : MonoBehaviour
    {
        private Transform _JoystickPanel;
        private GameObject _reticle;
        private Transform _firePanel;
        private IControl mController;

        /// <summary>
        /// The controller's GunLock as read in OnEnable. OnDisable writes it back, which undoes the
        /// lock changes made by expanding and collapsing.
        /// </summary>
        bool gunLock;

        bool IsConnect;

        /// <summary>
        /// The Input.multiTouchEnabled value from before the latest expand, put back on collapse.
        /// It is false if no expand came first.
        /// </summary>
        bool multiTouchEnabledValue;

        bool isRuningBlock;

        bool isFPVExpand;
        bool isWebPageExpand;


        #region Unity
        void Awake()
        {
            mController = ControllerFactory.GetControl(
                GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            _JoystickPanel = transform.Find("JoystickPanel");
            _firePanel = transform.Find("FirePanel");
            _JoystickPanel.gameObject.SetActive(false);
            _reticle = transform.Find("ReticlePanel/Reticle").gameObject;
            _firePanel.gameObject.SetActive(false);

            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);

            // Runs the connection handler once with the current status, so a robot that is already
            // connected gets the configuration table without waiting for a change event.
            OnRobotIsConnect(new object[] { mController.IsConnect() });
        }

        void Start()
        {
            // The reticle stays hidden until an FPV expand shows it.
            _reticle.SetActive(false);
        }

        void OnEnable()
        {
            EventMachine.Register(LABEventID.ModuleFPVExpand, OnModuleFPVExpand);
            EventMachine.Register(LABEventID.ModuleWebPageExpand, OnModuleWebPageExpand);

            EventMachine.Register(CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            EventMachine.Register(CommonEventID.Event_GamePadC2, OnGamePadC2);
            EventMachine.Register(CommonEventID.Event_GamePadFn, OnGamePadFn);

            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, OnIsScratchRunning, this);

            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, OnGunFire, this);

            gunLock = mController.GunLock;
        }



        void OnDisable()
        {
            EventMachine.Unregister(LABEventID.ModuleFPVExpand, OnModuleFPVExpand);
            EventMachine.Unregister(LABEventID.ModuleWebPageExpand, OnModuleWebPageExpand);

            EventMachine.Unregister(CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            EventMachine.Unregister(CommonEventID.Event_GamePadC2, OnGamePadC2);
            EventMachine.Unregister(CommonEventID.Event_GamePadFn, OnGamePadFn);

            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, OnIsScratchRunning, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, OnGunFire, this);

            mController.GunLock = gunLock;
            // Collapsing sends toasts to the lab's page; away from the panel they show in the toast view.
            Toast.ToastAction = null;
        }

        void OnDestroy()
        {
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);
        }


        #endregion

        private void OnRobotControl(params object[] args)
        {
            // Expected args: [0] fire flag, [1]–[4] four floats for the pose, [5] and [6] two
            // booleans. The two trailing pose arguments are always 0.
            mController.SendPose((float)args[1], (float)args[2], (float)args[3], (float)args[4],
                (bool)args[5], (bool)args[6], 0, 0);
            bool isFire = (bool)args[0];
            // The fire flag is sent as a count of 1 or 0.
            mController.SendFire(isFire ? 1 : 0, 0);
        }


        /// <summary>
        /// 当 机器人连接状态改变时
        /// </summary>
        /// <param name="args"></param>
        private void OnRobotIsConnect(params object[] args)
        {
            bool isConnect = (bool)args[0];

            if (isConnect)
            {
                // On each connect the LAB configuration table is sent and the callback only logs
                // success or failure. A disconnect just clears IsConnect.
                mController.SendJudgeConfiguration(COMMON.ConfigurationManager.GetConfigurationTable(COMMON.ConfigurationType.LAB), isTrue =>
                {
                    if (isTrue)
                    {
                        Debug.Log("labfpvpanel----->：下发LAB配置表成功");
                    }
                    else
                    {
                        Debug.LogError("labfpvpanel----->：下发LAB配置表失败");
                    }
                });
            }
            IsConnect = isConnect;
        }

        private void OnGunFire(params object[] args)
        {
            // args[0] must be an int and is passed on unchanged as the fire event's payload.
            EventMachine.SendEvent(CommonEventID.Event_RobotFire, (int)args[0]);
        }

        private void OnModuleFPVExpand(params object[] args)
        {
            isFPVExpand = (bool)args[0];
            if (isFPVExpand)
            {
                // The current multitouch setting is saved before multitouch is forced on, so the
                // collapse branch can restore it.
                multiTouchEnabledValue = Input.multiTouchEnabled;
                Input.multiTouchEnabled = true;
                // While expanded, toasts have no action set. On collapse they go to the
                // VirtualControlManager's WebToast.
                Toast.ToastAction = null;
                mController.GunLock = false;
                _JoystickPanel.gameObject.SetActive(true);
                _firePanel.gameObject.SetActive(true);
                _reticle.SetActive(true);
                EventMachine.SendEvent(CommonEventID.Event_RobotEnterFPV, true);

                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("type", "lab_fpv_expand");
                // An analytics event is sent on expand only, and collapsing is not reported.
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_lab_function_usage", param);
            }
            else
            {
                Input.multiTouchEnabled = multiTouchEnabledValue;
                Toast.ToastAction = U3DSingleton<VirtualControlManager>.Instance.WebToast;
                // Collapsing always locks the gun, whatever the lock was before the expand.
                // OnDisable later restores the value saved in OnEnable.
                mController.GunLock = true;
                _JoystickPanel.gameObject.SetActive(false);
                _firePanel.gameObject.SetActive(false);
                _reticle.SetActive(false);

                EventMachine.SendEvent(CommonEventID.Event_RobotEnterFPV, false);
            }
        }

        private void OnModuleWebPageExpand(params object[] args)
        {
            isWebPageExpand = (bool)args[0];
        }

        /// <summary>
        /// 判断是否处于运行状态
        /// </summary>
        /// <param name="args"></param>
        private void OnIsScratchRunning(params object[] args)
        {
            // args[0] must be a BRIRERELScratchState, or the cast throws.
            BRIRERELScratchState state = (BRIRERELScratchState)args[0];
            // Any scratch state other than Idle counts as running.
            if(state == BRIRERELScratchState.Idle)
            {
                isRuningBlock = false;
            }
            else
            {
                isRuningBlock = true;
            }
        }

        private void OnGamePadMouseRightButton(params object[] args)
        {
            Debug.Log("OnGamePadMouseRightButton");
        }
        private void OnGamePadC1(params object[] args)
        {
            Debug.Log("OnGamePadC1");
        }
        private void OnGamePadC2(params object[] args)
        {
            Debug.Log("OnGamePadC2");

        }
        private void OnGamePadFn(params object[] args)
        {
            Debug.Log("OnGamePadFn");
        }
    }
}
