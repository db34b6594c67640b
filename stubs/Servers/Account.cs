// Stand-in for the maker's account service: e-mail sign-in (the first sign-in of an e-mail creates
// its account), the profile query and the profile update. Accounts and profiles are kept in
// <persistentDataPath>/AccountServer/accounts.json, so a restart keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using Newtonsoft.Json;
using UnityEngine;

namespace ServerStandIn
{
    public static partial class Servers
    {
        public const string LoginByEmailPath = "/api/usercenter/login/email";
        public const string GetUserInfoPath = "/api/usercenter/userinfo";
        public const string UpdateUserInfoPath = "/api/usercenter/userinfo/update";

        /// <summary>The app's LoginAndRegisterErrorCode.ucLoginErrCode_WrongAccountOrPassword.</summary>
        public const int WrongAccountOrPassword = 305;
        private const string NeedLogin = "{\"status\":2,\"message\":\"need login\"}";

        private sealed class AccountRecord
        {
            public string password;
            public string user_id;
            public string token;
            public Dictionary<string, string> profile = new Dictionary<string, string>();
        }

        private static Dictionary<string, AccountRecord> sAccounts = new Dictionary<string, AccountRecord>();

        private static string AccountsFile
        {
            get { return Path.Combine(Application.persistentDataPath, "AccountServer", "accounts.json"); }
        }

        static partial void AttachAccount()
        {
            sAccounts = File.Exists(AccountsFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, AccountRecord>>(File.ReadAllText(AccountsFile))
                : new Dictionary<string, AccountRecord>();
            Route(LoginByEmailPath, OnLoginByEmail);
            Route(GetUserInfoPath, OnGetUserInfo);
            Route(UpdateUserInfoPath, OnUpdateUserInfo);
        }

        private static void SaveAccounts()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(AccountsFile));
            File.WriteAllText(AccountsFile, JsonConvert.SerializeObject(sAccounts));
        }

        private static string PasswordHash(string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? "")));
        }

        /// <summary>
        /// Form email and password. An unknown e-mail gets a new account with that password (its name
        /// is the e-mail's part before the @); each sign-in gives the account a new token. A wrong
        /// password is status 305.
        /// </summary>
        private static string OnLoginByEmail(HttpCall call)
        {
            string email, password;
            call.Form.TryGetValue("email", out email);
            call.Form.TryGetValue("password", out password);
            lock (sSync)
            {
                AccountRecord account;
                if (!sAccounts.TryGetValue(email ?? "", out account))
                {
                    account = new AccountRecord { password = PasswordHash(password), user_id = Guid.NewGuid().ToString("N") };
                    account.profile["nick_name"] = (email ?? "").Split('@')[0];
                    sAccounts[email ?? ""] = account;
                    call.Note = "new account";
                }
                else if (account.password != PasswordHash(password))
                {
                    call.Note = "wrong password";
                    return "{\"status\":" + WrongAccountOrPassword + ",\"message\":\"wrong account or password\"}";
                }
                account.token = Guid.NewGuid().ToString("N");
                SaveAccounts();
                return JsonConvert.SerializeObject(new { status = 0, message = "ok", data = new { token = account.token, user_id = account.user_id, email = email } });
            }
        }

        /// <summary>The account with this token, else null (the token is missing or was replaced by a later sign-in).</summary>
        private static AccountRecord AccountOf(HttpCall call)
        {
            string token;
            call.Form.TryGetValue("token", out token);
            foreach (AccountRecord account in sAccounts.Values)
            {
                if (!string.IsNullOrEmpty(token) && account.token == token)
                {
                    return account;
                }
            }
            return null;
        }

        /// <summary>Status 0 with the stored profile fields; 2: the token is missing or has expired.</summary>
        private static string OnGetUserInfo(HttpCall call)
        {
            lock (sSync)
            {
                AccountRecord account = AccountOf(call);
                return account == null ? NeedLogin : JsonConvert.SerializeObject(new { status = 0, message = "ok", data = account.profile });
            }
        }

        /// <summary>Status 0: the sent fields are kept in the profile; 2: the token is missing or has expired (the user must log in again).</summary>
        private static string OnUpdateUserInfo(HttpCall call)
        {
            lock (sSync)
            {
                AccountRecord account = AccountOf(call);
                if (account == null)
                {
                    return NeedLogin;
                }
                foreach (KeyValuePair<string, string> field in call.Form)
                {
                    if (field.Key != "token")
                    {
                        account.profile[field.Key] = field.Value;
                    }
                }
                SaveAccounts();
                return "{\"status\":0,\"message\":\"ok\"}";
            }
        }
    }
}
