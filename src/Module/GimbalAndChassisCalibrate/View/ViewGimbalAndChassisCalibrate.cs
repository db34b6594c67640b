/*
 * Runs a Unity screen that guides the user through calibrating the robot chassis IMU on several
 * sides and then through gimbal auto-calibration, using the IControl chosen for a real or
 * simulated connection. StartGimbalChassisCalibrate asks the robot to start chassis calibration.
 * When that succeeds, one status pull decides whether to register the chassis and gimbal
 * listeners, and from then on robot callbacks drive the flow. Those callbacks share the chassis
 * and gimbal ECalibrateStatus fields, the per-side completion dictionary and the current IMU side,
 * and they swap between the Start, Waitting and Calibratting panels while a blinking side
 * indicator marks the side to work on. Once the chassis reports FINISH on the horizontal side,
 * gimbal calibration starts after a two-second delay and is watched by a timeout coroutine. Every
 * end result shows a prompt whose button closes the view through EventMachine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineEx;

namespace Module.GimbalAndChassisCalibrate.View
{
    using InfoShow = COMMON.InfoShow;

    public class ViewGimbalAndChassisCalibrate : MonoBehaviour
    {
        /// <summary>
        /// Control back end, picked in Awake by GlobeValue.IsSimulator; every request and listener
        /// in this view goes through it.
        /// </summary>
        private IControl mControl;
        /// <summary>
        /// Completion flag for each ECalibrateStepType. Awake seeds every enum value with false, so
        /// later direct indexing never hits a missing key, and CaculateCalibrateSideStatus
        /// overwrites all entries from the robot's finish flag.
        /// </summary>
        private Dictionary<ECalibrateStepType, bool> mCalibrateStateDic = new Dictionary<ECalibrateStepType, bool>();

        /// <summary>
        /// Step counter behind the two-part step bar. Writing it refreshes the car side indicators
        /// and sets the highlights: values up to 5 light only step1, and anything above, such as
        /// the 6 set when the gimbal starts, lights both.
        /// </summary>
        private int CalibrateStepNum
        {
            set
            {
                // Unity's overloaded null check is true once the component is destroyed, so late
                // robot callbacks that arrive after the view closed leave it alone instead of
                // touching destroyed transforms.
                if (this == null || gameObject == null)
                {
                    return;
                }

                mCalibrateStepNum = value;
                ShowCarSideStatus();

                var step1 = transform.Find("step/step1");
                var step2 = transform.Find("step/step2");

                if (mCalibrateStepNum <= 5)
                {
                    step1.Find("HighLightImage").SetActive(true);
                    step2.Find("HighLightImage").SetActive(false);
                }
                else
                {
                    step1.Find("HighLightImage").SetActive(true);
                    step2.Find("HighLightImage").SetActive(true);
                }
            }
            get => mCalibrateStepNum;
        }

        /// <summary>
        /// Latest gimbal progress, kept so that Calibratting can restore the gimbal slider when it
        /// shows that panel again.
        /// </summary>
        private int mGimbalCalibrateProgress;
        private bool mStartingCalibrate; //是否正在校准
        private int mCalibrateStepNum;
        private ECalibrateStatus mChassisCalibrateStatus; //底盘校准状态
        private ECalibrateStatus mGimbalCalibrateStatus; //云台校准状态

        /// <summary>
        /// Message IDs reported to the message center as a blacklist; the two seed entries are
        /// joined in Awake by two generated ranges.
        /// </summary>
        private List<int> blackListMessageIDs = new List<int>
        {
            50364823,
            50364824
        };

        /// <summary>
        /// Sets up listening before any calibration starts. It fills the blacklist, marks every
        /// step as not done, registers for connection changes and picks the control back end. It
        /// listens only for the current IMU side, then sends a stop request for the chassis IMU
        /// calibration and ignores the result.
        /// </summary>
        private void Awake()
        {
            //过滤消息
            for (var i = 50364673; i <= 50364772; i++)
                blackListMessageIDs.Add(i);
            // The first loop adds 100 IDs and this one adds 50, so the list sent below holds 152
            // entries.
            for (var i = 50364773; i <= 50364822; i++)
                blackListMessageIDs.Add(i);
            foreach (ECalibrateStepType decla in Enum.GetValues(typeof(ECalibrateStepType)))
            {
                mCalibrateStateDic[decla] = false;
            }

            EventMachine.SendEvent(CommonEventID.Event_MessageCenterBlackList, blackListMessageIDs);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);

            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);

            // Only the current-side listener is added here. The other chassis and gimbal listeners
            // are added in OnGetBRIRERELCalibrateStatus, after the first state pull reports no
            // failure.
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationCurrSide,
                OnChassisCalibrateCurrSideCallBack, this);
            // Sent before the user presses Start, so any chassis calibration already running on
            // the robot gets a stop request; the empty callback means the outcome never reaches
            // the UI.
            mControl.StopMainControllerIMUCalibrate((bool result) => { });
        }

        /// <summary>
        /// Last connection state received from Event_RobotIsConnect.
        /// </summary>
        private bool IsConnect;
        private IMUCalibrationStatus mIMUCalibrationStatus;
        /// <summary>
        /// Starts as HORIZONTAL, which is also the side on which a chassis FINISH hands over to
        /// gimbal calibration.
        /// </summary>
        private IMUCalibrationCurrSide mIMUCalibrateCurrSide = IMUCalibrationCurrSide.HORIZONTAL;
        /// <summary>
        /// Raw finish flag from the robot, widened to long as delivered and cast to int when the
        /// side flags are computed. ChangeCalibrateStep reads it to detect a nonzero flag while
        /// still on step 1.
        /// </summary>
        private long mChassisCalibrateFinishCode; //底盘陀螺仪校准的FlatFinish值

        /// <summary>
        /// Seconds that CheckGimbalTimeOut allows, measured from mGimbalStartTime.
        /// </summary>
        private int
            mGimbalTimeOut =
                100; //云台校准规定的超时时间（如果超时未返回状态说明电机不转），暂定为100s，否则就按照失败状态处理；
        private float mGimbalStartTime; //记录云台开始的时间
        /// <summary>
        /// Handle of the running timeout coroutine, kept so that CalibrateEndStatus can stop it
        /// once any result is shown.
        /// </summary>
        private Coroutine mCheckTimeOutIEnumerator;

        /// <summary>
        /// Undoes Awake's registrations and removes all seven robot listeners. It removes them even
        /// if the six added in OnGetBRIRERELCalibrateStatus were never registered, and it sends
        /// null for the blacklist where Awake sent the list.
        /// </summary>
        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
            EventMachine.SendEvent(CommonEventID.Event_MessageCenterBlackList, null);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationState,
                OnChassisCalibrateStatusCallback, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationCurrSide,
                OnChassisCalibrateCurrSideCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationProgress,
                OnChassisCalibrateProgressCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFailCode,
                OnChassisCalibrateFaidCodeCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag,
                OnChassisCalibrateFinishFlagCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELGimbalCalibrationStatus, OnGimbalCalibrateStatusCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELGimbalCalibrationProgress, OnGimbalCalibrateProgressCallBack, this);
        }

        /// <summary>
        /// Asks for confirmation before leaving. Only the confirm action sends the IMU stop request
        /// and then closes this module; the cancel action is null, so the prompt simply closes.
        /// </summary>
        public void OnCloseButtonClick()
        {
            InfoShow.ShowSelectPrompt(
                Languages.GetTextByKey("calibrate_popup_back_desc"),
                () =>
                {
                    mControl.StopMainControllerIMUCalibrate((bool result) => { });
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_GimbalChassisCalibrate);
                }, null, Languages.GetTextByKey("common_popup_normal"), "",
                "");
        }

        /// <summary>
        /// Entry point for the start button. mStartingCalibrate blocks repeated presses, and it is
        /// reset only when the start request or the gimbal start fails, which lets the user try
        /// again.
        /// </summary>
        public void StartGimbalChassisCalibrate()
        {
            if (mStartingCalibrate)
            {
                return;
            }

            mStartingCalibrate = true;
            // Both statuses go back to EInit so that later callbacks can tell a fresh run apart;
            // the gimbal hand-off checks for EInit before it starts the gimbal.
            mChassisCalibrateStatus = ECalibrateStatus.EInit;
            mGimbalCalibrateStatus = ECalibrateStatus.EInit;
            //开始陀螺仪校准
            mControl.StartMainControllerIMUCalibrate((status) => { OnChassisStartStateCallback(status); });
        }

        /// <summary>
        /// Shared close path, also used by the result prompts in CalibrateEndStatus.
        /// </summary>
        public void OnOkClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_GimbalChassisCalibrate);
        }

        //连接状态回调
        private void OnRobotIsConnect(params object[] args)
        {
            // args[0] must be a boxed bool. Only a disconnect reacts, with a prompt whose button
            // closes this module.
            IsConnect = (bool)args[0];
            if (!IsConnect)
            {
                InfoShow.ShowPrompt(
                    Languages.GetTextByKey("calibrate_popup_disconnect_desc"),
                    () => { EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_GimbalChassisCalibrate); }
                    ,
                    Languages.GetTextByKey("common_popup_disconect"), "");
            }
        }


        //开始返回一次
        private void OnChassisStartStateCallback(bool status)
        {
            if (this == null || gameObject == null)
            {
                return;
            }

            // Handles the single reply to the start request. On success the view moves into the
            // waiting layout; on failure only the start guard is cleared and an error toast is
            // shown.
            Debug.Log("开始底盘校准返回:" + status);
            if (status)
            {
                // A one-time read of the chassis calibration state. Its callback decides whether
                // the progress, state, finish and gimbal listeners are registered at all.
                mControl.PullValue(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationState, OnGetBRIRERELCalibrateStatus);
                // This is set while mChassisCalibrateStatus is still EInit, so the
                // ShowCarSideStatus run inside the setter hides the car side panel. The status
                // becomes EWait only a few lines below.
                CalibrateStepNum = 1; //底盘校准的平姿态
                transform.Find("Start/StartButton").SetActive(false);
                // Moves the info texts into the waiting layout position (960, -550) once the start
                // button is hidden.
                transform.Find("Start/InfoTexts").GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(960, -550);
                transform.Find("Start/InfoTexts/TitleText").GetComponent<Text>().text =
                    Languages.GetTextByKey("calibrate_start_wait_title");
                transform.Find("Start/InfoTexts/Text2").SetActive(false);
                transform.Find("Start/InfoTexts/Text3").SetActive(false);
                transform.Find("Start/InfoTexts/Text1").GetComponent<Text>().text =
                    Languages.GetTextByKey("calibrate_start_wait_desc");
                transform.Find("Start/WaitProgress").SetActive(true);
                // The wait slider starts at 0; OnChassisCalibrateProgressCallBack later fills it
                // with the robot's progress plus 6.
                transform.Find("Start/WaitProgress").GetComponent<Slider>().value = 0;
                // EWait is the state in which side changes call ChangeCalibrateStep and progress
                // of 94 or more switches to the calibrating panel.
                mChassisCalibrateStatus = ECalibrateStatus.EWait;

                transform.Find("step").SetActive(true);
            }
            else
            {
                mStartingCalibrate = false;
                Toast.MakeMessage(Languages.GetTextByKey("calibrate_start_faild_desc"), ToastSheme.Error);
            }
        }

        /// <summary>
        /// Result of the one-time state pull. args[0] is a BRIRERELResult whose Value must be a
        /// DJIIMUCalibrateStatusParamValue. A FAIL status ends the run as failed and no further
        /// listeners are registered, so no later chassis or gimbal callbacks arrive.
        /// </summary>
        private void OnGetBRIRERELCalibrateStatus(params object[] args)
        {
            var result = (BRIRERELResult)args[0];
            var brirerelIMUCalibrateStatusParamValue = (DJIIMUCalibrateStatusParamValue)result.Value;
            if (brirerelIMUCalibrateStatusParamValue.status == IMUCalibrationStatus.FAIL)
            {
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
            }
            else
            {
                mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationState,
                    OnChassisCalibrateStatusCallback, this);
                mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationProgress,
                    OnChassisCalibrateProgressCallBack, this);
                mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFailCode,
                    OnChassisCalibrateFaidCodeCallBack, this);
                mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag,
                    OnChassisCalibrateFinishFlagCallBack, this);
                mControl.AddListener(BRIRERELKeys.BRIRERELGimbalCalibrationStatus, OnGimbalCalibrateStatusCallBack, this);
                mControl.AddListener(BRIRERELKeys.BRIRERELGimbalCalibrationProgress, OnGimbalCalibrateProgressCallBack, this);
            }
        }


        //底盘校准过程中回调
        private void OnChassisCalibrateStatusCallback(params object[] args)
        {
            // Ignores state pushes when no run is active; mStartingCalibrate is set in
            // StartGimbalChassisCalibrate and cleared only on start failures.
            if (!mStartingCalibrate)
            {
                return;
            }

            mIMUCalibrationStatus = (IMUCalibrationStatus)args[0];
            Debug.Log("底盘校准状态返回:" + mIMUCalibrationStatus);
            if (mIMUCalibrationStatus == IMUCalibrationStatus.FINISH)
            {
                //返回完成代表当前平面校准完成，ViewCalibrateFinsh界面出问题，mChassisCalibrateFinishCode 应该是最后一次的mChassisCalibrateFinishCode，
                //底盘校准需要调用三次接口发现，最后一次成功的时候finish的值可能是3，5，7，15，31
                mChassisCalibrateFinishCode = 31;
                // Recomputing with 31 sets the side flags and the step number, and the step setter
                // also refreshes the indicators.
                CaculateCalibrateSideStatus((int)mChassisCalibrateFinishCode);

                mChassisCalibrateStatus = ECalibrateStatus.EFinish;
                // The gimbal is started only from the horizontal side and only once, because the
                // gimbal status leaves EInit here. Any other side gets the waiting screen for the
                // next side instead.
                if (mIMUCalibrateCurrSide == IMUCalibrationCurrSide.HORIZONTAL
                    && mGimbalCalibrateStatus == ECalibrateStatus.EInit)
                {
                    // Set to EProgress before the two-second delay, so gimbal status pushes are
                    // already accepted while the start request is still pending.
                    mGimbalCalibrateStatus = ECalibrateStatus.EProgress;
                    StartCoroutine(startCalibrateGimbal());
                }
                else
                {
                    WaitingCalibrate(CorverIMUSideToCalibrateStep(mIMUCalibrateCurrSide));
                }
            }
            else if (mIMUCalibrationStatus == IMUCalibrationStatus.FAIL)
            {
                // Any FAIL push from the robot ends the whole run with the failure prompt.
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
            }
        }

        /// <summary>
        /// Registered in Awake, so it also runs before Start is pressed. While the chassis is in
        /// EInit it only records the side. After the chassis finishes, it can start the gimbal;
        /// while the chassis is waiting or in progress, it moves the UI to the new side.
        /// </summary>
        private void OnChassisCalibrateCurrSideCallBack(params object[] args)
        {
            mIMUCalibrateCurrSide = (IMUCalibrationCurrSide)args[0];
            Debug.Log("OnChassisCalibrateCurrSideCallBack:" + mIMUCalibrateCurrSide + "  " + mChassisCalibrateStatus);
            if (mChassisCalibrateStatus == ECalibrateStatus.EFinish)
            {
                //如果底盘是最后一次，且云台初始状态，此时开始陀螺仪校准
                if (mIMUCalibrateCurrSide == IMUCalibrationCurrSide.HORIZONTAL
                    && mGimbalCalibrateStatus == ECalibrateStatus.EInit)
                {
                    // Leaving EInit here stops OnChassisCalibrateStatusCallback from starting the
                    // gimbal a second time, and the reverse also holds.
                    mGimbalCalibrateStatus = ECalibrateStatus.EWait;
                    StartCoroutine(startCalibrateGimbal());
                }
            }
            else if (mChassisCalibrateStatus == ECalibrateStatus.EWait ||
                     mChassisCalibrateStatus == ECalibrateStatus.EProgress)
            {
                ChangeCalibrateStep();
            }
        }

        /// <summary>
        /// Waits two seconds of scaled game time before asking the robot to start gimbal
        /// auto-calibration; the reply goes to OnGimbalStartStateCallback.
        /// </summary>
        private IEnumerator startCalibrateGimbal()
        {
            yield return new WaitForSeconds(2);
            mControl.StartGimbalAutoCalibrate((status) => { OnGimbalStartStateCallback(status); });
        }

        private void OnChassisCalibrateProgressCallBack(params object[] args)
        {
            if (!mStartingCalibrate)
            {
                return;
            }

            // args[0] must be a boxed long. The 6 added here pairs with the threshold of 94 below,
            // so a reported 94 shows as 100 on the wait slider.
            transform.Find("Start/WaitProgress").GetComponent<Slider>().value = (long)args[0] + 6;
            // Once progress reaches 94 during EWait, the panel switches from waiting to
            // calibrating the current side; the status itself stays EWait.
            if ((long)args[0] >= 94 && mChassisCalibrateStatus == ECalibrateStatus.EWait)
            {
                mChassisCalibrateStatus = ECalibrateStatus.EWait;
                ShowCarSideStatus();
                Calibratting(CorverIMUSideToCalibrateStep(mIMUCalibrateCurrSide));
            }
        }

        private void OnChassisCalibrateFaidCodeCallBack(params object[] args)
        {
        }

        /// <summary>
        /// The finish flag drives the per-side flags and the step number. Chassis state changes in
        /// EInit or EFinish only refresh the indicators; while calibration is underway, the UI also
        /// moves to the right side.
        /// </summary>
        private void OnChassisCalibrateFinishFlagCallBack(params object[] args)
        {
            Debug.Log("OnChassisCalibrateFinishFlagCallBack:" + mStartingCalibrate);
            mChassisCalibrateFinishCode = (long)args[0];
            CaculateCalibrateSideStatus((int)mChassisCalibrateFinishCode);
            ShowCarSideStatus();
            if (mChassisCalibrateStatus != ECalibrateStatus.EInit
                && mChassisCalibrateStatus != ECalibrateStatus.EFinish)
            {
                ChangeCalibrateStep();
            }
        }

        /// <summary>
        /// Polls once per second until mGimbalTimeOut seconds (100) have passed since
        /// mGimbalStartTime. It reports failure only if the gimbal is still in EProgress at that
        /// point. CalibrateEndStatus stops this coroutine when any result arrives first.
        /// </summary>
        private IEnumerator CheckGimbalTimeOut()
        {
            while (Time.realtimeSinceStartup - mGimbalStartTime < mGimbalTimeOut)
                yield return new WaitForSeconds(1);

            if (Time.realtimeSinceStartup - mGimbalStartTime >= mGimbalTimeOut
                && mGimbalCalibrateStatus == ECalibrateStatus.EProgress)
            {
                // Setting EFinish first makes OnGimbalCalibrateStatusCallBack ignore any status
                // that arrives later.
                mGimbalCalibrateStatus = ECalibrateStatus.EFinish; //底盘也停止查询
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
            }
        }

        //陀螺仪校准过程中回调
        private void OnGimbalStartStateCallback(bool status)
        {
            // Reply to the gimbal start request. On success it moves the step bar to 6, shows the
            // gimbal panel with progress reset to 0, and starts the timeout clock. On failure it
            // clears the start guard and shows the failure prompt.
            if (this == null || gameObject == null)
            {
                return;
            }

            if (status)
            {
                mGimbalCalibrateProgress = 0;
                CalibrateStepNum = 6;
                mGimbalCalibrateStatus = ECalibrateStatus.EProgress;
                Calibratting(ECalibrateStepType.EStepGimbal);
                mGimbalStartTime = Time.realtimeSinceStartup; //记录云台开始时间
                // The handle is kept so that CalibrateEndStatus can cancel the timeout when a real
                // result comes first.
                mCheckTimeOutIEnumerator = StartCoroutine(CheckGimbalTimeOut());
            }
            else
            {
                mStartingCalibrate = false;
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
            }
        }

        private void OnGimbalCalibrateStatusCallBack(params object[] args)
        {
            // Statuses are handled only while the gimbal is in EProgress, so after a result or a
            // timeout the first end status wins and later ones are dropped.
            if (mGimbalCalibrateStatus != ECalibrateStatus.EProgress)
            {
                return;
            }

            // Only an end status (anything but IN_PROGRESS) ends gimbal tracking; until then
            // later statuses and the timeout check still apply.
            var gimbalCalibrationStatus = (GimbalCalibrationStatus)args[0];
            if (gimbalCalibrationStatus != GimbalCalibrationStatus.IN_PROGRESS)
            {
                // Any status other than IN_PROGRESS stops tracking. Only FAILED and FINISH show a
                // prompt; other end statuses stop tracking silently, and the timeout coroutine
                // keeps running because only CalibrateEndStatus stops it.
                mGimbalCalibrateStatus = ECalibrateStatus.EFinish; //等一下底盘也停止查询
                if (gimbalCalibrationStatus == GimbalCalibrationStatus.FAILED)
                {
                    CalibrateEndStatus(ECalibrateEndStatus.eFaild);
                }
                else if (gimbalCalibrationStatus == GimbalCalibrationStatus.FINISH)
                {
                    CalibrateEndStatus(ECalibrateEndStatus.eSuccess);
                }
            }
        }

        private void OnGimbalCalibrateProgressCallBack(params object[] args)
        {
            // args[0] must be a boxed long, because unboxing needs the exact type; it is then
            // narrowed to int. The value is stored for Calibratting and also written to the gimbal
            // slider right away, without a status check.
            mGimbalCalibrateProgress = (int)(long)args[0];
            transform.Find("Calibratting").Find("Gimbal").GetComponent<Slider>().value = mGimbalCalibrateProgress;
        }

        //单个平面底盘校准步骤
        private void ChangeCalibrateStep()
        {
            //底盘的状态
            var chassisCurrentStep = CorverIMUSideToCalibrateStep(mIMUCalibrateCurrSide);
            // Step 1 with a nonzero finish flag means a flag arrived that
            // CaculateCalibrateSideStatus did not turn into any finished side, and this ends the
            // run as failed.
            if (mCalibrateStepNum == 1 && mChassisCalibrateFinishCode != 0)
            {
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
                return;
            }

            Debug.Log("ChangeCalibrateStep:" + mCalibrateStepNum + " " + chassisCurrentStep);

            if (mCalibrateStepNum == 1)
            {
                Calibratting(chassisCurrentStep);
                return;
            }

            var currentsidestatus = false;
            // ContainsKey is only a guard here, since Awake already gave every step type an entry.
            if (mCalibrateStateDic.ContainsKey(chassisCurrentStep))
                currentsidestatus = mCalibrateStateDic[chassisCurrentStep];
            Debug.Log("ChangeCalibrateStep:------------------>currentsidestatus " + currentsidestatus);
            if (currentsidestatus)
            {
                WaitingCalibrate(chassisCurrentStep);
            }
            else
            {
                Calibratting(chassisCurrentStep);
            }
        }

        //校准等待
        private void WaitingCalibrate(ECalibrateStepType stepType)
        {
            // Shows the waiting panel and points the user at the next side that still needs work.
            // It skips finished sides in the fixed order Front, Left, Back, Right and back to
            // Front, and falls back to Horizontal and then to the gimbal when they are all done.
            Debug.Log("WaitingCalibrate:" + stepType);
            transform.Find("Start").SetActive(false);
            transform.Find("Calibratting").SetActive(false);
            var waitTransform = transform.Find("Waitting");
            waitTransform.SetActive(true);
            var calibratestepType = stepType;
            //获取当前正在校准的位姿
            for (var i = 0; mCalibrateStateDic[calibratestepType] && i <= 5; i++)
                calibratestepType = GetNextCalibrateSide(calibratestepType);
            //如果位姿全部校准，则进入陀螺仪校准
            if (mCalibrateStateDic[calibratestepType])
            {
                if (!mCalibrateStateDic[ECalibrateStepType.EStepChassisHorizontal])
                    calibratestepType = ECalibrateStepType.EStepChassisHorizontal;
                else
                    calibratestepType = ECalibrateStepType.EStepGimbal;
            }

            Debug.Log("WaitingCalibrate: neststep:" + calibratestepType);
            switch (calibratestepType)
            {
                case ECalibrateStepType.EStepChassisHorizontal:
                    waitTransform.Find("InfoTexts/TitleText").GetComponent<Text>().text =
                        Languages.GetTextByKey("calibrate_waitting_horizongtal_title");
                    break;
                case ECalibrateStepType.EStepChassisFront:
                    waitTransform.Find("InfoTexts/TitleText").GetComponent<Text>().text =
                        Languages.GetTextByKey("calibrate_waitting_front_title");
                    break;
                case ECalibrateStepType.EStepChassisLeft:
                    waitTransform.Find("InfoTexts/TitleText").GetComponent<Text>().text =
                        Languages.GetTextByKey("calibrate_waitting_left_title");
                    break;
                case ECalibrateStepType.EStepChassisBack:
                    waitTransform.Find("InfoTexts/TitleText").GetComponent<Text>().text =
                        Languages.GetTextByKey("calibrate_waitting_back_title");
                    break;
                case ECalibrateStepType.EStepChassisRight:
                    waitTransform.Find("InfoTexts/TitleText").GetComponent<Text>().text =
                        Languages.GetTextByKey("calibrate_waitting_right_title");
                    break;
                case ECalibrateStepType.EStepGimbal:
                    waitTransform.Find("InfoTexts/TitleText").GetComponent<Text>().text =
                        Languages.GetTextByKey("calibrate_waitting_gimbal_title");
                    break;
            }

            waitTransform.Find("RobotImage").GetComponent<Image>().sprite =
                GetCalibrateImageByCalibrateSide(calibratestepType);
            // Blinks only the four side indicators. Horizontal and gimbal targets just stop any
            // running blink.
            SideFade(calibratestepType);
        }

        /// <summary>
        /// Loads the robot image for a step from Resources. Horizontal, gimbal and any unlisted
        /// value share the "nor" image.
        /// </summary>
        private Sprite GetCalibrateImageByCalibrateSide(ECalibrateStepType stepType)
        {
            var img = "UIs/img-setting-calibration-nor";
            switch (stepType)
            {
                case ECalibrateStepType.EStepChassisHorizontal:
                    img = "UIs/img-setting-calibration-nor";
                    break;
                case ECalibrateStepType.EStepChassisFront:
                    img = "UIs/img-setting-calibration-front";
                    break;
                case ECalibrateStepType.EStepChassisLeft:
                    img = "UIs/img-setting-calibration-left";
                    break;
                case ECalibrateStepType.EStepChassisBack:
                    img = "UIs/img-setting-calibration-back";
                    break;
                case ECalibrateStepType.EStepChassisRight:
                    img = "UIs/img-setting-calibration-right";
                    break;
                case ECalibrateStepType.EStepGimbal:
                    img = "UIs/img-setting-calibration-nor";
                    break;
            }

            return Resources.Load<Sprite>(img);
        }


        /// <summary>
        /// Gives the next side in the loop Front, Left, Back, Right and back to Front. Horizontal
        /// leads into Front, while the gimbal and any other value return themselves unchanged.
        /// </summary>
        private ECalibrateStepType GetNextCalibrateSide(ECalibrateStepType stepType)
        {
            var nextcalibratestepType = stepType;
            switch (stepType)
            {
                case ECalibrateStepType.EStepChassisHorizontal:
                    nextcalibratestepType = ECalibrateStepType.EStepChassisFront;
                    break;
                case ECalibrateStepType.EStepChassisFront:
                    nextcalibratestepType = ECalibrateStepType.EStepChassisLeft;
                    break;
                case ECalibrateStepType.EStepChassisLeft:
                    nextcalibratestepType = ECalibrateStepType.EStepChassisBack;
                    break;
                case ECalibrateStepType.EStepChassisBack:
                    nextcalibratestepType = ECalibrateStepType.EStepChassisRight;
                    break;
                case ECalibrateStepType.EStepChassisRight:
                    nextcalibratestepType = ECalibrateStepType.EStepChassisFront;
                    break;
            }

            return nextcalibratestepType;
        }

        //正在校准
        private void Calibratting(ECalibrateStepType stepType)
        {
            Debug.Log("Calibratting:" + stepType);
            transform.Find("Start").SetActive(false);

            var calibratingTransform = transform.Find("Calibratting");
            transform.Find("Waitting").SetActive(false);
            calibratingTransform.SetActive(true);
            calibratingTransform.Find("Gimbal").SetActive(false);
            if (stepType == ECalibrateStepType.EStepGimbal)
            {
                calibratingTransform.Find("Gimbal").SetActive(true);
                calibratingTransform.Find("InfoTexts/TitleText").GetComponent<Text>().text =
                    Languages.GetTextByKey("calibrate_calibratting_common_title")
                    + Languages.GetTextByKey("calibrate_calibratting_gimbal_title");

                calibratingTransform.Find("Gimbal").GetComponent<Slider>().value = mGimbalCalibrateProgress;
            }
            else
            {
                var title = Languages.GetTextByKey("calibrate_calibratting_horizontal_title");
                switch (stepType)
                {
                    case ECalibrateStepType.EStepChassisHorizontal:
                        title = Languages.GetTextByKey("calibrate_calibratting_horizontal_title");
                        break;
                    case ECalibrateStepType.EStepChassisFront:
                        title = Languages.GetTextByKey("calibrate_calibratting_front_title");
                        break;
                    case ECalibrateStepType.EStepChassisLeft:
                        title = Languages.GetTextByKey("calibrate_calibratting_left_title");
                        break;
                    case ECalibrateStepType.EStepChassisBack:
                        title = Languages.GetTextByKey("calibrate_calibratting_back_title");
                        break;
                    case ECalibrateStepType.EStepChassisRight:
                        title = Languages.GetTextByKey("calibrate_calibratting_right_title");
                        break;
                }

                calibratingTransform.Find("InfoTexts/TitleText").GetComponent<Text>().text =
                    Languages.GetTextByKey("calibrate_calibratting_common_title") + title;
            }

            calibratingTransform.Find("RobotImage").GetComponent<Image>().sprite =
                GetCalibrateImageByCalibrateSide(stepType);
            SideFade(stepType);
        }

        //校准状态
        private void CalibrateEndStatus(ECalibrateEndStatus status)
        {
            if (mCheckTimeOutIEnumerator != null)
            {
                StopCoroutine(mCheckTimeOutIEnumerator);
            }

            Debug.Log("CalibrateEndStatus:" + status);
            switch (status)
            {
                case ECalibrateEndStatus.eFaild:
                    InfoShow.ShowPrompt(Languages.GetTextByKey("calibrate_popup_result_faild_desc"),
                        () => { OnOkClick(); }, Languages.GetTextByKey("calibrate_popup_result_faild_title"),
                        Languages.GetTextByKey("calibrate_popup_result_faild_btn"));
                    break;
                case ECalibrateEndStatus.eSuccess:
                    InfoShow.ShowPrompt(Languages.GetTextByKey("calibrate_popup_result_suc_desc"),
                        () => { OnOkClick(); }, Languages.GetTextByKey("calibrate_popup_result_suc_title"),
                        Languages.GetTextByKey("calibrate_popup_result_suc_btn"));
                    break;
            }
        }

        //  计算已经完成的底盘平面校准标记
        private void CaculateCalibrateSideStatus(int finishFlag)
        {
            var num = 0;
            foreach (ECalibrateStepType decla in Enum.GetValues(typeof(ECalibrateStepType)))
            {
                var sideStatus = ((int)decla & finishFlag) != 0;
                Debug.Log("CaculateCalibrateSideStatus: side:" + decla + " status:" + sideStatus);
                mCalibrateStateDic[decla] = sideStatus;
                if (sideStatus == true)
                {
                    num++;
                }
            }

            // The step setter also calls ShowCarSideStatus, so the indicators follow the new flags
            // right away.
            CalibrateStepNum = num + 1;
        }

        //平台相机朝向映射到底盘校准平面
        private ECalibrateStepType CorverIMUSideToCalibrateStep(IMUCalibrationCurrSide imuCalibrationCurrSide)
        {
            var ret = ECalibrateStepType.EStepChassisHorizontal;
            switch (imuCalibrationCurrSide)
            {
                case IMUCalibrationCurrSide.HORIZONTAL:
                    ret = ECalibrateStepType.EStepChassisHorizontal;
                    break;
                case IMUCalibrationCurrSide.FRONT:
                    ret = ECalibrateStepType.EStepChassisFront;
                    break;
                case IMUCalibrationCurrSide.LEFT:
                    ret = ECalibrateStepType.EStepChassisLeft;
                    break;
                case IMUCalibrationCurrSide.BACK:
                    ret = ECalibrateStepType.EStepChassisBack;
                    break;
                case IMUCalibrationCurrSide.RIGHT:
                    ret = ECalibrateStepType.EStepChassisRight;
                    break;
            }

            return ret;
        }

        //刷新小车几个面的当前状态
        private void ShowCarSideStatus()
        {
            Debug.Log("ShowCarSideStatus:" + mChassisCalibrateStatus);
            if (mChassisCalibrateStatus == ECalibrateStatus.EInit
                || mChassisCalibrateStatus == ECalibrateStatus.EFinish)
            {
                transform.Find("CarSideStatus").SetActive(false);
                return;
            }

            transform.Find("CarSideStatus").SetActive(true);
            var status = false;
            foreach (ECalibrateStepType decla in Enum.GetValues(typeof(ECalibrateStepType)))
            {
                if (decla == ECalibrateStepType.EStepChassisFront)
                {
                    status = mCalibrateStateDic[decla];
                    if (status)
                    {
                        transform.Find("CarSideStatus/front").SetActive(true);
                    }
                    else
                    {
                        transform.Find("CarSideStatus/front").SetActive(false);
                    }

                    // Alpha goes back to 1 because a blink killed in SideFade can leave an
                    // indicator partly faded.
                    transform.Find("CarSideStatus/front").GetComponent<Image>().color = Color.white;
                }
                else if (decla == ECalibrateStepType.EStepChassisBack)
                {
                    status = mCalibrateStateDic[decla];
                    if (status)
                    {
                        transform.Find("CarSideStatus/back").SetActive(true);
                    }
                    else
                    {
                        transform.Find("CarSideStatus/back").SetActive(false);
                    }

                    transform.Find("CarSideStatus/back").GetComponent<Image>().color = Color.white;
                }
                else if (decla == ECalibrateStepType.EStepChassisLeft)
                {
                    status = mCalibrateStateDic[decla];
                    if (status)
                    {
                        transform.Find("CarSideStatus/left").SetActive(true);
                    }
                    else
                    {
                        transform.Find("CarSideStatus/left").SetActive(false);
                    }

                    transform.Find("CarSideStatus/left").GetComponent<Image>().color = Color.white;
                }
                else if (decla == ECalibrateStepType.EStepChassisRight)
                {
                    status = mCalibrateStateDic[decla];
                    if (status)
                    {
                        transform.Find("CarSideStatus/right").SetActive(true);
                    }
                    else
                    {
                        transform.Find("CarSideStatus/right").SetActive(false);
                    }

                    transform.Find("CarSideStatus/right").GetComponent<Image>().color = Color.white;
                }
            }
        }

        /// <summary>
        /// The looping blink tween for the current side; SideFade keeps only one alive at a time.
        /// </summary>
        private Sequence mSideSequence;

        //闪烁
        private void SideFade(ECalibrateStepType stepType)
        {
            // Resets the indicators first, so a side left half-faded by the previous tween looks
            // normal again before the new blink starts.
            ShowCarSideStatus();

            if (mSideSequence != null)
            {
                // Kill(false) stops the old loop where it stands without completing it; the reset
                // above has already restored its colour.
                mSideSequence.Kill(false);
            }

            Debug.Log("SideFade: " + stepType);
            Image tmpImg = null;
            if (stepType == ECalibrateStepType.EStepChassisFront)
            {
                // The target side is made visible even if it is not done yet, so the blink shows
                // the user which face to work on.
                transform.Find("CarSideStatus/front").SetActive(true);
                tmpImg = transform.Find("CarSideStatus/front").GetComponent<Image>();
            }
            else if (stepType == ECalibrateStepType.EStepChassisBack)
            {
                transform.Find("CarSideStatus/back").SetActive(true);
                tmpImg = transform.Find("CarSideStatus/back").GetComponent<Image>();
            }
            else if (stepType == ECalibrateStepType.EStepChassisLeft)
            {
                transform.Find("CarSideStatus/left").SetActive(true);
                tmpImg = transform.Find("CarSideStatus/left").GetComponent<Image>();
            }
            else if (stepType == ECalibrateStepType.EStepChassisRight)
            {
                transform.Find("CarSideStatus/right").SetActive(true);
                tmpImg = transform.Find("CarSideStatus/right").GetComponent<Image>();
            }

            if (tmpImg != null)
            {
                mSideSequence = DOTween.Sequence();
                var t = tmpImg.DOFade(1, 0.2f);
                mSideSequence.Append(t);
                var t1 = tmpImg.DOFade(0, 0.3f);
                mSideSequence.Append(t1);
                // A loop count of -1 repeats the 0.2 s fade-in and 0.3 s fade-out without end,
                // until the next SideFade call kills the sequence.
                mSideSequence.SetLoops(-1);
            }
        }
    }
}
