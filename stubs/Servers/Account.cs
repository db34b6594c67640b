// Stand-in for the maker's account service: the profile update, which answers "token expired" for a token it was told has expired.
using System.Collections.Generic;

namespace ServerStandIn
{
    public static partial class Servers
    {
        public const string UpdateUserInfoPath = "/api/usercenter/userinfo/update";

        private static readonly HashSet<string> sExpiredTokens = new HashSet<string>();

        /// <summary>From now on the service answers this token as expired.</summary>
        public static void ExpireToken(string token)
        {
            lock (sSync)
            {
                sExpiredTokens.Add(token);
            }
        }

        static partial void AttachAccount()
        {
            Route(UpdateUserInfoPath, OnUpdateUserInfo);
        }

        /// <summary>Status 0: saved; 2: the token is missing or has expired (the user must log in again).</summary>
        private static string OnUpdateUserInfo(HttpCall call)
        {
            string token;
            call.Form.TryGetValue("token", out token);
            bool expired;
            lock (sSync)
            {
                expired = string.IsNullOrEmpty(token) || sExpiredTokens.Contains(token);
            }
            return expired ? "{\"status\":2,\"message\":\"need login\"}" : "{\"status\":0,\"message\":\"ok\"}";
        }
    }
}
