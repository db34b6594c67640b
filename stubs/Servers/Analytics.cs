// Stand-in for the maker's analytics service: takes each uploaded event and keeps it.
using System.Collections.Generic;

namespace ServerStandIn
{
    public static partial class Servers
    {
        public const string AnalyticsPath = "/api/analytics/upload";

        /// <summary>The ids of the events uploaded so far, oldest first.</summary>
        public static List<string> AnalyticsEvents()
        {
            return Received(AnalyticsPath).ConvertAll(call =>
            {
                string id;
                return call.Form.TryGetValue("event", out id) ? id : null;
            });
        }

        static partial void AttachAnalytics()
        {
            Route(AnalyticsPath, call => "{\"status\":0,\"message\":\"ok\"}");
        }
    }
}
