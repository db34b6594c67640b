/*
 * Runs the system settings panel. Awake fills labels and toggles from SettingManager and reports
 * the starting values as analytics events. It then gets an IControl for real or simulated mode and
 * subscribes to robot keys and EventMachine events, and OnDestroy removes those subscriptions.
 * Robot reports arrive through the listener callbacks, which cache state (battery, SD card,
 * recording, power timeout, gamepad firmware path, speaker language) and refresh the rows under
 * Viewport/Content. The public On… methods handle UI input: they read that cached state, check the
 * connection, often confirm through InfoShow prompts or a version-check event, then send commands
 * through IControl and log analytics.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using COMMON;
using System;
using System.Collections.Generic;
using Base.CONTROL;
using BRIREREL;

namespace Module.Setting.View
{
    using InfoShow = COMMON.InfoShow;
    public class ViewSettingSystem : MonoBehaviour
    {
        /// <summary>
        /// Robot controller obtained in Awake; every robot command, pull and listener in this class
        /// goes through it, so it must be set before Start or any UI handler runs.
        /// </summary>
        private IControl mControl;
        /// <summary>
        /// Last battery percentage reported by the robot; stays 0 until the first report, and is
        /// shown in the shutdown confirmation text.
        /// </summary>
        private int mBatteryPercent;
        /// <summary>
        /// Low-power timeout in seconds, refreshed from the robot's report and sent back when the
        /// power-mode toggle changes; 300 until the robot reports a value.
        /// </summary>
        private int lowPowerTime = 300;

        /// <summary>
        /// Firmware path from the latest gamepad version info; OnUpgradeGamePad passes it to the
        /// upgrade call, and it is null until that info arrives.
        /// </summary>
        private string mGamePadeFirmwarePath;
        /// <summary>
        /// App-side language type of the robot speaker, used to preselect the speaker-language
        /// picker; starts at 1 until the robot reports or the user picks.
        /// </summary>
        private int CurrentSystemSpeakerLanguageID = 1;

        /// <summary>
        /// Cached SD card and recording states from robot listeners; both start false, so
        /// OnSDCardFormat refuses to format until an insert report sets the first to true.
        /// </summary>
        private bool isSDCardInsert;
        private bool isRobotRecording;

        /// <summary>
        /// 强制设置功耗开关，不弹提示
        /// </summary>
        private bool isForceSetValue = false;

        /// <summary>
        /// Builds the initial UI state, then wires listeners; all rows are found by path under
        /// Viewport/Content, so renaming a node breaks the lookup.
        /// </summary>
        void Awake()
        {
            Transform content = transform.Find("Viewport/Content");
            ((Text)(content.Find("AppVersionNode/Text")).GetComponent<Text>()).text = Application.version;
            ((Text)(content.Find("LanguageNode/CurrentLan")).GetComponent<Text>()).text = Languages.GetTextByKey("setting_language_type_" + Languages.CurrentLanguageType.ToString());
            // The GPS and robot-info values are kept in locals because they are both shown on the
            // toggles and sent in the analytics events below.
            bool isToggled = SettingManager.GetValue<bool>("System", "GPS");
            ((Toggle)(content.Find("GPSNode/SwitchButton")).GetComponent<Toggle>()).isOn = isToggled;
            bool isRobotInfoToggled = SettingManager.GetValue<bool>("System", "BRIRERELRobotInfo");
            ((Toggle)(content.Find("BRIRERELRobotInfoNode/SwitchButton")).GetComponent<Toggle>()).isOn = isRobotInfoToggled;
            ((Toggle)(content.Find("PrintLogNode/SwitchButton")).GetComponent<Toggle>()).isOn = SettingManager.GetValue<bool>("System", "PrintLog");
            ((Toggle)(content.Find("ProductImproveNode/SwitchButton")).GetComponent<Toggle>()).isOn = SettingManager.GetValue<bool>("System", "ProductImprove");
            ((Toggle)(content.Find("MasteryTrackerNode/SwitchButton")).GetComponent<Toggle>()).isOn = SettingManager.GetValue<bool>("System", "MasteryTracker");

            // Each analytics event gets a fresh dictionary, so a dictionary handed to SendEvent is
            // never changed afterwards.
            Dictionary<string, string> info = null;

            info = new Dictionary<string, string>();
            info.Add("type", "system_language");
            info.Add("value", ((int)Languages.CurrentLanguageType).ToString());
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);

            info = new Dictionary<string, string>();
            info.Add("type", "system_gps_info");
            info.Add("value", (isToggled ? 1 : 0).ToString());
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);

            info = new Dictionary<string, string>();
            info.Add("type", "system_device_info");
            info.Add("value", (isRobotInfoToggled ? 1 : 0).ToString());
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);

            // Picks the simulated or real controller from GlobeValue.IsSimulator; every listener
            // below is attached to this instance.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);

            // Each listener passes this as owner; OnDestroy must remove the same key and handler
            // pairs.
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterConnection, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemFirmwareVersion, OnFirmwareVersion, this);

            mControl.AddListener(BRIRERELKeys.BRIRERELCameraSDCardRemaingSpaceInMB, OnGetCameraSDCardRemaingSpaceInMB, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELCameraSDCardIsFormatting, OnCameraSDCardIsFormatting, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELCameraSDCardIsInserted, OnIsSDCardInsert, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELCameraIsRecording, OnIsRobotRecording, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, OnLowPowerConsumption, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, OnBatteryPowerPercent, this);

            // Registered here in Awake, before Start sends the gamepad version request, so an
            // immediate reply reaches OnUpdateGamePadVersionInfo.
            EventMachine.Register(Module.FirmwareUpgrade.FUEventID.Event_GamePadAppFrimVersionInfo, OnUpdateGamePadVersionInfo);
            EventMachine.Register(COMMON.CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);
            // Called directly with the current connection state so speaker values are pulled right
            // away if the robot is already connected, without waiting for a connection change.
            OnRobomasterConnection(mControl.IsConnect());

        }
        /// <summary>
        /// Requests gamepad firmware info, applies the shared scroll sensitivity to every
        /// ScrollRect, including inactive ones, and sets the firmware row's visibility from the
        /// controller's current page.
        /// </summary>
        void Start()
        {
            // The answer comes back through Event_GamePadAppFrimVersionInfo, handled by
            // OnUpdateGamePadVersionInfo.
            EventMachine.SendEvent(Module.FirmwareUpgrade.FUEventID.Event_UIGetGamePadAppFirmVersion);
            foreach (ScrollRect virtual_scrollrect in transform.GetComponentsInChildren<ScrollRect>(true))
            {
                virtual_scrollrect.scrollSensitivity = GlobeValue.DefaultScrollSensitivity;
            }

            Transform content = transform.Find("Viewport/Content");

            // The firmware version row is shown only on the main and single player pages.
            BRIRERELAppPage currState = mControl.GetCurrState();
            if (currState == BRIRERELAppPage.Main || currState == BRIRERELAppPage.SinglePlayer)
            {
                (content.Find("FirmwareVersionNode")).gameObject.SetActive(true);
            }
            else
            {
                (content.Find("FirmwareVersionNode")).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Removes every listener and event registration made in Awake, so that callbacks no longer
        /// reach a destroyed view.
        /// </summary>
        void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterConnection, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemFirmwareVersion, OnFirmwareVersion, this);

            mControl.RemoveListener(BRIRERELKeys.BRIRERELCameraSDCardRemaingSpaceInMB, OnGetCameraSDCardRemaingSpaceInMB, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELCameraSDCardIsFormatting, OnCameraSDCardIsFormatting, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELCameraSDCardIsInserted, OnIsSDCardInsert, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELCameraIsRecording, OnIsRobotRecording, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent, OnBatteryPowerPercent, this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, OnLowPowerConsumption, this);

            EventMachine.Unregister(Module.FirmwareUpgrade.FUEventID.Event_GamePadAppFrimVersionInfo, OnUpdateGamePadVersionInfo);
            EventMachine.Unregister(COMMON.CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);

        }

        /// <summary>
        /// Ignores its arguments and checks IsConnect itself, so it works both as a listener and
        /// when Awake calls it; when connected it pulls speaker language and volume into
        /// SystemSpeakerLanguage and SystemSpeakerVolumn.
        /// </summary>
        private void OnRobomasterConnection(params object[] args)
        {
            if (mControl.IsConnect())
            {
                mControl.PullValue(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerLanguage, SystemSpeakerLanguage);
                mControl.PullValue(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerVolumn, SystemSpeakerVolumn);
            }


            Debug.Log("ViewSettingSystem OnRobomasterConnection");

        }

        /// <summary>
        /// Robot report: args[0] is the on flag and args[1] the timeout in seconds. The timeout is
        /// cached for OnSetPowerMode, the row is resized, and the timeout picker is set.
        /// </summary>
        private void OnLowPowerConsumption(params object[] args)
        {
            bool isOn = (bool)args[0];
            int time = (int)args[1];
            lowPowerTime = time;
            Transform PowerModeNode = transform.Find("Viewport/Content/PowerModeNode");
            PowerModeNode.Find("SwitchButton").GetComponent<Toggle>().isOn = isOn;

            // Switching on expands the row to 370 high and fades the timeout picker in; switching
            // off shrinks it to 250 and fades the picker out, both over 0.2 seconds.
            if (isOn)           //功耗模式开启
            {
                PowerModeNode.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400f, 370f), 0.2f).SetEase(Ease.OutQuad);
                PowerModeNode.Find("PowerModeOnTimeNode").GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetEase(Ease.OutQuad);

                Dictionary<string, string> info = new Dictionary<string, string>();
                info.Add("type", "system_lowpower");
                info.Add("value", "1");
                EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);
            }
            else
            {
                PowerModeNode.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400f, 250f), 0.2f).SetEase(Ease.OutQuad);
                PowerModeNode.Find("PowerModeOnTimeNode").GetComponent<CanvasGroup>().DOFade(0f, 0.2f).SetEase(Ease.OutQuad);

                Dictionary<string, string> info = new Dictionary<string, string>();
                info.Add("type", "system_lowpower");
                info.Add("value", "0");
                EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);
            }

            // Maps seconds to a picker index by upper bounds: 30 or less gives 0, up to 60 gives
            // 1, up to 180 gives 2, and anything higher gives 3. For example 45 gives 1, and 600
            // also gives 3.
            int type = 0;
            if (time <= 30)
            {
                type = 0;
            }
            else if (time <= 60)
            {
                type = 1;
            }
            else if (time <= 180)
            {
                type = 2;
            }
            else if (time <= 300)
            {
                type = 3;
            }
            else
            {
                type = 3;
            }
            // SetType only moves the picker; the chosen index is reported to analytics below only
            // when power mode is on.
            transform.Find("Viewport/Content/PowerModeNode/PowerModeOnTimeNode/TapToggle").GetComponent<TapToggle>().SetType(type);

            //当功耗开启时才发送TA
            if (isOn)
            {
                Dictionary<string, string> info = new Dictionary<string, string>();
                info.Add("type", "system_lowpower_time");
                info.Add("value", type.ToString());
                EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);
            }
        }
        /// <summary>
        /// Gamepad firmware report: args are need-upgrade flag, ensure flag, version text, progress
        /// and firmware path. The path is kept for OnUpgradeGamePad.
        /// </summary>
        void OnUpdateGamePadVersionInfo(params object[] args)
        {
            bool isNeed = (bool)args[0];
            bool isEnsure = (bool)args[1];
            string GamePadVersion = (string)args[2];
            int progress = (int)args[3];
            string firmware_path = (string)args[4];

            Debug.Log("OnUpdateGamePadVersionInfo----->" + isNeed + " " + isEnsure + " " + GamePadVersion + " " + progress + " " + firmware_path);
            mGamePadeFirmwarePath = firmware_path;

            Transform content = transform.Find("Viewport/Content");
            // Three outcomes. If an upgrade is needed, the rows are shown with the "upgrading"
            // status. Otherwise, if the info is confirmed, the rows are shown and progress 1
            // selects the plain Status node, any other value the "latest version" text. If neither
            // flag is set, both rows are hidden.
            if (isNeed)
            {
                (content.Find("FirmwareGamePadNode")).gameObject.SetActive(true);
                (content.Find("GamePadEmptyNode")).gameObject.SetActive(true);
                (content.Find("FirmwareGamePadNode/Name")).GetComponent<TextLanguages>().SetChangeCallback(delegate ()
                {
                    (content.Find("FirmwareGamePadNode/Name")).GetComponent<Text>().text = Languages.GetTextByKey("setting_system_gamepad_firmware_desc").Replace("XXX", GamePadVersion);
                });
                (content.Find("FirmwareGamePadNode/Status")).gameObject.SetActive(false);
                (content.Find("FirmwareGamePadNode/newStatus")).gameObject.SetActive(true);
                (content.Find("FirmwareGamePadNode/newStatus")).GetComponent<TextLanguages>().Key = "setting_system_gamepad_firmware_upgradding";
            }
            else
            {
                // The name callback repeats the one above: it fills the name label with the
                // localized description, with "XXX" replaced by the version string captured here.
                if (isEnsure)
                {
                    (content.Find("FirmwareGamePadNode")).gameObject.SetActive(true);
                    (content.Find("GamePadEmptyNode")).gameObject.SetActive(true);
                    (content.Find("FirmwareGamePadNode/Name")).GetComponent<TextLanguages>().SetChangeCallback(delegate ()
                    {
                        (content.Find("FirmwareGamePadNode/Name")).GetComponent<Text>().text = Languages.GetTextByKey("setting_system_gamepad_firmware_desc").Replace("XXX", GamePadVersion);
                    });
                    if (progress == 1)
                    {
                        (content.Find("FirmwareGamePadNode/Status")).gameObject.SetActive(true);
                        (content.Find("FirmwareGamePadNode/newStatus")).gameObject.SetActive(false);
                    }
                    else
                    {
                        (content.Find("FirmwareGamePadNode/Status")).gameObject.SetActive(false);
                        (content.Find("FirmwareGamePadNode/newStatus")).gameObject.SetActive(true);
                        (content.Find("FirmwareGamePadNode/newStatus")).GetComponent<TextLanguages>().Key = "setting_system_gamepad_firmware_lastvesion";
                    }
                }
                else
                {
                    (content.Find("FirmwareGamePadNode")).gameObject.SetActive(false);
                    (content.Find("GamePadEmptyNode")).gameObject.SetActive(false);
                }
            }

        }

        void OnGamePadConnect(params object[] args)
        {
        }

        /// <summary>
        /// Writes the robot firmware version string, args[0], into the firmware row.
        /// </summary>
        private void OnFirmwareVersion(params object[] args)
        {
            (transform.Find("Viewport/Content/FirmwareVersionNode/Text")).GetComponent<Text>().text = (string)args[0];
        }

        void OnIsNeedFirmwareUpgrade(params object[] args)
        {
        }

        /// <summary>
        /// Shows the remaining SD space, args[0], with a " MB" suffix; for example 2048 becomes
        /// "2048 MB".
        /// </summary>
        void OnGetCameraSDCardRemaingSpaceInMB(params object[] args)
        {
            (transform.Find("Viewport/Content/SDCardNode/Text")).GetComponent<Text>().text = args[0].ToString() + " MB";
        }

        /// <summary>
        /// Shows the waiting overlay while the robot reports formatting and closes it when the
        /// report turns false.
        /// </summary>
        void OnCameraSDCardIsFormatting(params object[] args)
        {
            if ((bool)args[0])
                Waitting.ShowWaitting(Languages.GetTextByKey("setting_system_sdcardreseting_toast"));
            else
                Waitting.CloseWitting();
        }

        void OnIsSDCardInsert(params object[] args)
        {
            isSDCardInsert = (bool)args[0];

            Debug.Log("ViewSettingSystem------>OnIsSDCardInsert:" + isSDCardInsert);
        }

        void OnIsRobotRecording(params object[] args)
        {
            isRobotRecording = (bool)args[0];
        }
        /// <summary>
        /// Pull result for the speaker language: the robot's numeric value is converted to the
        /// app's language type, cached for the picker and shown, with zh using its own label key
        /// instead of the generic language-name key.
        /// </summary>
        void SystemSpeakerLanguage(params object[] args)
        {
            var broadcast = (BRIRERELResult)args[0];
            long type = broadcast.Value.LongValue;
            BRIRERELLanguageType brirerelLanguageType = (BRIRERELLanguageType)((int)type);
            brirerelLanguageType = Languages.RobotLanguageType2AppLanguageType(brirerelLanguageType);
            type = (int)brirerelLanguageType;
            Debug.Log("ViewSettingSystem SystemSpeakerLanguage:" + type);
            CurrentSystemSpeakerLanguageID = (int)type;
            Transform content = transform.Find("Viewport/Content");
            if (brirerelLanguageType == BRIRERELLanguageType.zh)
            {
                (content.Find("DeviceLanguageNode/CurrentLan")).GetComponent<Text>().text = Languages.GetTextByKey("setting_system_voice_cn_btn");
            }
            else
            {
                (content.Find("DeviceLanguageNode/CurrentLan")).GetComponent<Text>().text = Languages.GetTextByKey("setting_language_type_" + brirerelLanguageType.ToString());
            }

            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("type", "system_voice_language");
            info.Add("value", type.ToString());
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);
        }

        /// <summary>
        /// Pull result for the speaker volume: the slider is set to the robot's value and the value
        /// is reported to analytics.
        /// </summary>
        void SystemSpeakerVolumn(params object[] args)
        {
            var broadcast = (BRIRERELResult)args[0];
            long volume = broadcast.Value.LongValue;
            Debug.Log("ViewSettingSystem SystemSpeakerVolumn:" + volume);
            (transform.Find("Viewport/Content").Find("DeviceAudioNode/Slider")).GetComponent<UICustomSlider>().SetValue(volume);


            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("type", "system_robot_volume");
            info.Add("value", volume.ToString());
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);
        }

        void OnBatteryPowerPercent(params object[] args)
        {
            mBatteryPercent = (int)args[0];
        }
        /// <summary>
        /// Shutdown flow: if not connected, it only shows a notice. Otherwise it runs the version
        /// check and, only on success, asks for confirmation before sending the shutdown command.
        /// </summary>
        public void OnRobotShutDown()
        {
            if (!mControl.IsConnect())
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_connect_notconnect_desc"),
                    null, Languages.GetTextByKey("common_popup_normal"));
                return;
            }

            //先校验固件版本
            Action<bool> ret = (bool res) =>
            {
                if (res)
                {
                    string content;
                    // At 20% or less the recharge wording is used; for example 15 gives the
                    // recharge text with "XXX" replaced by "15%", while 21 uses the normal text.
                    if (mBatteryPercent <= 20)
                        content = Languages.GetTextByKey("setting_system_poweroff_popup_recharge_subtitle").Replace("XXX", mBatteryPercent + "%");
                    else
                        content = Languages.GetTextByKey("setting_system_poweroff_popup_normal_subtitle").Replace("XXX", mBatteryPercent + "%");

                    InfoShow.ShowSelectPrompt(content, () =>
                    {
                        Debug.Log("发送关机命令");
                        // The waiting flag is raised before the shutdown command and cleared in
                        // its callback whatever the result b is.
                        COMMON.Waitting.Value = true;
                        mControl.SendRobotShutdown((bool b) =>
                        {
                            Waitting.Value = false;
                        });
                    }, null, Languages.GetTextByKey("setting_system_poweroff_popup_title"));
                }
            };
            // The check event receives the version string and the callback; the dialog appears
            // only if the callback is invoked with true.
            EventMachine.SendEvent(CommonEventID.Event_CheckFunctionVersionIsVaild, "00.05.0028", ret);
        }

        /// <summary>
        /// Ui设置功耗
        /// </summary>
        /// <param name="value"></param>
        public void OnSetPowerMode(bool value)
        {
            // One-shot flag: the call right after the flag is set is swallowed and the flag is
            // cleared. It is set just before the toggle is forced off below, and Unity raises a
            // Toggle's onValueChanged when isOn changes.
            if (isForceSetValue)
            {
                isForceSetValue = false;
                return;
            }

            Transform PowerModeNode = transform.Find("Viewport/Content/PowerModeNode");

            // While disconnected, only the row animation follows the toggle and nothing is sent to
            // the robot.
            if (!mControl.IsConnect())
            {
                if (value)
                {
                    PowerModeNode.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400f, 370f), 0.2f).SetEase(Ease.OutQuad);
                    PowerModeNode.Find("PowerModeOnTimeNode").GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetEase(Ease.OutQuad);
                }
                else
                {
                    PowerModeNode.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400f, 250f), 0.2f).SetEase(Ease.OutQuad);
                    PowerModeNode.Find("PowerModeOnTimeNode").GetComponent<CanvasGroup>().DOFade(0f, 0.2f).SetEase(Ease.OutQuad);
                }
                return;
            }

            // When connected, the version check decides: on success the new on/off state is sent
            // with the cached timeout; on failure the row collapses and the toggle is forced off.
            Action<bool> ret = (bool res) =>
            {
                if (res)
                {
                    if (!value)
                    {
                        mControl.SetLowPowerConsumption(false, lowPowerTime, null);
                    }
                    else
                    {
                        mControl.SetLowPowerConsumption(true, lowPowerTime, null);
                    }
                }
                else        //修改前还原
                {
                    PowerModeNode.GetComponent<RectTransform>().DOSizeDelta(new Vector2(1400f, 250f), 0.2f).SetEase(Ease.OutQuad);
                    PowerModeNode.Find("PowerModeOnTimeNode").GetComponent<CanvasGroup>().DOFade(0f, 0.2f).SetEase(Ease.OutQuad);
                    isForceSetValue = true;
                    PowerModeNode.Find("SwitchButton").GetComponent<Toggle>().isOn = false;
                }
            };
            EventMachine.SendEvent(CommonEventID.Event_CheckFunctionVersionIsVaild, "00.05.0028", ret);

        }
        /// <summary>
        /// Ui设置持续时间
        /// </summary>
        /// <param name="value"></param>
        public void OnSetPowerModeOnTime(int type)
        {
            EventMachine.SendEvent(CommonEventID.Event_CheckFunctionVersionIsVaild, "00.05.0028");
            int time = 300;
            if (type == 0)
            {
                time = 30;
            }
            else if (type == 1)
            {
                time = 60;
            }
            else if (type == 2)
            {
                time = 180;
            }
            else if (type == 3)
            {
                time = 300;
            }
            mControl.SetLowPowerConsumption(true, time, null);
        }

        /// <summary>
        /// The app-language list is built in Enum.GetValues order, which is sorted by value, and
        /// the chosen index is cast straight back to the enum, so list position must equal the enum
        /// value.
        /// </summary>
        public void OnChangeLanguage()
        {
            List<string> strs = new List<string>();
            Array languages = Enum.GetValues(typeof(BRIRERELLanguageType));
            foreach (BRIRERELLanguageType tId in languages)
            {
                strs.Add(Languages.GetTextByKey("setting_language_type_" + tId.ToString()));
            }

            Action<int> callback = (int type) =>
            {
                // Applies the language, stores its name under System/Language and refreshes the
                // label. No SaveSettingToXML call is made here.
                Languages.SetCurrentLanguageType((BRIRERELLanguageType)type);
                SettingManager.SetValue(Languages.CurrentLanguageType.ToString(), "System", "Language");
                (transform.Find("Viewport/Content").Find("LanguageNode/CurrentLan")).GetComponent<Text>().text = Languages.GetTextByKey("setting_language_type_" + Languages.CurrentLanguageType.ToString());

                Dictionary<string, string> info = new Dictionary<string, string>();
                info.Add("type", "system_language");
                info.Add("value", type.ToString());
                EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);
            };
            InfoShow.ShowMultiSelectPrompt(strs, (int)Languages.CurrentLanguageType,
                callback, null, Languages.GetTextByKey("setting_system_language_popup_title"));
        }

        /// <summary>
        /// The speaker list leaves out zhHant and uses the special label for zh, so list positions
        /// differ from enum values from index 3 on.
        /// </summary>
        public void OnSpeakerLanguageType()
        {
            List<string> strs = new List<string>();
            Array languages = Enum.GetValues(typeof(BRIRERELLanguageType));
            foreach (BRIRERELLanguageType tId in languages)
            {
                if (tId != BRIRERELLanguageType.zhHant) // skip zhHant
                {
                    if (tId == BRIRERELLanguageType.zh)
                    {
                        strs.Add(Languages.GetTextByKey("setting_system_voice_cn_btn"));
                    }
                    else
                    {
                        strs.Add(Languages.GetTextByKey("setting_language_type_" + tId.ToString()));
                    }
                }
            }
            Action<int> callback = (int type) =>
            {
                // Picker index to enum value: indices 3 and above are raised by one, so picking
                // index 3 sends enum value 4, while 0 to 2 pass through unchanged.
                if (type >= 3)
                {
                    type += 1; //我们机器人开始天3
                }
                BRIRERELLanguageType langType = (BRIRERELLanguageType)type;
                mControl.SendDeviceSpeakerLanguage(langType);
                CurrentSystemSpeakerLanguageID = type;
                Transform content = transform.Find("Viewport/Content");
                if (langType == BRIRERELLanguageType.zh)
                {
                    (content.Find("DeviceLanguageNode/CurrentLan")).GetComponent<Text>().text = Languages.GetTextByKey("setting_system_voice_cn_btn");
                }
                else
                {
                    (content.Find("DeviceLanguageNode/CurrentLan")).GetComponent<Text>().text = Languages.GetTextByKey("setting_language_type_" + langType.ToString());
                }
            };

            // Reverse of the shift in the callback: a stored ID of 4 preselects index 3, while IDs
            // below 3 are used as indices unchanged.
            int type3 = CurrentSystemSpeakerLanguageID;
            if (type3 >= 3)
            {
                type3 -= 1; //我们机器人开始天3
            }
            InfoShow.ShowMultiSelectPrompt(strs, type3,
                callback, null, Languages.GetTextByKey("setting_system_voice_popup_title"));
        }

        /// <summary>
        /// The slider's float is truncated toward zero when cast to long, so 42.7 is sent as 42.
        /// </summary>
        public void OnSpeakerVolume(float value)
        {
            Debug.Log("OnSpeakerVolume:" + value);
            mControl.SendDeviceSpeakerVolumn((long)value);
        }

        /// <summary>
        /// Only raises the firmware-upgrade logic event with true; this view does no connection
        /// check or prompt for it.
        /// </summary>
        public void OnFirmwareUpgrade()
        {
            EventMachine.SendEvent(CommonEventID.Event_Logic_FirmwareUpgrade, true);
        }

        /// <summary>
        /// This method and the two after it follow one pattern: if not connected, show a specific
        /// notice and stop; otherwise open the matching module view and log a usage event.
        /// </summary>
        public void OnMotorAddress()
        {
            if (!mControl.IsConnect())
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("motor_address_toast_connect_tip"),
                     null, Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_MotorAddress);

            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("type", "motor_address");
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", info);
        }

        public void OnArmorAddress()
        {
            if (!mControl.IsConnect())
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("popup_armor_info2_desc"),
                     null, Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_ArmorAddress);

            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("type", "armor_address");
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", info);
        }

        public void OnGimbalChassisCalibrate()
        {
            if (!mControl.IsConnect())
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_popup_calibrate_connect_tip"),
                     null, Languages.GetTextByKey("common_popup_normal"));
                return;
            }
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_GimbalChassisCalibrate);

            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("type", "gimbal_chassis_calibrate");
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", info);
        }

        /// <summary>
        /// Guards run in order: connection, card inserted, not recording. Only when all three pass
        /// does the confirmation appear, and the format command is sent only on confirm.
        /// </summary>
        public void OnSDCardFormat()
        {
            if (!mControl.IsConnect())
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_popup_cardreset_connect_tip"),
                     null, Languages.GetTextByKey("common_popup_normal"));
                return;
            }

            if (!isSDCardInsert)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_sdcard_not_insert"),
                   null, Languages.GetTextByKey("common_popup_normal"));
                return;
            }

            if (isRobotRecording)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_sdcardreset_recording"),
                  null, Languages.GetTextByKey("common_popup_normal"));
                return;
            }

            COMMON.InfoShow.ShowSelectPrompt(Languages.GetTextByKey("popup_sdformatt_desc"), () =>
            {
                mControl.SendSDCardFormat();
            }, null, Languages.GetTextByKey("setting_system_sdcardreset_btn"));

        }

        /// <summary>
        /// After confirmation, starts the gamepad upgrade with the path cached from the last
        /// version info, switches the row to the "upgrading" status at once and shows a start
        /// toast.
        /// </summary>
        public void OnUpgradeGamePad()
        {

            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system_gamepad_upgrade_popup"),
            () =>
            {
                BRIRERELControllerManager.Instance().GetFirmwareController().SendStartGamePadFirmwareUpgrade(mGamePadeFirmwarePath);
                Transform content = transform.Find("Viewport/Content");
                (content.Find("FirmwareGamePadNode/Status")).gameObject.SetActive(false);
                (content.Find("FirmwareGamePadNode/newStatus")).gameObject.SetActive(true);
                (content.Find("FirmwareGamePadNode/newStatus")).GetComponent<TextLanguages>().Key = "setting_system_gamepad_firmware_upgradding";
                Toast.MakeMessage(Languages.GetTextByKey("setting_system_gamepad_upgrade_start_toast"), ToastSheme.Sucess);
            }
            , null, Languages.GetTextByKey("setting_system_gamepad_upgrade_popup_title"), Languages.GetTextByKey("setting_system_gamepad_upgrade_popup_cancel_btn"), Languages.GetTextByKey("setting_system_gamepad_upgrade_popup_upgrade_btn"));
        }
        /// <summary>
        /// Raises the tutorial reset event, shows a success toast and counts both reset statistics,
        /// with no confirmation step.
        /// </summary>
        public void OnResetTutorial()
        {
            EventMachine.SendEvent(CommonEventID.Event_ResetTutorial);
            Toast.MakeMessage(Languages.GetTextByKey("setting_system_reset_tutorial_sucess"), ToastSheme.Sucess);

            StatisticManager.Count(StatisticType.ResetNoviceGuide);
            StatisticManager.Count(StatisticType.ResetNoviceProgram);

        }

        /// <summary>
        /// Stores the GPS choice and reports it as 1 or 0 to analytics, using the same event type
        /// that Awake uses for the starting value.
        /// </summary>
        public void OnGPS(bool value)
        {
            SettingManager.SetValue(value, "System", "GPS");

            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("type", "system_gps_info");
            info.Add("value", (value ? 1 : 0).ToString());
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);
        }
        /// <summary>
        /// Same pattern as OnGPS, for the robot-info setting.
        /// </summary>
        public void OnBRIRERELRobotInfo(bool value)
        {
            SettingManager.SetValue(value, "System", "BRIRERELRobotInfo");

            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("type", "system_device_info");
            info.Add("value", (value ? 1 : 0).ToString());
            EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_function_value", info);
        }
        /// <summary>
        /// This setting and the two after it are written to XML right after SetValue.
        /// </summary>
        public void OnPrintLog(bool value)
        {
            SettingManager.SetValue(value, "System", "PrintLog");
            SettingManager.SaveSettingToXML();
        }
        public void OnProductImprove(bool value)
        {
            SettingManager.SetValue(value, "System", "ProductImprove");
            SettingManager.SaveSettingToXML();
        }

        public void OnMasteryTracker(bool value)
        {
            SettingManager.SetValue(value, "System", "MasteryTracker");
            SettingManager.SaveSettingToXML();
        }
        /// <summary>
        /// Opens the privacy policy URL for the current app language, falling back to the en URL
        /// when that lookup returns null or empty.
        /// </summary>
        public void OnPrivacyTerms()
        {
            string link = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(BRIRERELServerURL.UserCenterPrivacyPolicy, COMMON.Languages.CurrentLanguageType, false);
            if (string.IsNullOrEmpty(link))
            {
                link = BRIRERELServerURLManager.defaultManager().GetURLStringWithLanguage(BRIRERELServerURL.UserCenterPrivacyPolicy, COMMON.BRIRERELLanguageType.en, false);
            }
            Application.OpenURL(link);
        }
    }
}
