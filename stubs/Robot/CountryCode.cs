// Stand-in for the phone's SIM card as the native side reads it: the country code it answers the
// app's CountryCodeFromSIM native function with (none by default, as on a machine without a SIM).
namespace RobotStandIn
{
    public static partial class Robot
    {
        /// <summary>The app's BRIRERELNativeFunctionKeys.CountryCodeFromSIM.</summary>
        private const uint CountryCodeFromSIMFunction = 4;

        private static string sSimCountryCode;

        /// <summary>The SIM card's country code (null or empty: no SIM card).</summary>
        public static string SimCountryCode
        {
            get { lock (sSync) { return sSimCountryCode; } }
            set { lock (sSync) { sSimCountryCode = value; } }
        }

        static partial void AttachCountryCode()
        {
            OnEvent(RobotEventType.NativeFunctions, e =>
            {
                if (e.SubType != CountryCodeFromSIMFunction || !e.IsSynchronousRead)
                {
                    return false;
                }
                e.ReplyString(SimCountryCode ?? "");
                return true;
            });
        }
    }
}
