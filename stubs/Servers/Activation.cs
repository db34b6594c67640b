// Stand-in for the maker's activation service (robot and game pad): checks each request's signature, then always refuses.
using System;
using System.Security.Cryptography;
using System.Text;
using RobotStandIn;

namespace ServerStandIn
{
    public static partial class Servers
    {
        public const string RobotActivationPath = "/api/activation/robot";
        public const string GamePadActivationPath = "/api/activation/gamepad";

        // The key chain's indexes of the robot and game-pad activation signing keys.
        private const uint RobotActivateSignatureKeyIndex = 3;
        private const uint GamePadActivateSignatureKeyIndex = 4;

        static partial void AttachActivation()
        {
            Route(RobotActivationPath, OnRobotActivation);
            Route(GamePadActivationPath, OnGamePadActivation);
        }

        /// <summary>Signed: the Signature header is HMAC-SHA1 over "data=" and the request, upper-case hex.</summary>
        private static string OnRobotActivation(HttpCall call)
        {
            string data;
            string signature;
            call.Form.TryGetValue("data", out data);
            call.Headers.TryGetValue("Signature", out signature);
            call.Note = signature != null && signature == HmacSha1Hex(RobotActivateSignatureKeyIndex, "data=" + data) ? "signature ok, refused" : "bad signature, refused";
            return "{\"status\":\"403\",\"message\":\"activation refused\"}";
        }

        /// <summary>Signed: the signature field is HMAC-SHA1 over the set fields joined in order, upper-case hex.</summary>
        private static string OnGamePadActivation(HttpCall call)
        {
            StringBuilder content = new StringBuilder();
            foreach (string name in new[] { "date", "info", "os", "appVersion", "appName", "email", "user_id", "token" })
            {
                string value;
                if (call.Form.TryGetValue(name, out value))
                {
                    content.Append(value);
                }
            }
            string signature;
            call.Form.TryGetValue("signature", out signature);
            call.Note = signature != null && signature == HmacSha1Hex(GamePadActivateSignatureKeyIndex, content.ToString()) ? "signature ok, refused" : "bad signature, refused";
            return "{\"status\":403,\"status_msg\":\"activation refused\"}";
        }

        private static string HmacSha1Hex(uint keyIndex, string content)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Robot.KeyChainSecret(keyIndex))))
            {
                return BitConverter.ToString(hmac.ComputeHash(Encoding.ASCII.GetBytes(content))).Replace("-", "").ToUpper();
            }
        }
    }
}
