using System;
using System.Collections.Generic;

namespace COMMON
{
    /// <summary>
    /// A message from a lab page: "[domain/]path[?name=value&amp;...]", each value percent-encoded
    /// (encodeURIComponent). A domain names the handler of the page's robot commands (control, event,
    /// gimbal, judge, tools); a message without one is for the page's own controller. "cb_id" names
    /// the page's callback for the answer.
    /// </summary>
    public struct VirtualWebMessage
    {
        public string RawMessage;
        public string Domain;
        public string Path;
        public Dictionary<string, string> Args;

        public VirtualWebMessage(string rawMessage)
        {
            RawMessage = rawMessage;
            Domain = null;
            Args = new Dictionary<string, string>();

            string route = rawMessage ?? "";
            int scheme = route.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                route = route.Substring(scheme + 3);
            }
            int query = route.IndexOf('?');
            if (query >= 0)
            {
                foreach (string pair in route.Substring(query + 1).Split('&'))
                {
                    if (pair.Length == 0)
                    {
                        continue;
                    }
                    int eq = pair.IndexOf('=');
                    string name = eq >= 0 ? pair.Substring(0, eq) : pair;
                    string value = eq >= 0 ? pair.Substring(eq + 1) : "";
                    Args[Uri.UnescapeDataString(name)] = Uri.UnescapeDataString(value);
                }
                route = route.Substring(0, query);
            }
            route = route.Trim('/');
            int slash = route.IndexOf('/');
            if (slash >= 0)
            {
                Domain = route.Substring(0, slash);
                route = route.Substring(slash + 1);
            }
            Path = route;
        }
    }
}
