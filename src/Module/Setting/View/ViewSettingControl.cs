/*
 * Runs a scrollable settings panel for control, display, firing mode and chassis speed. Each UI
 * callback writes its value to SettingManager or ConfigurationManager and, where the robot is
 * affected, sends it through the IControl picked in Init. RefreshUI pushes the stored values back
 * into the controls. It runs at start-up, after controller, firing-mode and sensitivity-default
 * changes, and when a gamepad connects. When a robot connection is reported, GetChassisParam asks
 * for the speed level and each chassis parameter's allowed range, and the reply handlers set
 * slider bounds, clamp stored values and, at custom level, load the robot's live values. Movement
 * and gimbal sensitivities are kept per controller code by appending mControltype to their keys.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using BRIREREL;
using Base.TOOL;
using Base.CONTROL;
using COMMON;
using DG.Tweening;

//控制
namespace Module.Setting.View
{
    using InfoShow = COMMON.InfoShow;
    /// <summary>
    /// Expects a child at Viewport/Content holding the named nodes; every lookup goes through
    /// Transform.Find, so a renamed node makes Find return null and the next member access throws.
    /// </summary>
    public class ViewSettingControl : MonoBehaviour
    {
        /// <summary>
        /// Chosen in Init from GlobeValue.IsSimulator; the chassis, connection and gamepad calls in
        /// this class go through it.
        /// </summary>
        private IControl mControl;//控制器
        /// <summary>
        /// Stored controller code, not the tab index; OnControllerType maps tabs to codes. It is
        /// appended to the movement and gimbal sensitivity keys, and UpdateGamePadParme forwards
        /// values only while it is 3.
        /// </summary>
        private int mControltype;//输入类型 
        /// <summary>
        /// Reset values for the seven chassis parameters, index-aligned with
        /// mChassisSpeedDefaultString and with the pParams order of SetChassisParae. The Config
        /// reply handler overwrites each entry with half the reported maximum, so after a
        /// connection a reset uses those halves, e.g. a maximum of 3.5 gives 1.75.
        /// </summary>
        float[] mChassisSpeedDefault = new float[] { 1.5f, 1.5f, 50f, 50f, 1.5f, 50f, 50f };
        /// <summary>
        /// SettingManager keys under Control, one per entry of mChassisSpeedDefault;
        /// OnChassisSpeedDefault pairs the two arrays by index, so they must keep the same length
        /// and order.
        /// </summary>
        string[] mChassisSpeedDefaultString = new string[] { "ChassisMoveFSpeed", "ChassisMoveBSpeed", "ChassisMoveACCSpeed", "ChassisMoveBrakeACCSpeed", "ChassisLandMoveSpeed", "ChassisLandMoveACCSpeed", "ChassisLandMoveBrakeACCSpeed" };
        BRIRERELWaterGunFireModeParamValue mCurrentGunFireModeParamValue;
        /// <summary>
        /// These row nodes are cached in Init because RefreshUI and OnGyro toggle them directly;
        /// Init assigns them before its first RefreshUI call, which depends on them.
        /// </summary>
        GameObject mGyroNode;
        GameObject mGyroSensitivityNode;
        GameObject mForceTouchNode;
        GameObject mForceTouchSensitivityNode;
        GameObject mHandheldVibrateNode;
        private const int mSensitivityFactor = 1;//手柄灵敏度系数
        /// <summary>
        /// Multiplier from a 0-100 gimbal slider value to the gamepad sensitivity sent to the
        /// robot: value / 100 * 2, so 50 gives 1.0, 40 gives 0.8 and 75 gives 1.5.
        /// </summary>
        private const int mGimbalSensitivityFactor = 2;//云台灵敏度系数


        //速度范围
        float[] fastSpeeds = new float[] { 2.5084f, 2.9249f, 632.7f, 36.535f, 35.977f, 542.3f, 69.271f, 86.192f, 1000f };
        float[] middleSpeeds = new float[] { 1.5789f, 1.7592f, 632.7f, 16.055f, 18.147f, 800f, 59.61f, 58.791f, 1000f };
        float[] slowSpeeds = new float[] { 0.8764f, 1.2277f, 632.7f, 38.069f, 39.07f, 800f, 54.94f, 54.626f, 1000f };

        Enum[] moveSpeedKeys = new Enum[] { };
        const int MoveSpeedParamsNumber = 9;
        const float slowSpeedMax = 0.9f;
        const float middleSpeedMax = 1.6f;
        const float fastSpeedMax = 2.6f;

        private void Awake()
        {
            // Building the panel in Awake means the stored settings are already in the controls
            // before Start runs.
            Init();
        }

        // Use this for initialization
        void Start()
        {
            // The true argument includes inactive children, so scroll views that start hidden also
            // get the shared scroll sensitivity.
            foreach (var mScrollRect in transform.GetComponentsInChildren<ScrollRect>(true))
            {
                mScrollRect.scrollSensitivity = GlobeValue.DefaultScrollSensitivity;
            }

        }

        private void OnDestroy()
        {
            // Removes the two handlers registered in Init so EventMachine stops calling into this
            // component once it is destroyed.
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);
            EventMachine.Unregister(CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);
        }

        /// <summary>
        /// The order inside matters: the node cache and mControl must exist before RefreshUI, which
        /// reads both, and the handlers must be registered before the connection query is raised.
        /// </summary>
        private void Init()
        {
            Transform mContent = transform.Find("Viewport/Content");
            mGyroNode = mContent.Find("GyroNode").gameObject;
            mGyroSensitivityNode = mContent.Find("GyroSensitivityNode").gameObject;
            mForceTouchNode = mContent.Find("ForceTouchNode").gameObject;
            mForceTouchSensitivityNode = mContent.Find("ForceTouchSensitivityNode").gameObject;
            mHandheldVibrateNode = mContent.Find("HandheldVibrateNode").gameObject;

            // Simulator builds get the UnReal connect mode and all others the Real one;
            // GetCurrState, PullValue and the send calls below all use this instance.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);

            // Registering before Event_GetRobotIsConnect is raised lets an Event_RobotIsConnect
            // sent in response reach the connection handler, which then pulls the chassis
            // parameters.
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);
            EventMachine.Register(CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);

            EventMachine.SendEvent(CommonEventID.Event_GetRobotIsConnect);

            RefreshUI();
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        private void RefreshUI()
        {
            // Reads the stored settings and pushes them into toggles, sliders and layout, emitting
            // analytics for firing mode, sight type, controller code and sensitivity mode, plus
            // safe mode and 3D touch under their conditions.
            Transform mContent = transform.Find("Viewport/Content");
            //武器射击模式
            int mGunFireMode = ConfigurationManager.GetValue<int>(new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value" });
            // Gun value 0 selects tab 1 and any other value tab 0; this is the reverse of
            // OnGunFireType, which writes Gun=1 for tab 0 and Gun=0 for tab 1.
            mContent.Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(mGunFireMode == 0 ? 1 : 0);
            // Gun value 0 grows the node to 340 high over 0.2 s with an OutSine ease; any other
            // value shrinks it to 166.
            mContent.Find("WaterGunModeNode").GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400f, mGunFireMode == 0 ? 340 : 166), 0.2f).SetEase(Ease.OutSine);


            // The analytics value is the tab index, not the stored Gun value, so Gun 0 reports 1.
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_firing_mode" }, { "value", (mGunFireMode == 0 ? 1 : 0).ToString() } });

            //安全模式
            bool mSafeMode = SettingManager.GetValue<bool>(new string[] { "Control", "SafeMode" });
            mContent.Find("WaterGunModeNode/SafeModeNode/SwitchButton").GetComponent<Toggle>().isOn = mSafeMode;
            // Safe mode is reported only when Gun is 1, which is the case where tab 0 is selected.
            if (mGunFireMode == 1)
            {
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_safemode" }, { "value", (mSafeMode ? 1 : 0).ToString() } });
            }

            //陀螺仪
            bool isGyro = SettingManager.GetValue<bool>(new string[] { "Control", "Gyro" });
            mContent.Find("GyroNode/SwitchButton").GetComponent<Toggle>().isOn = isGyro;
            //陀螺仪灵敏度
            int pGyroSensitivity = SettingManager.GetValue<int>(new string[] { "Control", "GyroSensitivity" });
            mContent.Find("GyroSensitivityNode/Slider").GetComponent<Slider>().value = pGyroSensitivity;

            //3DTouch
            bool isForceTouch = SettingManager.GetValue<bool>(new string[] { "Control", "ForceTouch" });
            mContent.Find("ForceTouchNode/SwitchButton").GetComponent<Toggle>().isOn = isForceTouch;
            //3DTouch灵敏度
            int pForceTouchSensitivity = SettingManager.GetValue<int>(new string[] { "Control", "ForceTouchSensitivity" });
            mContent.Find("ForceTouchSensitivityNode/Slider").GetComponent<Slider>().value = pForceTouchSensitivity;

            //准星类型
            int mReticleType = 0;
            // The setting is read once per branch; values other than 0 and 1 leave both toggles
            // untouched and report 0 to analytics.
            if (SettingManager.GetValue<int>(new string[] { "Display", "ReticleType" }) == 0)
            {
                mContent.Find("ReticleTypeNode/TypeA").GetComponent<Toggle>().isOn = true;
                mReticleType = 0;
            }
            else if (SettingManager.GetValue<int>(new string[] { "Display", "ReticleType" }) == 1)
            {
                mContent.Find("ReticleTypeNode/TypeB").GetComponent<Toggle>().isOn = true;
                mReticleType = 1;
            }
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_sight_type" }, { "value", mReticleType.ToString() } });

            //移动速度设置
            BRIRERELAppPage mState = mControl.GetCurrState();
            // Chassis speed settings are shown only on the main page or in single player.
            if (mState == BRIRERELAppPage.Main || mState == BRIRERELAppPage.SinglePlayer)
            {
                mContent.Find("MoveSpeedNode").gameObject.SetActive(true);
            }
            else
            {
                mContent.Find("MoveSpeedNode").gameObject.SetActive(false);
            }

            //控制器类型
            mControltype = SettingManager.GetValue<int>(new string[] { "Control", "Controller" });
            // Each branch maps the stored code back to its tab (code 0 to tab 0, 1 to 3, 2 to 2, 3
            // to 1), the inverse of OnControllerType, and sets the visibility of the gyro, 3D
            // touch, vibration, spacer and movement-sensitivity rows. A code outside 0-3 matches
            // no branch, so those rows keep their previous state.
            if (mControltype == 0)///手机
            {
                mContent.Find("ControllerNode/TapToggle").GetComponent<TapToggle>().SetType(0);
                mGyroNode.SetActive(true);
                // The gyro sensitivity row follows the stored gyro flag rather than being shown
                // outright, matching what OnGyro does on a live toggle.
                mGyroSensitivityNode.SetActive(isGyro);
                mForceTouchNode.SetActive(true);
                mForceTouchSensitivityNode.SetActive(true);
                mHandheldVibrateNode.SetActive(true);

                mContent.Find("EmptyNode4").gameObject.SetActive(true);
                mContent.Find("EmptyNode5").gameObject.SetActive(true);

                mContent.Find("SensitivityNode/MoveNode/MoveLRNode").gameObject.SetActive(true);
                mContent.Find("SensitivityNode/MoveNode/MoveFBNode").gameObject.SetActive(true);
            }
            else if (mControltype == 1)///双摇杆
            {
                mContent.Find("ControllerNode/TapToggle").GetComponent<TapToggle>().SetType(3);
                mGyroNode.SetActive(true);
                mGyroSensitivityNode.SetActive(isGyro);
                mForceTouchNode.SetActive(true);
                mForceTouchSensitivityNode.SetActive(true);
                mHandheldVibrateNode.SetActive(true);

                mContent.Find("EmptyNode4").gameObject.SetActive(true);
                mContent.Find("EmptyNode5").gameObject.SetActive(true);

                mContent.Find("SensitivityNode/MoveNode/MoveLRNode").gameObject.SetActive(true);
                mContent.Find("SensitivityNode/MoveNode/MoveFBNode").gameObject.SetActive(true);
            }
            else if (mControltype == 2)///鼠标键盘
            {
                // Mouse and keyboard hide the gyro, 3D touch and vibration switches, both spacers
                // and the two movement sensitivity rows, so only the gimbal rows remain under
                // MoveNode.
                mContent.Find("ControllerNode/TapToggle").GetComponent<TapToggle>().SetType(2);
                mGyroNode.SetActive(false);
                mGyroSensitivityNode.SetActive(isGyro);
                mForceTouchNode.SetActive(false);
                mForceTouchSensitivityNode.SetActive(false);
                mHandheldVibrateNode.SetActive(false);

                mContent.Find("EmptyNode4").gameObject.SetActive(false);
                mContent.Find("EmptyNode5").gameObject.SetActive(false);

                mContent.Find("SensitivityNode/MoveNode/MoveLRNode").gameObject.SetActive(false);
                mContent.Find("SensitivityNode/MoveNode/MoveFBNode").gameObject.SetActive(false);
            }
            else if (mControltype == 3)///手柄
            {
                mContent.Find("ControllerNode/TapToggle").GetComponent<TapToggle>().SetType(1);
                mGyroNode.SetActive(true);
                mGyroSensitivityNode.SetActive(isGyro);
                mForceTouchNode.SetActive(true);
                mForceTouchSensitivityNode.SetActive(true);
                mHandheldVibrateNode.SetActive(true);

                mContent.Find("EmptyNode4").gameObject.SetActive(true);
                mContent.Find("EmptyNode5").gameObject.SetActive(true);

                mContent.Find("SensitivityNode/MoveNode/MoveLRNode").gameObject.SetActive(true);
                mContent.Find("SensitivityNode/MoveNode/MoveFBNode").gameObject.SetActive(true);
            }

            // The reported value is the stored controller code, not the tab index shown to the
            // user.
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_control_mode" }, { "value", mControltype.ToString() } });

            //灵敏度模式
            mContent.Find("SensitivityNode/TapToggle").GetComponent<TapToggle>().SetType(SettingManager.GetValue<int>(new string[] { "Control", "SensitivityMode" + mControltype }));

            // Sensitivity mode 0 collapses SensitivityNode to 138 high and hides MoveNode through
            // alpha only; any other mode opens it to 688. The sizes are set instantly here, while
            // OnSensitivityMode tweens to the same sizes.
            RectTransform mSensitivityNode = mContent.Find("SensitivityNode").GetComponent<RectTransform>();
            CanvasGroup mMoveNode = mContent.Find("SensitivityNode/MoveNode").GetComponent<CanvasGroup>();
            int mSensitivityType = 0;
            if (SettingManager.GetValue<int>(new string[] { "Control", "SensitivityMode" + mControltype }) == 0)
            {
                mSensitivityNode.sizeDelta = new Vector2(1400f, 138f);
                mMoveNode.alpha = 0f;
                mSensitivityType = 0;
            }
            else
            {
                mSensitivityNode.sizeDelta = new Vector2(1400f, 688f);
                mMoveNode.alpha = 1f;
                mSensitivityType = 1;
            }



            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_sensitivity" }, { "value", mSensitivityType.ToString() } });

            //灵敏度
            mContent.Find("SensitivityNode/MoveNode/MoveFBNode/Slider").GetComponent<Slider>().value = SettingManager.GetValue<int>(new string[] { "Control", "MoveFBSensitivity" + mControltype });
            // The sliders show the current keys, not the Custom keys, for this controller code;
            // OnSensitivityMode keeps the current keys at 50 in default mode and equal to the
            // Custom keys in custom mode.
            mContent.Find("SensitivityNode/MoveNode/MoveLRNode/Slider").GetComponent<Slider>().value = SettingManager.GetValue<int>(new string[] { "Control", "MoveLRSensitivity" + mControltype });
            mContent.Find("SensitivityNode/MoveNode/GimbalYawNode/Slider").GetComponent<Slider>().value = SettingManager.GetValue<int>(new string[] { "Control", "GimbalYawSensitivity" + mControltype });
            mContent.Find("SensitivityNode/MoveNode/GimbalPitchNode/Slider").GetComponent<Slider>().value = SettingManager.GetValue<int>(new string[] { "Control", "GimbalPitchSensitivity" + mControltype });

            // This block runs after the controller branches and overrides their 3D touch
            // visibility. On a device model starting with iphone (case-insensitive) the rows
            // follow Input.touchPressureSupported; on any other device they are hidden.
            if (SystemInfo.deviceModel.ToLower().StartsWith("iphone"))
            {
                mContent.Find("ForceTouchNode").gameObject.SetActive(Input.touchPressureSupported);
                mContent.Find("ForceTouchSensitivityNode").gameObject.SetActive(Input.touchPressureSupported);
                // 3D touch analytics are sent only on iPhones, whether or not pressure is
                // supported.
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_3d_touch" }, { "value", (isForceTouch ? 1 : 0).ToString() } });

            }
            else
            {
                mContent.Find("ForceTouchNode").gameObject.SetActive(false);
                mContent.Find("ForceTouchSensitivityNode").gameObject.SetActive(false);
            }



            //马达震动
            bool isHandheldVibrate = SettingManager.GetValue<bool>(new string[] { "Control", "HandheldVibrate" });
            mContent.Find("HandheldVibrateNode/SwitchButton").GetComponent<Toggle>().isOn = isHandheldVibrate;
        }

        //读取默认值
        private void GetChassisParam()
        {
            // Requests the speed level and, for each of the seven chassis parameters, its Config
            // key. SystemChassisSpeedLevel handles the level and pulls live values only at custom
            // level; the Config replies arrive in OnGetDJIMCConfigParamValue.
            mControl.PullValue(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel, SystemChassisSpeedLevel);

            // Config replies carry a min and max per parameter; the handler uses them to bound
            // sliders, clamp stored values and set half-maximum reset values.
            mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerMaxSpeedForwardConfig, OnGetDJIMCConfigParamValue);
            mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerMaxSpeedBackwardConfig, OnGetDJIMCConfigParamValue);
            mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerMaxSpeedLateralConfig, OnGetDJIMCConfigParamValue);
            mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerSlopSpeedYConfig, OnGetDJIMCConfigParamValue);
            mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerSlopSpeedXConfig, OnGetDJIMCConfigParamValue);
            mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerSlopBreakYConfig, OnGetDJIMCConfigParamValue);
            mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerSlopBreakXConfig, OnGetDJIMCConfigParamValue);
        }

        /// <summary>
        /// 枪
        /// </summary>
        /// <param name="type"></param>
        #region 武器
        public void OnGunFireType(int type)
        {
            // Tab 0 writes Gun=1 and ArmorEnable=0 at once. Tab 1 needs a working WaterGun device:
            // with one, the change waits for a confirm dialog; without one, a notice is shown and
            // the toggle goes back to tab 0 when it is dismissed.
            Debug.Log("OnGunFireType:" + type);
            if (type == 0)
            {
                ConfigurationManager.SetValue(0, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value" });
                ConfigurationManager.SetValue(1, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value" });

                RefreshUI();
            }
            else if (type == 1)
            {
                // The device list decides which dialog appears; for tab 1 the configuration is
                // written only inside the confirm callback.
                if (mControl.GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.WaterGun))
                {
                    InfoShow.ShowSelectPrompt(Languages.GetTextByKey("popup_guntype_watergun_warring_desc"), () =>
                    {
                        // ArmorEnable is turned back on only when BloodCalcEnable is 1; otherwise
                        // it keeps whatever value it had.
                        if (ConfigurationManager.GetValue<int>(new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value" }) == 1)
                        {
                            ConfigurationManager.SetValue(1, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value" });
                        }
                        ConfigurationManager.SetValue(0, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value" });
                        RefreshUI();
                    }, () =>
                    {
                        // Cancel writes no configuration. It resets the toggle to tab 0, then
                        // RefreshUI redraws from the stored Gun value.
                        transform.Find("Viewport/Content").Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(0);
                        RefreshUI();
                    }, Languages.GetTextByKey("popup_guntype_watergun_warring_title"), Languages.GetTextByKey("popup_guntype_watergun_warring_cancel_btn"), Languages.GetTextByKey("popup_guntype_watergun_warring_ok_btn"));
                }
                else
                {
                    // The prompt's callback only moves the toggle back to tab 0; the RefreshUI
                    // below is called straight after ShowPrompt, not from the callback.
                    InfoShow.ShowPrompt(Languages.GetTextByKey("popup_guntype_noconect_desc"), () =>
                    {
                        transform.Find("Viewport/Content").Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(0);
                    }, Languages.GetTextByKey("popup_guntype_noconect_title"), "");

                    RefreshUI();
                }
            }

            // Reached for every type, including tab 1 and unknown values, so touching the firing
            // type always stores safe mode as on.
            SettingManager.SetValue(true, new string[] { "Control", "SafeMode" });
        }

        public void OnGunFireSafeMode(bool value)
        {
            // Stores the flag and reports it to analytics; nothing is sent to the robot here.
            SettingManager.SetValue(value, new string[] { "Control", "SafeMode" });
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_safemode" }, { "value", (value ? 1 : 0).ToString() } });
        }

        #endregion

        #region 显示设置
        public void OnReticleType(int type)
        {
            // Stores the type as given; RefreshUI only recognises 0 and 1 when drawing the
            // toggles.
            SettingManager.SetValue(type, new string[] { "Display", "ReticleType" });
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_sight_type" }, { "value", type.ToString() } });

        }

        public void OnOpenReticleSettingView()
        {
            // Without a robot connection a prompt is shown and the reticle view stays closed.
            if (!mControl.IsConnect())
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_display_coordinate_desc_connect_tip"), null, Languages.GetTextByKey("common_popup_normal"), "");
                return;
            }

            // The reticle view is looked up as a child of this panel's grandparent.
            GameObject view = transform.parent.parent.Find("ReticleSettingView").gameObject;
            if (view != null)
            {
                view.SetActive(true);
            }
        }
        #endregion

        #region "移动速度设置"
        public void OnChassisSpeedDefault()
        {
            // Stores each reset value under its matching key. SetChassisParae then sends the same
            // seven values to the robot and moves the sliders. Before any Config reply these are
            // the field initialisers; afterwards each is half its reported maximum.
            for (int i = 0; i < mChassisSpeedDefaultString.Length; i++)
            {
                SettingManager.SetValue(mChassisSpeedDefault[i], new string[] { "Control", mChassisSpeedDefaultString[i] });
            }

            SetChassisParae(mChassisSpeedDefault);
        }

        public void OnSpeedType(int type)
        {
            // Tabs 0 to 2 are preset levels that collapse MoveSpeedNode to 138 and fade MoveNode
            // out while sliding it to y -100. Tab 3 is custom and opens the node to 976, fading
            // MoveNode in at y -150, all over 0.2 s.
            Transform mContent = transform.Find("Viewport/Content");

            RectTransform mNode = mContent.Find("MoveSpeedNode").GetComponent<RectTransform>();
            CanvasGroup mMoveNode = mContent.Find("MoveSpeedNode/MoveNode").GetComponent<CanvasGroup>();

            if (type == 0)//慢速模式
            {
                mNode.DOSizeDelta(new Vector2(1400f, 138f), 0.2f).SetEase(Ease.OutSine);
                mMoveNode.DOFade(0, 0.2f).SetEase(Ease.OutSine);
                mMoveNode.transform.DOLocalMoveY(-100, 0.2f).SetEase(Ease.OutSine);
            }
            else if (type == 1)//中速模式
            {
                mNode.DOSizeDelta(new Vector2(1400f, 138f), 0.2f).SetEase(Ease.OutSine);
                mMoveNode.DOFade(0, 0.2f).SetEase(Ease.OutSine);
                mMoveNode.transform.DOLocalMoveY(-100, 0.2f).SetEase(Ease.OutSine);
            }
            else if (type == 2)//高速模式
            {
                mNode.DOSizeDelta(new Vector2(1400f, 138f), 0.2f).SetEase(Ease.OutSine);
                mMoveNode.DOFade(0, 0.2f).SetEase(Ease.OutSine);
                mMoveNode.transform.DOLocalMoveY(-100, 0.2f).SetEase(Ease.OutSine);
            }
            else if (type == 3)//自定义模式
            {
                mNode.DOSizeDelta(new Vector2(1400f, 976f), 0.2f).SetEase(Ease.OutSine);
                mMoveNode.DOFade(1, 0.2f).SetEase(Ease.OutSine);
                mMoveNode.transform.DOLocalMoveY(-150, 0.2f).SetEase(Ease.OutSine);

            }
            // Robot levels are 1-based, so tab 0 sends level 1 and tab 3 sends level 4;
            // SystemChassisSpeedLevel maps replies back with value - 1.
            mControl.SendSystemChassisSpeedLevel(type + 1);
            // At custom level the seven stored values are sent after the level change and shown on
            // the sliders; the preset tabs send only the level.
            if (type == 3)////////////////自定义 使用存储的数值
            {
                float mMoveFBSpeed = SettingManager.GetValue<float>(new string[] { "Control", "ChassisMoveFSpeed" });
                float mMoveBSpeed = SettingManager.GetValue<float>(new string[] { "Control", "ChassisMoveBSpeed" });
                float mMoveACCSpeed = SettingManager.GetValue<float>(new string[] { "Control", "ChassisMoveACCSpeed" });
                float mMoveBrakeACC = SettingManager.GetValue<float>(new string[] { "Control", "ChassisMoveBrakeACCSpeed" });

                float mMoveLandSpaceSpeed = SettingManager.GetValue<float>(new string[] { "Control", "ChassisLandMoveSpeed" });
                float mMoveLandSpaceACCSpeed = SettingManager.GetValue<float>(new string[] { "Control", "ChassisLandMoveACCSpeed" });
                float mMoveLandSpaceBrakeACC = SettingManager.GetValue<float>(new string[] { "Control", "ChassisLandMoveBrakeACCSpeed" });

                // The array order must match SetChassisParae: forward, backward, acceleration,
                // brake, lateral speed, lateral acceleration, lateral brake.
                SetChassisParae(new float[] { mMoveFBSpeed, mMoveBSpeed, mMoveACCSpeed, mMoveBrakeACC, mMoveLandSpaceSpeed, mMoveLandSpaceACCSpeed, mMoveLandSpaceBrakeACC });
            }
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_move_speed" }, { "value", type.ToString() } });
        }

        /// <summary>
        /// 设置底盘参数
        /// </summary>
        /// <param name="pParams">速度下标 0 MoveF 1 MoveB 2 MoveAcc 3 BrakeAcc 4 MoveSpace 5 MoveSpaceAcc 6 MoveSpaceBrakeAcc</param>
        private void SetChassisParae(float[] pParams)
        {
            // Sends each entry to its robot key, then mirrors it on the custom sliders; pParams
            // needs at least seven entries or the indexing throws. Index 2 goes to SlopeY and
            // index 4 to MaxSpeedLateral, so the order differs from the key order used in
            // SystemChassisSpeedLevel.
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerMaxSpeedForward, pParams[0]);
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerMaxSpeedBackward, pParams[1]);
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerSlopeY, pParams[2]);
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerSlopeBreakY, pParams[3]);

            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerMaxSpeedLateral, pParams[4]);
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerSlopeX, pParams[5]);
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerSlopeBreakX, pParams[6]);


            Transform mContent = transform.Find("Viewport/Content");
            mContent.Find("MoveSpeedNode/MoveNode/MoveFNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[0]);
            mContent.Find("MoveSpeedNode/MoveNode/MoveBNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[1]);
            mContent.Find("MoveSpeedNode/MoveNode/AccNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[2]);
            mContent.Find("MoveSpeedNode/MoveNode/BrakeAccNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[3]);

            mContent.Find("MoveSpeedNode/MoveNode/MoveLandspaceNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[4]);
            mContent.Find("MoveSpeedNode/MoveNode/LandAccNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[5]);
            mContent.Find("MoveSpeedNode/MoveNode/LandBrakeAccNode/Slider").GetComponent<UICustomSlider>().SetValue(pParams[6]);
        }

        public void OnChassisMoveFrontSpeed(float value)
        {
            // Each chassis slider handler sends its value to one robot key and stores it under the
            // key that OnSpeedType reads at custom level, so the value is reapplied when custom is
            // chosen again.
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerMaxSpeedForward, value);
            SettingManager.SetValue(value, new string[] { "Control", "ChassisMoveFSpeed" });
        }

        public void OnChassisMoveBackSpeed(float value)
        {
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerMaxSpeedBackward, value);
            SettingManager.SetValue(value, new string[] { "Control", "ChassisMoveBSpeed" });
        }

        public void OnChassisMoveACCSpeed(float value)
        {
            // Acceleration goes to SlopeY, the same parameter whose SlopSpeedYConfig reply bounds
            // this slider.
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerSlopeY, value);
            SettingManager.SetValue(value, new string[] { "Control", "ChassisMoveACCSpeed" });
        }

        public void OnChassisMoveBrakeACCSpeed(float value)
        {
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerSlopeBreakY, value);
            SettingManager.SetValue(value, new string[] { "Control", "ChassisMoveBrakeACCSpeed" });
        }

        public void OnChassisLandSpaceSpeed(float value)
        {
            // The lateral speed goes to MaxSpeedLateral and is stored under the ChassisLand keys,
            // like the two lateral acceleration handlers below.
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerMaxSpeedLateral, value);
            SettingManager.SetValue(value, new string[] { "Control", "ChassisLandMoveSpeed" });
        }

        public void OnChassisLandSpaceACCSpeed(float value)
        {
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerSlopeX, value);
            SettingManager.SetValue(value, new string[] { "Control", "ChassisLandMoveACCSpeed" });
        }

        public void OnChassisLandSpaceBrakeACCSpeed(float value)
        {
            // The lateral brake pairs with SlopBreakXConfig on the range side and with reset index
            // 6.
            mControl.SendSystemChassisParam(BRIRERELKeys.BRIRERELMainControllerSlopeBreakX, value);
            SettingManager.SetValue(value, new string[] { "Control", "ChassisLandMoveBrakeACCSpeed" });
        }
        #endregion

        #region "控制设置"
        public void OnControllerType(int type)
        {
            // Maps the tab index to the stored controller code: tab 0 to 0, 1 to 3, 2 to 2, 3 to
            // 1. Any other index keeps the 0 from this first assignment.
            mControltype = 0;
            if (type == 0)
            {
                mControltype = 0;////手机
            }
            else if (type == 1)
            {
                mControltype = 3;////手柄
            }
            else if (type == 2)
            {
                mControltype = 2;////鼠标键盘
            }
            else if (type == 3)
            {
                mControltype = 1;////双摇杆
            }
            // RefreshUI then reloads the sensitivity mode and sliders from the keys of the new
            // code, since each controller code keeps its own set.
            SettingManager.SetValue(mControltype, new string[] { "Control", "Controller" });
            RefreshUI();
        }

        public void OnSensitivityMode(int type)
        {
            Transform mContent = transform.Find("Viewport/Content");

            RectTransform mNode = mContent.Find("SensitivityNode").GetComponent<RectTransform>();
            CanvasGroup mCanvasGroup = mContent.Find("SensitivityNode/MoveNode").GetComponent<CanvasGroup>();

            // Default mode sets the four current keys for this controller code to 50 but leaves
            // the Custom keys alone, so a later switch to custom restores the user's values. A
            // type other than 0 or 1 writes nothing and leaves the layout as it is.
            if (type == 0)//默认模式
            {
                SettingManager.SetValue(0, new string[] { "Control", "SensitivityMode" + mControltype });

                SettingManager.SetValue(50, new string[] { "Control", "MoveFBSensitivity" + mControltype });
                SettingManager.SetValue(50, new string[] { "Control", "MoveLRSensitivity" + mControltype });
                SettingManager.SetValue(50, new string[] { "Control", "GimbalYawSensitivity" + mControltype });
                SettingManager.SetValue(50, new string[] { "Control", "GimbalPitchSensitivity" + mControltype });

                // 1.0 equals 50 / 100 * 2, matching the stored 50; these sends reach the robot
                // only while the controller code is 3.
                UpdateGamePadParme(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityYaw, new BRIRERELFloatParamValue(1f));
                UpdateGamePadParme(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityPitch, new BRIRERELFloatParamValue(1f));

                mNode.DOSizeDelta(new Vector2(1400f, 138f), 0.2f).SetEase(Ease.OutSine);
                mCanvasGroup.DOFade(0f, 0.2f).SetEase(Ease.OutSine);
                mCanvasGroup.transform.DOLocalMoveY(-100, 0.2f).SetEase(Ease.OutSine);
            }
            else if (type == 1)//自定义模式
            {
                // Custom mode copies the four Custom keys into the current keys, shows them, and
                // sends yaw and pitch scaled by value / 100 * 2, e.g. a stored 75 becomes 1.5.
                SettingManager.SetValue(1, new string[] { "Control", "SensitivityMode" + mControltype });

                int mMoveFBSensitivity = SettingManager.GetValue<int>(new string[] { "Control", "MoveFBSensitivityCustom" + mControltype });
                int mMoveLRSensitivity = SettingManager.GetValue<int>(new string[] { "Control", "MoveLRSensitivityCustom" + mControltype });
                int mGimbalYawSensitivity = SettingManager.GetValue<int>(new string[] { "Control", "GimbalYawSensitivityCustom" + mControltype });
                int mGimbalPitchSensitivity = SettingManager.GetValue<int>(new string[] { "Control", "GimbalPitchSensitivityCustom" + mControltype });

                SettingManager.SetValue(mMoveFBSensitivity, new string[] { "Control", "MoveFBSensitivity" + mControltype });
                SettingManager.SetValue(mMoveLRSensitivity, new string[] { "Control", "MoveLRSensitivity" + mControltype });
                SettingManager.SetValue(mGimbalYawSensitivity, new string[] { "Control", "GimbalYawSensitivity" + mControltype });
                SettingManager.SetValue(mGimbalPitchSensitivity, new string[] { "Control", "GimbalPitchSensitivity" + mControltype });

                // The sliders are read back from storage instead of from the locals; the two agree
                // after the writes above.
                mContent.Find("SensitivityNode/MoveNode/MoveFBNode/Slider").GetComponent<Slider>().value = SettingManager.GetValue<int>(new string[] { "Control", "MoveFBSensitivity" + mControltype });
                mContent.Find("SensitivityNode/MoveNode/MoveLRNode/Slider").GetComponent<Slider>().value = SettingManager.GetValue<int>(new string[] { "Control", "MoveLRSensitivity" + mControltype });
                mContent.Find("SensitivityNode/MoveNode/GimbalYawNode/Slider").GetComponent<Slider>().value = SettingManager.GetValue<int>(new string[] { "Control", "GimbalYawSensitivity" + mControltype });
                mContent.Find("SensitivityNode/MoveNode/GimbalPitchNode/Slider").GetComponent<Slider>().value = SettingManager.GetValue<int>(new string[] { "Control", "GimbalPitchSensitivity" + mControltype });
                UpdateGamePadParme(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityYaw, new BRIRERELFloatParamValue((float)mGimbalYawSensitivity / (float)100 * mGimbalSensitivityFactor));
                UpdateGamePadParme(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityPitch, new BRIRERELFloatParamValue((float)mGimbalPitchSensitivity / (float)100 * mGimbalSensitivityFactor));

                // Opens the node to 688 and fades MoveNode in at y -150, the same layout RefreshUI
                // sets instantly for custom mode.
                mNode.DOSizeDelta(new Vector2(1400f, 688f), 0.2f).SetEase(Ease.OutSine);
                mCanvasGroup.DOFade(1f, 0.2f).SetEase(Ease.OutSine);
                mCanvasGroup.transform.DOLocalMoveY(-150, 0.2f).SetEase(Ease.OutSine);

            }


        }

        public void OnSensitivityDefault()
        {
            // Writes the same defaults (35, 35, 50, 40) to both the Custom and current keys, so
            // the reset holds in custom mode and survives a later switch between modes.
            SettingManager.SetValue(35, new string[] { "Control", "MoveFBSensitivityCustom" + mControltype });
            SettingManager.SetValue(35, new string[] { "Control", "MoveLRSensitivityCustom" + mControltype });
            SettingManager.SetValue(50, new string[] { "Control", "GimbalYawSensitivityCustom" + mControltype });
            SettingManager.SetValue(40, new string[] { "Control", "GimbalPitchSensitivityCustom" + mControltype });

            SettingManager.SetValue(35, new string[] { "Control", "MoveFBSensitivity" + mControltype });
            SettingManager.SetValue(35, new string[] { "Control", "MoveLRSensitivity" + mControltype });
            SettingManager.SetValue(50, new string[] { "Control", "GimbalYawSensitivity" + mControltype });
            SettingManager.SetValue(40, new string[] { "Control", "GimbalPitchSensitivity" + mControltype });
            // RefreshUI redraws the sliders and the layout for the current mode before the gamepad
            // values are sent.
            RefreshUI();

            // Yaw 50 gives 50 / 100 * 2 = 1.0 and pitch 40 gives 0.8, matching the stored
            // defaults.
            UpdateGamePadParme(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityYaw, new BRIRERELFloatParamValue(1f));
            UpdateGamePadParme(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityPitch, new BRIRERELFloatParamValue((float)40 / (float)100 * mGimbalSensitivityFactor));

        }

        public void OnMoveFrontBackSensitivity(float value)
        {
            // The slider value is truncated to int, e.g. 37.9 stores 37, and is written to both
            // current and Custom keys so custom mode keeps it.
            SettingManager.SetValue((int)value, new string[] { "Control", "MoveFBSensitivity" + mControltype });
            SettingManager.SetValue((int)value, new string[] { "Control", "MoveFBSensitivityCustom" + mControltype });
        }

        public void OnMoveLeftRightSensitivity(float value)
        {
            SettingManager.SetValue((int)value, new string[] { "Control", "MoveLRSensitivity" + mControltype });
            SettingManager.SetValue((int)value, new string[] { "Control", "MoveLRSensitivityCustom" + mControltype });
        }

        public void OnGimbalYawSensitivity(float value)
        {
            SettingManager.SetValue((int)value, new string[] { "Control", "GimbalYawSensitivity" + mControltype });
            SettingManager.SetValue((int)value, new string[] { "Control", "GimbalYawSensitivityCustom" + mControltype });
            // The gamepad send uses the untruncated float, so 37.9 sends 0.758 while 37 is stored.
            UpdateGamePadParme(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityYaw, new BRIRERELFloatParamValue(value / 100 * mGimbalSensitivityFactor));
        }

        public void OnGimbalPitchSensitivity(float value)
        {
            SettingManager.SetValue((int)value, new string[] { "Control", "GimbalPitchSensitivity" + mControltype });
            SettingManager.SetValue((int)value, new string[] { "Control", "GimbalPitchSensitivityCustom" + mControltype });
            UpdateGamePadParme(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityPitch, new BRIRERELFloatParamValue(value / 100 * mGimbalSensitivityFactor));
        }

        /// <summary>
        /// Only redraws the panel from storage; no setting is reset here.
        /// </summary>
        public void OnGimbalReverseDefault()
        {
            RefreshUI();
        }

        /// <summary>
        /// 陀螺仪
        /// </summary>
        /// <param name="value"></param>
        public void OnGyro(bool value)
        {
            // Shows or hides the sensitivity row right away instead of waiting for a RefreshUI.
            SettingManager.SetValue(value, new string[] { "Control", "Gyro" });
            mGyroSensitivityNode.SetActive(value);
        }

        public void OnGyroSensitivity(float value)
        {
            // Unlike the movement and gimbal sensitivities, this key has no controller-code
            // suffix, so all controller types share one gyro sensitivity.
            SettingManager.SetValue((int)value, new string[] { "Control", "GyroSensitivity" });
        }
        #endregion

        #region "高级设置"
        public void OnForceTouch(bool value)
        {
            SettingManager.SetValue(value, new string[] { "Control", "ForceTouch" });

            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_3d_touch" }, { "value", (value ? 1 : 0).ToString() } });

        }
        public void OnForceTouchSensitivity(float value)
        {
            // Truncated to int like the other sensitivity sliders, and also shared across
            // controller codes.
            SettingManager.SetValue((int)value, new string[] { "Control", "ForceTouchSensitivity" });
        }

        public void OnHandheldVibrate(bool value)
        {
            // Stored only; no robot command or analytics event is sent from here.
            SettingManager.SetValue(value, new string[] { "Control", "HandheldVibrate" });
        }
        #endregion

        /// <summary>
        /// 机器人连接回调
        /// </summary>
        /// <param name="args"></param>
        private void OnRobomasterConnection(params object[] args)
        {
            // Chassis parameters are pulled only while IControl reports a live connection; the
            // same event on a disconnect does nothing here.
            if (mControl.IsConnect())
            {
                GetChassisParam();
            }
        }

        private void OnGamePadConnect(params object[] args)
        {
            Debug.Log("ViewSettingControl OnGamePadConnect");
            // A gamepad connection redraws the whole panel from storage.
            RefreshUI();
        }

        /// <summary>
        /// 水弹枪模式
        /// </summary>
        /// <param name="args"></param>
        private void GunWaterGunFireMode(params object[] args)
        {
            Debug.Log("ViewSettingControl GunWaterGunFireMode:" + args[0]);
            // args[0] must be a BRIRERELWaterGunFireModeParamValue. Infrared selects tab 0 and
            // Analog selects tab 1. Other types leave the tab unchanged.
            mCurrentGunFireModeParamValue = (BRIRERELWaterGunFireModeParamValue)args[0];
            if (mCurrentGunFireModeParamValue.type == BRIRERELGunType.Infrared)
            {
                transform.Find("Viewport/Content").Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(0);
            }
            else if (mCurrentGunFireModeParamValue.type == BRIRERELGunType.WaterGun)
            {
                transform.Find("Viewport/Content").Find("WaterGunModeNode/TapToggle").GetComponent<TapToggle>().SetType(1);
            }
        }

        /// <summary>
        /// 车模式
        /// </summary>
        /// <param name="args"></param>
        private void SystemChassisSpeedLevel(params object[] args)
        {
            // args[0] must be a BRIRERELResult whose LongValue is the 1-based level; level L
            // selects tab L - 1, so 1 gives tab 0 and 4 gives tab 3.
            long mValue = ((BRIRERELResult)args[0]).Value.LongValue;
            Debug.Log("ViewSettingControl SystemChassisSpeedLevel:" + mValue);
            Transform mContent = transform.Find("Viewport/Content");
            RectTransform mNode = mContent.Find("MoveSpeedNode").GetComponent<RectTransform>();
            CanvasGroup mMoveNode = mContent.Find("MoveSpeedNode/MoveNode").GetComponent<CanvasGroup>();

            // A level outside 1 to 4 still reaches SetType (0 passes -1) but matches no branch
            // below, so the layout keeps its state.
            mContent.Find("MoveSpeedNode/TapToggle").GetComponent<TapToggle>().SetType((int)(mValue - 1));

            if (mValue == 1)//慢速模式
            {
                mNode.sizeDelta = new Vector2(1400f, 138f);
                mMoveNode.alpha = 0f;
            }
            else if (mValue == 2)//中速模式
            {
                mNode.sizeDelta = new Vector2(1400f, 138f);
                mMoveNode.alpha = 0f;
            }
            else if (mValue == 3)//高速模式
            {
                mNode.sizeDelta = new Vector2(1400f, 138f);
                mMoveNode.alpha = 0f;
            }
            else if (mValue == 4)//自定义模式
            {
                // Custom level opens the panel and pulls the seven live values;
                // OnGetDJIMCParamValue stores and shows each reply as it arrives.
                mNode.sizeDelta = new Vector2(1400f, 976f);
                mMoveNode.alpha = 1f;

                mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerMaxSpeedForward, OnGetDJIMCParamValue);
                mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerMaxSpeedBackward, OnGetDJIMCParamValue);
                mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerMaxSpeedLateral, OnGetDJIMCParamValue);
                mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerSlopeY, OnGetDJIMCParamValue);

                mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerSlopeX, OnGetDJIMCParamValue);
                mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerSlopeBreakY, OnGetDJIMCParamValue);
                mControl.PullValue(BRIRERELKeys.BRIRERELMainControllerSlopeBreakX, OnGetDJIMCParamValue);

            }

            // Analytics reports the tab index, consistent with what OnSpeedType sends.
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", new Dictionary<string, string>() { { "type", "control_move_speed" }, { "value", ((int)(mValue - 1)).ToString() } });


        }

        private void OnGetDJIMCParamValue(params object[] args)
        {
            // Replies can arrive after the panel is destroyed or hidden. Unity's overloaded null
            // check drops calls on a destroyed object, and activeSelf drops them while this object
            // is inactive, so such values are neither stored nor shown.
            if (this != null && gameObject.activeSelf)
            {
                Transform mContent = transform.Find("Viewport/Content");
                BRIRERELResult mBRIRERELResult = (BRIRERELResult)args[0];
                Debug.Log("OnGetDJIMCParamValue:" + mBRIRERELResult.Key + " V:" + mBRIRERELResult.Value.FloatValue);
                // Each recognised key writes the float to the SettingManager key that OnSpeedType
                // reads and to the matching slider; any other key is ignored.
                if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerMaxSpeedForward)
                {
                    float mSpeedF = mBRIRERELResult.Value.FloatValue;
                    SettingManager.SetValue(mSpeedF, new string[] { "Control", "ChassisMoveFSpeed" });
                    mContent.Find("MoveSpeedNode/MoveNode/MoveFNode/Slider").GetComponent<UICustomSlider>().SetValue(mSpeedF);
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerMaxSpeedBackward)
                {
                    float mSpeedB = mBRIRERELResult.Value.FloatValue;
                    SettingManager.SetValue(mSpeedB, new string[] { "Control", "ChassisMoveBSpeed" });
                    mContent.Find("MoveSpeedNode/MoveNode/MoveBNode/Slider").GetComponent<UICustomSlider>().SetValue(mSpeedB);
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerMaxSpeedLateral)
                {
                    float mSpeedLateral = mBRIRERELResult.Value.FloatValue;
                    SettingManager.SetValue(mSpeedLateral, new string[] { "Control", "ChassisLandMoveSpeed" });
                    mContent.Find("MoveSpeedNode/MoveNode/MoveLandspaceNode/Slider").GetComponent<UICustomSlider>().SetValue(mSpeedLateral);
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerSlopeY)
                {
                    float mSpeedAcc = mBRIRERELResult.Value.FloatValue;
                    SettingManager.SetValue(mSpeedAcc, new string[] { "Control", "ChassisMoveACCSpeed" });
                    mContent.Find("MoveSpeedNode/MoveNode/AccNode/Slider").GetComponent<UICustomSlider>().SetValue(mSpeedAcc);
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerSlopeX)
                {
                    float mAccLateral = mBRIRERELResult.Value.FloatValue;
                    SettingManager.SetValue(mAccLateral, new string[] { "Control", "ChassisLandMoveACCSpeed" });
                    mContent.Find("MoveSpeedNode/MoveNode/LandAccNode/Slider").GetComponent<UICustomSlider>().SetValue(mAccLateral);
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerSlopeBreakY)
                {
                    float mBrakeSpeedAcc = mBRIRERELResult.Value.FloatValue;
                    SettingManager.SetValue(mBrakeSpeedAcc, new string[] { "Control", "ChassisMoveBrakeACCSpeed" });
                    mContent.Find("MoveSpeedNode/MoveNode/BrakeAccNode/Slider").GetComponent<UICustomSlider>().SetValue(mBrakeSpeedAcc);
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerSlopeBreakX)
                {
                    float mBrakeSpeedAccLateral = mBRIRERELResult.Value.FloatValue;
                    SettingManager.SetValue(mBrakeSpeedAccLateral, new string[] { "Control", "ChassisLandMoveBrakeACCSpeed" });
                    mContent.Find("MoveSpeedNode/MoveNode/LandBrakeAccNode/Slider").GetComponent<UICustomSlider>().SetValue(mBrakeSpeedAccLateral);
                }
            }
        }

        private void OnGetDJIMCConfigParamValue(params object[] args)
        {
            // Uses the same destroyed-or-inactive guard as the value handler, so range replies
            // received while the panel is hidden are lost.
            if (this != null && gameObject.activeSelf)
            {
                Transform mContent = transform.Find("Viewport/Content");
                BRIRERELResult mBRIRERELResult = (BRIRERELResult)args[0];
                Debug.Log("OnGetDJIMCConfigParamValue:" + mBRIRERELResult.Key + " V:" + mBRIRERELResult.Value);
                // Each Config key bounds one slider. The stored value is clamped into [min, max],
                // e.g. 4.0 with a max of 3.5 becomes 3.5, the slider takes the range, and the
                // reset value becomes max / 2.
                if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerMaxSpeedForwardConfig)
                {
                    DJIMCConfigParamValue value = (DJIMCConfigParamValue)mBRIRERELResult.Value;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>(new string[] { "Control", "ChassisMoveFSpeed" }), value.minValue, value.maxValue), new string[] { "Control", "ChassisMoveFSpeed" });

                    UICustomSlider pSlider = mContent.Find("MoveSpeedNode/MoveNode/MoveFNode/Slider").GetComponent<UICustomSlider>();
                    pSlider.maxValue = value.maxValue;
                    pSlider.minValue = value.minValue;
                    mChassisSpeedDefault[0] = value.maxValue / 2;
                    // Ranges wider than 10 use whole-number steps, e.g. 0 to 50; narrower ones
                    // such as 0.5 to 3.5 allow fractions.
                    if (value.maxValue - value.minValue > 10)
                    {
                        pSlider.wholeNumbers = true;
                    }
                    else
                    {
                        pSlider.wholeNumbers = false;
                    }
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerMaxSpeedBackwardConfig)
                {
                    DJIMCConfigParamValue value = (DJIMCConfigParamValue)mBRIRERELResult.Value;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>(new string[] { "Control", "ChassisMoveBSpeed" }), value.minValue, value.maxValue), new string[] { "Control", "ChassisMoveBSpeed" });

                    UICustomSlider pSlider = mContent.Find("MoveSpeedNode/MoveNode/MoveBNode/Slider").GetComponent<UICustomSlider>();
                    pSlider.maxValue = value.maxValue;
                    pSlider.minValue = value.minValue;
                    mChassisSpeedDefault[1] = value.maxValue / 2;
                    if (value.maxValue - value.minValue > 10)
                    {
                        pSlider.wholeNumbers = true;
                    }
                    else
                    {
                        pSlider.wholeNumbers = false;
                    }
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerMaxSpeedLateralConfig)
                {
                    DJIMCConfigParamValue value = (DJIMCConfigParamValue)mBRIRERELResult.Value;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>(new string[] { "Control", "ChassisLandMoveSpeed" }), value.minValue, value.maxValue), new string[] { "Control", "ChassisLandMoveSpeed" });

                    UICustomSlider pSlider = mContent.Find("MoveSpeedNode/MoveNode/MoveLandspaceNode/Slider").GetComponent<UICustomSlider>();
                    pSlider.maxValue = value.maxValue;
                    pSlider.minValue = value.minValue;
                    // Lateral speed is reset index 4 because the arrays list forward, backward,
                    // acceleration and brake before the three lateral entries.
                    mChassisSpeedDefault[4] = value.maxValue / 2;
                    if (value.maxValue - value.minValue > 10)
                    {
                        pSlider.wholeNumbers = true;
                    }
                    else
                    {
                        pSlider.wholeNumbers = false;
                    }
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerSlopSpeedYConfig)
                {
                    DJIMCConfigParamValue value = (DJIMCConfigParamValue)mBRIRERELResult.Value;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>(new string[] { "Control", "ChassisMoveACCSpeed" }), value.minValue, value.maxValue), new string[] { "Control", "ChassisMoveACCSpeed" });

                    UICustomSlider pSlider = mContent.Find("MoveSpeedNode/MoveNode/AccNode/Slider").GetComponent<UICustomSlider>();
                    pSlider.maxValue = value.maxValue;
                    pSlider.minValue = value.minValue;
                    // Acceleration uses reset index 2, matching ChassisMoveACCSpeed in
                    // mChassisSpeedDefaultString.
                    mChassisSpeedDefault[2] = value.maxValue / 2;
                    if (value.maxValue - value.minValue > 10)
                    {
                        pSlider.wholeNumbers = true;
                    }
                    else
                    {
                        pSlider.wholeNumbers = false;
                    }
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerSlopSpeedXConfig)
                {
                    DJIMCConfigParamValue value = (DJIMCConfigParamValue)mBRIRERELResult.Value;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>(new string[] { "Control", "ChassisLandMoveACCSpeed" }), value.minValue, value.maxValue), new string[] { "Control", "ChassisLandMoveACCSpeed" });

                    UICustomSlider pSlider = mContent.Find("MoveSpeedNode/MoveNode/LandAccNode/Slider").GetComponent<UICustomSlider>();
                    pSlider.maxValue = value.maxValue;
                    pSlider.minValue = value.minValue;
                    mChassisSpeedDefault[5] = value.maxValue / 2;
                    if (value.maxValue - value.minValue > 10)
                    {
                        pSlider.wholeNumbers = true;
                    }
                    else
                    {
                        pSlider.wholeNumbers = false;
                    }
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerSlopBreakYConfig)
                {
                    DJIMCConfigParamValue value = (DJIMCConfigParamValue)mBRIRERELResult.Value;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>(new string[] { "Control", "ChassisMoveBrakeACCSpeed" }), value.minValue, value.maxValue), new string[] { "Control", "ChassisMoveBrakeACCSpeed" });

                    UICustomSlider pSlider = mContent.Find("MoveSpeedNode/MoveNode/BrakeAccNode/Slider").GetComponent<UICustomSlider>();
                    pSlider.maxValue = value.maxValue;
                    pSlider.minValue = value.minValue;
                    mChassisSpeedDefault[3] = value.maxValue / 2;
                    if (value.maxValue - value.minValue > 10)
                    {
                        pSlider.wholeNumbers = true;
                    }
                    else
                    {
                        pSlider.wholeNumbers = false;
                    }
                }
                else if (mBRIRERELResult.Key == BRIRERELKeys.BRIRERELMainControllerSlopBreakXConfig)
                {
                    DJIMCConfigParamValue value = (DJIMCConfigParamValue)mBRIRERELResult.Value;
                    SettingManager.SetValue(Mathf.Clamp(SettingManager.GetValue<float>(new string[] { "Control", "ChassisLandMoveBrakeACCSpeed" }), value.minValue, value.maxValue), new string[] { "Control", "ChassisLandMoveBrakeACCSpeed" });

                    UICustomSlider pSlider = mContent.Find("MoveSpeedNode/MoveNode/LandBrakeAccNode/Slider").GetComponent<UICustomSlider>();
                    pSlider.maxValue = value.maxValue;
                    pSlider.minValue = value.minValue;
                    mChassisSpeedDefault[6] = value.maxValue / 2;
                    if (value.maxValue - value.minValue > 10)
                    {
                        pSlider.wholeNumbers = true;
                    }
                    else
                    {
                        pSlider.wholeNumbers = false;
                    }
                }
            }
        }

        private void UpdateGamePadParme(BRIRERELKeys key, BRIRERELParamValue value)
        {
            // Gamepad parameters are sent only for controller code 3; for other codes nothing is
            // sent, though the callers have already stored their values.
            if (mControltype == 3)
            {
                mControl.SendGamePadParameter(key, value);
            }

        }

        private void UpdateMoveSpeed(params object[] args)
        {
            float mCurrentSpeed = (float)args[0];
            int mTypeIndex;
            if (mCurrentSpeed < slowSpeedMax)
            {
                mTypeIndex = 2;
            }
            else if (mCurrentSpeed < middleSpeedMax)
            {
                mTypeIndex = 1;
            }
            else
            {
                mTypeIndex = 0;
            }

            transform.Find("Viewport/Content/MoveSpeedNode/Dropdown").GetComponent<Dropdown>().value = mTypeIndex;
        }

        public void OnMoveSpeed(int type)
        {
            if (type == 0)
            {
                for (int i = 0; i < MoveSpeedParamsNumber; i++)
                {
                    BRIRERELFloatParamValue value = new BRIRERELFloatParamValue(fastSpeeds[i]);
                    BRIRERELCommandController.Instance().SetValueForKey((BRIRERELKeys)moveSpeedKeys[i], value, null);
                }
            }
            else if (type == 1)
            {
                for (int i = 0; i < MoveSpeedParamsNumber; i++)
                {
                    BRIRERELFloatParamValue value = new BRIRERELFloatParamValue(middleSpeeds[i]);
                    BRIRERELCommandController.Instance().SetValueForKey((BRIRERELKeys)moveSpeedKeys[i], value, null);
                }
            }
            else
            {
                for (int i = 0; i < MoveSpeedParamsNumber; i++)
                {
                    BRIRERELFloatParamValue value = new BRIRERELFloatParamValue(slowSpeeds[i]);
                    BRIRERELCommandController.Instance().SetValueForKey((BRIRERELKeys)moveSpeedKeys[i], value, null);
                }
            }
        }

        #region 操作说明
        public void OnControlNodeMobile()
        {
            // Each entry opens the tutorial panel on a fixed page: 1 here, 2 for the gamepad and 3
            // for PC.
            EventMachine.SendEvent(SettingEventID.ShowTutorialPanel, 1);
        }
        public void OnControlNodeGamePad()
        {
            EventMachine.SendEvent(SettingEventID.ShowTutorialPanel, 2);
        }
        public void OnControlNodePC()
        {
            EventMachine.SendEvent(SettingEventID.ShowTutorialPanel, 3);
        }

        #endregion
    }
}
