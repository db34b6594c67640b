// Stand-in for the maker's sign-in service (its sign-in pages are not rebuilt): the console's
// `login <email> <password>` and `logout`. It signs in on the account service stand-in (Account.cs),
// asks it for the profile and hands both to the app's AccountManager, as the sign-in service did.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;

using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static class SignIn
    {
        private static readonly HttpClient sClient = new HttpClient();

        /// <summary>Signs in; on success the app is logged in, else the refusal is printed.</summary>
        public static void Login(string email, string password, TextWriter output)
        {
            if (email.Length == 0 || password.Length == 0)
            {
                output.WriteLine("usage: login <email> <password>");
                return;
            }
            JObject login = Post(Servers.LoginByEmailPath, new Dictionary<string, string> { { "email", email }, { "password", password } });
            int status = (int)login["status"];
            if (status != 0)
            {
                output.WriteLine("login refused: " + status + " " + Enum.ToObject(AppType("Base.AppService.LoginAndRegisterErrorCode"), status));
                return;
            }
            JObject info = Post(Servers.GetUserInfoPath, new Dictionary<string, string> { { "token", (string)login["data"]["token"] } });
            if ((int)info["status"] != 0)
            {
                output.WriteLine("profile query refused: " + info["status"]);
                return;
            }
            object manager = AccountManager();
            MethodInfo setModels = manager.GetType().GetMethod("SetModels");
            ParameterInfo[] models = setModels.GetParameters();
            JObject profile = new JObject { ["name"] = info["data"]["nick_name"], ["gender"] = info["data"]["gender"] };
            setModels.Invoke(manager, new[] { login["data"].ToObject(models[0].ParameterType), profile.ToObject(models[1].ParameterType) });
        }

        /// <summary>As the app's account page does when the session ends: the saved account goes and the token counts as invalid.</summary>
        public static void Logout()
        {
            object manager = AccountManager();
            manager.GetType().GetMethod("DeleteModelsInFileAndMemory").Invoke(manager, null);
            AppType("COMMON.EventMachine").GetMethod("SendEvent").Invoke(null, new object[] { Enum.Parse(AppType("COMMON.CommonEventID"), "Event_Logic_TokenInvalid"), new object[0] });
        }

        private static JObject Post(string path, Dictionary<string, string> form)
        {
            HttpResponseMessage response = sClient.PostAsync(Servers.BaseURL + path, new FormUrlEncodedContent(form)).Result;
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>The app's type of that name (the stand-ins are built before the app's scripts).</summary>
        private static Type AppType(string name)
        {
            return Type.GetType(name + ", Assembly-CSharp", true);
        }

        private static object AccountManager()
        {
            return AppType("Base.AppService.AccountManager").GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
        }
    }
}
