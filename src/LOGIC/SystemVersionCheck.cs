using System;

using Base.TOOL;
using COMMON;
using Module.FirmwareUpgrade;

namespace LOGIC
{
    /// <summary>
    /// Always-on service for the firmware version gates: the version-mismatch prompt, and the
    /// check of a function's minimum firmware version against the last version the robot reported.
    /// </summary>
    public class SystemVersionCheck : ISystem
    {
        public void start()
        {
            EventMachine.Register(CommonEventID.Event_Logic_VersionComparisonInfoShow, OnVersionComparisonInfoShow);
            EventMachine.Register(CommonEventID.Event_CheckFunctionVersionIsVaild, OnCheckFunctionVersionIsVaild);
        }

        public void update()
        {
        }

        public void stop()
        {
            EventMachine.Unregister(CommonEventID.Event_Logic_VersionComparisonInfoShow, OnVersionComparisonInfoShow);
            EventMachine.Unregister(CommonEventID.Event_CheckFunctionVersionIsVaild, OnCheckFunctionVersionIsVaild);
        }

        private void OnVersionComparisonInfoShow(params object[] args)
        {
            COMMON.InfoShow.ShowPrompt(Languages.GetTextByKey("common_popup_version_mismatch_desc"));
        }

        /// <summary>
        /// (minVersion, optional Action&lt;bool&gt;): valid when the stored firmware version is at
        /// least minVersion; when it is not, the user is told to upgrade.
        /// </summary>
        private void OnCheckFunctionVersionIsVaild(params object[] args)
        {
            string minVersion = (string)args[0];
            Action<bool> callback = args.Length > 1 ? (Action<bool>)args[1] : null;
            string version = BRIRERELPlayerPrefs.GetString(Common.FirmwareVersionKey);
            bool valid = FirmwareUtils.CompareVersion(version, minVersion) >= 0;
            if (!valid)
            {
                COMMON.InfoShow.ShowPrompt(Languages.GetTextByKey("common_popup_function_version_low_desc"));
            }
            if (callback != null)
            {
                callback(valid);
            }
        }
    }
}
