/*
 * Sets up app-wide settings when the system starts. It loads the setting and configuration XML,
 * picks and loads the UI language, and sends the stored gimbal sensitivities to the controller. It
 * shows the privacy policy view until a PrivacyPolicy key exists. It then handles gamepad
 * connection, camera time sync, privacy requests, tutorial resets and logout, and stop removes the
 * controller listeners and event registrations that start added. The product-improve setting is
 * watched from a delayed clock, and opting in sends one analytic event.
 */
using UnityEngine;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using LOGIC;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Module.Setting.System
{
    using InfoShow = COMMON.InfoShow;
    /// <summary>
    /// Lifecycle system: start must run before stop, because stop uses the mControl that start
    /// assigns.
    /// </summary>
    public class SystemSetting : LOGIC.ISystem
    {
        IControl mControl;

        /// <summary>
        /// Last product-improve value seen by OnEnableAnalytic; it means something only once
        /// isInitEnableAnalytic is true.
        /// </summary>
        bool isEnableAnalytic = false;
        bool isInitEnableAnalytic = false;
        
        public void start()
        {
            // Settings and configuration are loaded before anything below reads them with
            // GetValue.
            SettingManager.LoadSettingFormXML();
            ConfigurationManager.LoadConfigurationFormXml();
            string lan = SettingManager.GetValue<string>("System", "Language");
            if (string.IsNullOrEmpty(lan))
            {
                Languages.SetCurrentLanguageType(BRIRERELLanguageType.en);
            }
            else
            {
                BRIRERELLanguageType enlan = BRIRERELLanguageType.en;
                // The stored name is parsed without regard to case, and the codes cn and jp are
                // mapped by hand when parsing fails. Any other string that can't be parsed keeps
                // the value TryParse writes on failure, which is the enum's zero value and not the
                // en assigned above.
                if (!Enum.TryParse<BRIRERELLanguageType>(lan, true, out enlan))
                {
                    if (lan.Equals("cn"))
                    {
                        enlan = BRIRERELLanguageType.zh;
                    }
                    else if (lan.Equals("jp"))
                    {
                        enlan = BRIRERELLanguageType.ja;
                    }
                }

                Languages.SetCurrentLanguageType(enlan);
            }

            // Runs after the current language is set, so the file for that language is the one
            // loaded.
            Languages.LoadLanguageFile();

            mControl = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            // Gimbal sensitivity is stored as a percentage and scaled by this maximum: a stored
            // yaw of 50 sends 50 / 100 * 2 = 1.0. The same 2 is written to Control/Controller, and
            // OnGamePadConnect later writes 3 there on connect.
            int MaxSensitivity = 2;
            SettingManager.SetValue(MaxSensitivity, "Control", "Controller");
            // The key read is GimbalYawSensitivity3, because the int is appended to the string.
            int yawSen = SettingManager.GetValue<int>("Control", "GimbalYawSensitivity" + (int) 3);
            mControl.SendGamePadParameter(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityYaw,
                new BRIRERELFloatParamValue((yawSen / 100.0f) * MaxSensitivity));
            int pitchSen = SettingManager.GetValue<int>("Control", "GimbalPitchSensitivity" + (int) 3);
            mControl.SendGamePadParameter(BRIRERELKeys.BRIRERELRobomasterGamePadCtrlSensitivityPitch,
                new BRIRERELFloatParamValue((pitchSen / 100.0f) * MaxSensitivity));
            
            // Each AddListener and Register here has a matching removal in stop with the same key
            // and handler.
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection,OnGamePadConnect,this);
            mControl.AddListener(BRIRERELKeys.BRIRERELCameraIsTimeSynced, OnCameraIsTimeSynced,this);
            EventMachine.Register(CommonEventID.Event_PrivicayRequest, OnPrivacyRequest);
            EventMachine.Register(CommonEventID.Event_ResetTutorial, OnResetTutorial);
            // The privacy policy shows until it is accepted (ViewPrivacyPolicy.OnOKButton).
            if (!BRIRERELPlayerPrefs.HasKey("PrivacyPolicy"))
            {
                GameObject.Instantiate(Resources.Load<GameObject>("ViewPrivacyPolicy"), UI.UIViewRoot.Instance.transform).name = "ViewPrivacyPolicy";
            }

            EventMachine.Register(CommonEventID.Event_Logic_Logout, OnUserLogout);
            
            // Deferred through a clock created with 2 seconds. The listener is attached first,
            // then the value just read is written back to the same key, so the stored setting
            // itself does not change.
            Singleton<ClockMachine>.It.CreateClock(2f, () =>
            {
                var systemImproveSetting = SettingManager.GetSettingData("System", "ProductImprove");
                systemImproveSetting.StartListener(OnEnableAnalytic);
                SettingManager.SetValue(systemImproveSetting.GetValue<bool>(),"System", "ProductImprove");
            });
        }

        public void stop()
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterGamePadConnection,OnGamePadConnect,this);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELCameraIsTimeSynced, OnCameraIsTimeSynced,this);
            EventMachine.Unregister(CommonEventID.Event_PrivicayRequest, OnPrivacyRequest);
            EventMachine.Unregister(CommonEventID.Event_ResetTutorial, OnResetTutorial);
            EventMachine.Unregister(CommonEventID.Event_Logic_Logout, OnUserLogout);
        }

        public void update()
        {

        }

        void OnUserLogout(params object []args)
        {
            // Logging out turns the System/MasteryTracker setting off.
            SettingManager.SetValue(false,"System", "MasteryTracker");
        }

        /// <summary>
        /// Sends the join-product-improve analytic event only when the value turns true. The first
        /// call primes isEnableAnalytic with the opposite value, so that call always counts as a
        /// change: a first true sends the event and a first false sends nothing. After that, true
        /// followed by true sends nothing, and false then true sends it again.
        /// </summary>
        private void OnEnableAnalytic(object value)
        {
            if (!isInitEnableAnalytic)
            {
                isEnableAnalytic = !(bool)value;
                isInitEnableAnalytic = true;
            }
            
            if (((bool)value) != isEnableAnalytic)
            {
                if ((bool) value)
                {
                    Dictionary<string, string> d = new Dictionary<string, string>();
                    d.Add("type", "Yes");
                    Base.Analytic.AnalyticTool.Event("rm_app_join_product_improve",d);
                }
                
                isEnableAnalytic = (bool) value;
            }
        }
        /// <summary>
        /// Is the GamePad attached
        /// </summary>
        void OnGamePadConnect(params object[] args)
        {
            Debug.Log("SystemSetting OnGamePadConnect");
            int SystemSensitivity = SettingManager.GetValue<int>("Control", "Controller");
            // args[0] is the connection flag. On connect, Control/Controller becomes 3; a
            // disconnect leaves it as it was. The flag is broadcast in both cases.
            if ((bool)args[0])
            {
                SettingManager.SetValue(3, "Control", "Controller");
            }
            EventMachine.SendEvent (COMMON.CommonEventID.Event_GamePadIsConnect,(bool)args[0]);
        }

        /// <summary>
        /// Initialize the camera time after successful connection
        /// </summary>
        void OnCameraIsTimeSynced(params object[] args)
        {
            // When the camera reports it is not synced, the device's local time is split into
            // year-to-second fields and set as the camera date.
            if (!(bool)args[0])
            {
                BRIRERELCameraDateParamValue dateParamValue = new BRIRERELCameraDateParamValue();
                dateParamValue.year = DateTime.Now.Year;
                dateParamValue.month = DateTime.Now.Month;
                dateParamValue.day = DateTime.Now.Day;
                dateParamValue.hour = DateTime.Now.Hour;
                dateParamValue.minute = DateTime.Now.Minute;
                dateParamValue.second = DateTime.Now.Second;
                Debug.Log("---------->SyncTime:" + dateParamValue.year + "-" + dateParamValue.month + "-" + dateParamValue.day + "-" + dateParamValue.hour + "-" + dateParamValue.minute + "-" +
                          dateParamValue.second);
                BRIRERELCommandController.Instance().SetValueForKey(BRIRERELKeys.BRIRERELCameraDate, dateParamValue);
            }
            else
            {
                Debug.Log("---------->SyncTime: true");
            }
        }

        /// <summary>
        /// The novice guides show again: their counters go back to 0.
        /// </summary>
        private void OnResetTutorial(params object[] args)
        {
            // Counters whose names contain Guide or Guidance are reset to 0. Names starting with
            // Reset keep their counts.
            foreach (StatisticType type in Enum.GetValues(typeof(StatisticType)))
            {
                string name = type.ToString();
                if ((name.Contains("Guide") || name.Contains("Guidance")) && !name.StartsWith("Reset"))
                {
                    StatisticManager.Set(type, 0);
                }
            }
        }

        private void OnPrivacyRequest(params object[] args)
        {
            // Any open privacy policy view under UIViewRoot is closed before the request prompt.
            GameObject policy = GameObject.Find("UIViewRoot/ViewPrivacyPolicy");
            if (policy != null)
            {
                GameObject.Destroy(policy);
            }
            // The prompt shows only while the PrivicayRequest key is absent. Both callbacks set
            // that key (to 1 or 0), so after either choice the prompt does not show again.
            if (!BRIRERELPlayerPrefs.HasKey("PrivicayRequest"))
            {
                COMMON.StatisticManager.Count(COMMON.StatisticType.PrivacyRequest);
                // The first callback opts in: it saves ProductImprove as true and adds an
                // AnalyticManager to LogicRoot unless one already exists. The second saves false.
                // Both write the XML before setting the key.
                InfoShow.ShowSelectPrompt(Languages.GetTextByKey("account_window_plan_content"), () =>
                {
                    SettingManager.SetValue(true, "System", "ProductImprove");
                    SettingManager.SaveSettingToXML();
                    if (UnityEngine.Object.FindObjectOfType<AnalyticManager>() == null)
                    {
                        LogicRoot.Instance.gameObject.AddComponent<AnalyticManager>();
                    }

                    BRIRERELPlayerPrefs.SetInt("PrivicayRequest", 1);
                }, () =>
                {
                    SettingManager.SetValue(false, "System", "ProductImprove");
                    SettingManager.SaveSettingToXML();
                    BRIRERELPlayerPrefs.SetInt("PrivicayRequest", 0);
                }, Languages.GetTextByKey("account_window_plan_title"), Languages.GetTextByKey("common_cancel"),
                    Languages.GetTextByKey("deviceActivation_infoshow1_button_action"));
            }
        }
    }
}
