// Stand-in for the phone's SIM card as the native side reads it: the country code it answers the
// app's CountryCodeFromSIM native function with, the SIM_COUNTRY_CODE setting (unset: none, as on a
// machine without a SIM).
using System;

namespace RobotStandIn
{
    public static partial class Robot
    {
        /// <summary>The app's BRIRERELNativeFunctionKeys.CountryCodeFromSIM.</summary>
        private const uint CountryCodeFromSIMFunction = 4;

        public const string SimCountryCodeSetting = "SIM_COUNTRY_CODE";

        static partial void AttachCountryCode()
        {
            OnEvent(RobotEventType.NativeFunctions, e =>
            {
                if (e.SubType != CountryCodeFromSIMFunction || !e.IsSynchronousRead)
                {
                    return false;
                }
                e.ReplyString(Environment.GetEnvironmentVariable(SimCountryCodeSetting) ?? "");
                return true;
            });
        }
    }
}
