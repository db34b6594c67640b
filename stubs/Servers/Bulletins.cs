// Stand-in for the maker's cloud-control service: serves the bulletins it holds to a signed request.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using RobotStandIn;

namespace ServerStandIn
{
    public static partial class Servers
    {
        public const string CloudControlPath = "/api/cloudcontrol/config";

        // The key chain's indexes of the bulletin signing key and secret id.
        private const uint BulletinSignatureKeyIndex = 7;
        private const uint BulletinSecretIDIndex = 8;

        private static readonly List<JObject> sBulletins = DefaultBulletins();

        /// <summary>
        /// Replaces the bulletins the service holds. Each is an entry as the service keeps it:
        /// {"guid":..,"public_time":s,"expired_time":s,"en":{"title":..,"content":..,"link":..},..}
        /// with one block per language ("cn" and "jp" for Chinese and Japanese).
        /// </summary>
        public static void SetBulletins(params string[] entries)
        {
            lock (sSync)
            {
                sBulletins.Clear();
                foreach (string entry in entries)
                {
                    sBulletins.Add(JObject.Parse(entry));
                }
            }
        }

        static partial void AttachBulletins()
        {
            Route(CloudControlPath, OnCloudControl);
        }

        /// <summary>
        /// The request must carry the secret id and a signature (HMAC-SHA256, Base64) over the path
        /// and its X-Wk- headers in order; the namespaces asked for come back under "data".
        /// </summary>
        private static string OnCloudControl(HttpCall call)
        {
            List<string> keys = new List<string>();
            foreach (string name in call.Headers.Keys)
            {
                if (name.StartsWith("X-Wk-", StringComparison.OrdinalIgnoreCase) && !name.Equals("X-Wk-Sign", StringComparison.OrdinalIgnoreCase))
                {
                    keys.Add(name);
                }
            }
            keys.Sort((a, b) => string.Compare(a, b));
            StringBuilder content = new StringBuilder(CloudControlPath);
            foreach (string key in keys)
            {
                content.Append('&').Append(key).Append('=').Append(call.Headers[key]);
            }
            string sign;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.ASCII.GetBytes(Robot.KeyChainSecret(BulletinSignatureKeyIndex))))
            {
                sign = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(content.ToString())));
            }
            string secretId;
            string given;
            call.Headers.TryGetValue("X-Wk-SecretId", out secretId);
            call.Headers.TryGetValue("X-Wk-Sign", out given);
            if (secretId != Robot.KeyChainSecret(BulletinSecretIDIndex) || given != sign)
            {
                call.Note = "bad signature";
                return "{\"result\":{\"code\":401,\"message\":\"bad signature\"}}";
            }
            call.Note = "signature ok";

            JObject data = new JObject();
            JToken namespaces = JObject.Parse(call.Body)["namespaces"];
            if (namespaces != null)
            {
                foreach (JToken name in namespaces)
                {
                    JObject items = new JObject();
                    if ((string)name == "Bulletin")
                    {
                        lock (sSync)
                        {
                            foreach (JObject bulletin in sBulletins)
                            {
                                items[(string)bulletin["guid"]] = bulletin.DeepClone();
                            }
                        }
                    }
                    data[(string)name] = items;
                }
            }
            JObject answer = new JObject();
            answer["result"] = JObject.Parse("{\"code\":0,\"message\":\"ok\"}");
            answer["data"] = data;
            return answer.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>What the service holds at start: two current bulletins (one in English only) and one that has expired.</summary>
        private static List<JObject> DefaultBulletins()
        {
            return new List<JObject>
            {
                JObject.Parse("{\"guid\":\"welcome\",\"public_time\":1700000000,\"expired_time\":4102444800," +
                    "\"en\":{\"title\":\"Welcome\",\"content\":\"Thanks for using the app.\"}," +
                    "\"cn\":{\"title\":\"欢迎\",\"content\":\"感谢使用。\"}}"),
                JObject.Parse("{\"guid\":\"tips\",\"public_time\":1710000000,\"expired_time\":4102444800," +
                    "\"en\":{\"title\":\"Tips\",\"content\":\"Hold the fire button for a burst.\"}}"),
                JObject.Parse("{\"guid\":\"old-maintenance\",\"public_time\":1500000000,\"expired_time\":1500086400," +
                    "\"en\":{\"title\":\"Server maintenance\",\"content\":\"The servers were down for maintenance.\"}}"),
            };
        }
    }
}
