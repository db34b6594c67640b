/*
 * Defines the JSON shapes exchanged with the gamepad activation server. The request gathers time,
 * platform, app and user fields plus a serialized module list, and signs them with HMAC-SHA1 into
 * an uppercase hex string. GetActivationParams flattens the request into form fields. The response
 * holds the server's status, a list of per-device items and a signature, which Validation
 * recomputes from the response's own fields with the same key.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace BRIREREL
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELGamePadActivationRequestInfo
    {
        /// <summary>
        /// Not a JsonProperty under opt-in serialization, so a request read back from the cache has
        /// a null SerialNumber. The cache dictionary key carries the serial number instead.
        /// </summary>
        private string mSerialNumber;

        [JsonProperty]
        public ulong date { get; set; }
        [JsonProperty]
        public string os { get; set; }
        [JsonProperty]
        public string appVersion { get; set; }
        [JsonProperty]
        public string appName { get; set; }
        [JsonProperty]
        public string signature { get; set; }
        [JsonProperty]
        public string email { get; set; }
        [JsonProperty]
        public string user_id { get; set; }
        [JsonProperty]
        public string token { get; set; }
        [JsonProperty]
        public string info { get; set; }

        public string SerialNumber { get { return mSerialNumber; } }

        public BRIRERELGamePadActivationRequestInfo() { }
        public BRIRERELGamePadActivationRequestInfo(string sn, string firmwareversion, ulong time)
        {
            mSerialNumber = sn;
            // The time is multiplied by 1000; for example, 1600000000 becomes 1600000000000.
            date = time * 1000;
            os = BRIRERELPlatform.CurrentPlatform();
            appVersion = UnityEngine.Application.version;
            appName = "Robomaster";
            
            BRIRERELGamePadModuleInfo moduleInfo = new BRIRERELGamePadModuleInfo(sn, firmwareversion);
            List<BRIRERELGamePadModuleInfo> list = new List<BRIRERELGamePadModuleInfo>();
            list.Add(moduleInfo);
            // info holds a one-element JSON array of module objects as a compact string. That
            // string, not the object, is what gets signed and sent.
            info = JsonConvert.SerializeObject(list, Formatting.None);
        }

        public static BRIRERELGamePadActivationRequestInfo FromJson(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            try
            {
                // Returns null for empty input or for any deserialization error.
                return JsonConvert.DeserializeObject(json, typeof(BRIRERELGamePadActivationRequestInfo)) as BRIRERELGamePadActivationRequestInfo;
            }
            catch (Exception) { }
            return null;
        }

        public bool Sign(string key)
        {
            if(string.IsNullOrEmpty(key))
            {
                return false;
            }
            // Field order matters because the server must rebuild the same string. Empty fields
            // are skipped entirely, so with no email the user id follows appName directly.
            string content = ConcatStringParams(date.ToString(), info, os, appVersion, appName, email, user_id, token);
            HMACSHA1 sha1 = new HMACSHA1(ASCIIEncoding.ASCII.GetBytes(key));
            Byte[] retval = sha1.ComputeHash(ASCIIEncoding.ASCII.GetBytes(content));
            // BitConverter produces text such as "0A-FF". Removing the dashes and uppercasing
            // gives "0AFF", which is 40 hex characters for the 20-byte digest.
            signature = BitConverter.ToString(retval).Replace("-", "").ToUpper();
            return true;
        }

        public void SetUserInfo(string userid, string token, string email)
        {
            user_id = userid;
            this.token = token;
            this.email = email;
        }

        /// <summary>
        /// Must be called after Sign, because the signature field is copied as it is. Empty user
        /// fields are left out, matching how they were skipped when signing.
        /// </summary>
        public Dictionary<string, string> GetActivationParams()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            ret["date"] = date.ToString();
            ret["info"] = info;
            ret["os"] = os;
            ret["appVersion"] = appVersion;
            ret["appName"] = appName;
            ret["signature"] = signature;

            if (!string.IsNullOrEmpty(email))
                ret["email"] = email;
            if (!string.IsNullOrEmpty(user_id))
                ret["user_id"] = user_id;
            if (!string.IsNullOrEmpty(token))
                ret["token"] = token;
            return ret;
        }

        /// <summary>
        /// Null or empty parts are skipped and no separator is added; for example, ("a", "", "b")
        /// gives "ab".
        /// </summary>
        private string ConcatStringParams(params string[] args)
        {
            string concatenatedString = "";

            for (int i = 0; i < args.Length; i++)
            {
                if(string.IsNullOrEmpty(args[i]))
                {
                    continue;
                }
                concatenatedString += args[i];
            }
            return concatenatedString;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELGamePadModuleInfo
    {
        [JsonProperty]
        public int deviceType { get; set; }
        [JsonProperty]
        public string productType { get; set; }
        [JsonProperty]
        public int subProductType { get; set; }
        [JsonProperty]
        public string sn { get; set; }
        [JsonProperty]
        public string firewareVersion { get; set; }
        public BRIRERELGamePadModuleInfo() { }
        /// <summary>
        /// The JSON name firewareVersion is what ends up inside info, so it is part of the signed
        /// content.
        /// </summary>
        public BRIRERELGamePadModuleInfo(string sn, string firmwareVersion)
        {
            this.sn = sn;
            this.firewareVersion = firmwareVersion;
            deviceType = 29;
            productType = "GamePad";
            subProductType = 0;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELGamePadActivationResponseInfo
    {
        [JsonProperty]
        public int status { get; set; }
        [JsonProperty]
        public string date { get; set; }
        [JsonProperty]
        public string os { get; set; }
        [JsonProperty]
        public string appVersion { get; set; }
        [JsonProperty]
        public string appName { get; set; }
        [JsonProperty]
        public string signature { get; set; }
        [JsonProperty]
        public long now_time { get; set; }
        [JsonProperty]
        public string user_id { get; set; }
        [JsonProperty]
        public string token { get; set; }
        [JsonProperty]
        public string status_msg { get; set; }

        [JsonProperty]
        public List<BRIRERELGamePadResponseItem> item { get; set; }

        public BRIRERELGamePadActivationResponseInfo()
        {
            // Starts as an empty list, so GetActivationData can loop without a null check when the
            // reply has no item field.
            item = new List<BRIRERELGamePadResponseItem>();
        }

        /// <summary>
        /// Returns the first item whose sn matches exactly, or null if none does.
        /// </summary>
        public BRIRERELGamePadResponseItem GetActivationData(string sn)
        {
            foreach(BRIRERELGamePadResponseItem info in item)
            {
                if(info.sn == sn)
                {
                    return info;
                }
            }
            return null;
        }
        public bool Validation(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            if (status != 200)
            {
                return false;
            }
            // Only status, date, os and appVersion are covered, in that order, and empty ones are
            // skipped. For example, status 200, date "1", os "x" and appVersion "2" give "2001x2".
            string content = ConcatStringParams(status.ToString(), date.ToString(), os, appVersion);
            HMACSHA1 sha1 = new HMACSHA1(ASCIIEncoding.ASCII.GetBytes(key));
            Byte[] retval = sha1.ComputeHash(ASCIIEncoding.ASCII.GetBytes(content));
            string signtest = BitConverter.ToString(retval).Replace("-", "").ToUpper();
            // The comparison is exact string equality, so the server's signature must also be
            // uppercase hex.
            if (signature != signtest)
            {
                return false;
            }
            return true;
        }

        private string ConcatStringParams(params string[] args)
        {
            string concatenatedString = "";

            for (int i = 0; i < args.Length; i++)
            {
                if (string.IsNullOrEmpty(args[i]))
                {
                    continue;
                }
                concatenatedString += args[i];
            }
            return concatenatedString;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELGamePadResponseItem
    {
        [JsonProperty]
        public long deviceType { get; set; }
        [JsonProperty]
        public string sn { get; set; }
        [JsonProperty]
        public string timestamp { get; set; }
        [JsonProperty]
        public string enabled { get; set; }
    }
}
