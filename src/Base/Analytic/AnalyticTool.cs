using System.Collections.Generic;
using COMMON;

namespace Base.Analytic
{
    /// <summary>
    /// The app's analytics: events reach the analytics server only while the user agrees to the
    /// product-improvement plan (the System/ProductImprove setting).
    /// </summary>
    public static class AnalyticTool
    {
        private static BRIRERELAnalytics mAnalytics;

        /// <summary>
        /// Whether a robot has been connected in this run; sent with every event.
        /// </summary>
        public static bool RobotConnectedFlag { get; private set; }

        public static void SetRobotConnectedFlag()
        {
            RobotConnectedFlag = true;
        }

        public static void Event(string eventId, Dictionary<string, string> attributes = null)
        {
            BRIRERELAnalytics analytics = GetAnalytics();
            if (analytics != null)
            {
                analytics.Event(eventId, attributes);
            }
        }

        public static void EventBegin(string eventId)
        {
            BRIRERELAnalytics analytics = GetAnalytics();
            if (analytics != null)
            {
                analytics.EventBegin(eventId);
            }
        }

        public static void EventEnd(string eventId, Dictionary<string, string> attributes = null)
        {
            BRIRERELAnalytics analytics = GetAnalytics();
            if (analytics != null)
            {
                analytics.EventEnd(eventId, attributes);
            }
        }

        private static BRIRERELAnalytics GetAnalytics()
        {
            if (!SettingManager.GetValue<bool>("System", "ProductImprove"))
            {
                return null;
            }
            if (mAnalytics == null)
            {
                mAnalytics = new BRIRERELAnalytics();
                mAnalytics.Start();
            }
            return mAnalytics;
        }
    }
}
