/*
 * Shows the remote controller's serial number, activation time, activation state and battery
 * percent, and offers two actions: deactivating the current controller and running a server test.
 * Awake finds the two text labels, registers callbacks for the activation-settings and battery
 * keys, and subscribes OnHttpResopnse to the activation object's response event. The activation
 * callback stores the serial in mSN, which OnDeactivateButtonClicked needs before it sends
 * anything. OnServerTestButtonClicked stores a random test serial and its local time, so
 * OnHttpResopnse can match the reply by serial and redraw the same line with the returned
 * activation time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    /// <summary>
    /// 遥控器页面
    /// </summary>
    public class ViewGamePad : UITool
    {
        private Text mText1;
        private Text mText2;
        /// <summary>
        /// Raw serial from the last successful activation-settings reply. It stays null until a
        /// reply arrives and may be empty; either case makes deactivation do nothing.
        /// </summary>
        private string mSN;
        /// <summary>
        /// Serial and formatted local time of the latest server test. A later test overwrites both,
        /// so replies for an earlier serial no longer match.
        /// </summary>
        private string mTestSN;
        private string mLocalTime;

        public Text mGamePadBattery;

        public override string GetName()
        {
            return "手柄";
        }

        private void Awake()
        {
            mText1 = transform.Find("Viewport/Content/CameraModeNode/Text").GetComponent<Text>();
            // Placeholder shown until the first activation-settings reply arrives.
            mText1.text = "SN: N/A     Time: N/A     Activate: N/A";
            mText2 = transform.Find("Viewport/Content/GamePadTestNode/Text").GetComponent<Text>();
            mText2.text = "";

            BRIREREL.BRIRERELCommandController.Instance().StartListeningOnKey(BRIREREL.BRIRERELKeys.BRIRERELRobomasterGamePadActivationSettings, this, result =>
            {
                if (result.Succeeded)
                {
                    BRIREREL.BRIRERELGamePadActivationSettingsParamValue paramValue = result.Value as BRIREREL.BRIRERELGamePadActivationSettingsParamValue;
                    string strTime = "";
                    // An activation time of 0 counts as no activation time and is shown as N/A
                    // instead of being formatted.
                    if (paramValue.ActivateTime == 0)
                    {
                        strTime = "N/A";
                    }
                    else
                    {
                        strTime = GetDateFromUTCTime((ulong)paramValue.ActivateTime);
                    }
                    string sn = paramValue.SerialNumber;
                    if (string.IsNullOrEmpty(sn))
                    {
                        sn = "N/A";
                    }
                    string isActivated = "No";
                    if (paramValue.IsActivated)
                    {
                        isActivated = "Yes";
                    }
                    mText1.text = string.Format("SN: {0}     Time: {1}     Activate: {2}", sn, strTime, isActivated);
                    // The unmodified serial is kept, not the N/A shown on screen. An empty serial
                    // therefore leaves mSN empty, and the deactivate button does nothing.
                    mSN = paramValue.SerialNumber;
                }
            }, true);

            BRIREREL.BRIRERELCommandController.Instance().StartListeningOnKey(BRIREREL.BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent, this, obj =>
            {
                if (obj.Succeeded)
                {
                    // The battery percent is printed from the value's long form; 87 becomes 87%.
                    mGamePadBattery.text = string.Format("{0}%", obj.Value.LongValue);
                }
            }, true);

            BRIREREL.BRIRERELControllerManager.Instance().GetActivationController().GetGamePadActivation().OnHttpResponse += new System.Action<string, int>(OnHttpResopnse);
        }

        private void OnDestroy()
        {
            // Stops the key listeners that were registered with this component as owner when the
            // panel is destroyed.
            BRIREREL.BRIRERELCommandController.Instance().StopListening(this);
        }

        public void OnDeactivateButtonClicked()
        {
            if (string.IsNullOrEmpty(mSN))
            {
                return;
            }
            // Deactivation writes the settings back for the stored serial with time 0 and the
            // activated flag off. The result is only logged.
            BRIREREL.BRIRERELGamePadActivationSettingsParamValue paraValue = new BRIREREL.BRIRERELGamePadActivationSettingsParamValue();
            paraValue.ActivateTime = 0;
            paraValue.IsActivated = false;
            paraValue.SerialNumber = mSN;
            BRIREREL.BRIRERELCommandController.Instance().SetValueForKey(BRIREREL.BRIRERELKeys.BRIRERELRobomasterGamePadActivationSettings, paraValue, obj =>
            {
                if (obj.Succeeded)
                {
                    UnityEngine.Debug.Log("GamePad: Deactivation Succeeded");
                }
                else
                {
                    UnityEngine.Debug.Log("GamePad: Deactivation Failed");
                }
            });
        }

        public void OnServerTestButtonClicked()
        {
            BRIREREL.BRIRERELActivationController controller = BRIREREL.BRIRERELControllerManager.Instance().GetActivationController();
            // The Guid's "N" form is 32 hexadecimal digits; its first 14 become a random test
            // serial.
            mTestSN = System.Guid.NewGuid().ToString("N").Substring(0, 14);
            ulong timeUTC = UTCTimeFrom1970InSeconds();
            mLocalTime = GetDateFromUTCTime(timeUTC);
            mText2.text = string.Format("SN: {0}     LocalTime: {1}     ActivateTime: {2}", mTestSN, mLocalTime, "N/A");
            controller.GetGamePadActivation().AddActivationModule(mTestSN, "00.00.07.29", UTCTimeFrom1970InSeconds());
        }

        private void OnHttpResopnse(string sn, int activatetime)
        {
            // A reply for any other serial, such as an earlier test, leaves the line unchanged.
            if (mTestSN == sn)
            {
                mText2.text = string.Format("SN: {0}     LocalTime: {1}     ActivateTime: {2}", mTestSN, mLocalTime, GetDateFromUTCTime((ulong)activatetime));
            }
        }

        // 获取格林尼治时间到1970年的秒数
        private static ulong UTCTimeFrom1970InSeconds()
        {
            // Local now is turned into UTC seconds by subtracting the current offset. For example,
            // at 08:00:10 local on 1970-01-01 in a UTC+8 zone, 8h10s minus 8h gives 10.
            System.DateTime utc1970 = new System.DateTime(1970, 1, 1);
            System.DateTime utc_now = System.DateTime.Now;
            System.TimeSpan offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(utc_now);
            return (ulong)(utc_now - utc1970 - offset).TotalSeconds;
        }

        private string GetDateFromUTCTime(ulong time)
        {
            System.DateTime dateTime = System.DateTime.MinValue;
            // The UTC seconds are turned into local time at that moment, so the date is a local
            // wall-clock date; fields are not zero-padded, for example 2020-1-5 9:3:7.
            dateTime = BRIRERELHelper.DateTimeFromUTCTime(time);
            return string.Format("{0}-{1}-{2} {3}:{4}:{5}", dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
        }
    }
}
