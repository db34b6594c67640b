using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ValnoRex;

namespace Base.AppService
{
    /// <summary>
    /// The account service's answer: status 0 is done, ucSkypixel_ProfileNeedLogin (2) means the
    /// token has expired, anything else failed.
    /// </summary>
    public class AppServiceResponse
    {
        public int status;
        public string message;
    }

    /// <summary>
    /// Calls the maker's account service for the signed-in user.
    /// </summary>
    public static class AppServiceAccountManager
    {
        /// <summary>
        /// Sends the profile's set fields with the user's token. On success the local profile takes
        /// the new name and gender before onResponse runs; a request that does not get through
        /// calls onError.
        /// </summary>
        public static void updateProfile(SkypixelProfileModelTemp model, Action<AppServiceResponse> onResponse, Action<string> onError)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["token"] = AccountManager.Instance.GetCurrentToken() ?? "";
            AddIfSet(param, "nick_name", model.nick_name);
            AddIfSet(param, "avatar", model.avatar);
            AddIfSet(param, "birthday", model.birthday);
            AddIfSet(param, "signature", model.signature);
            AddIfSet(param, "region", model.region);
            AddIfSet(param, "country_code", model.country_code);
            AddIfSet(param, "gender", model.gender);

            BRIRERELHttpService service = new BRIRERELHttpService(BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.UserCenterUpdateUserInfo, NetworkConst.isDebug));
            service.SendParams = param;
            service.OnHttpCompleted += (s, error, message) =>
            {
                s.Destroy();
                AppServiceResponse response = null;
                if (error == BRIRERELHttpError.None)
                {
                    try
                    {
                        response = JsonConvert.DeserializeObject<AppServiceResponse>(message);
                    }
                    catch (Exception e)
                    {
                        message = e.Message;
                    }
                }
                if (response == null)
                {
                    if (onError != null)
                    {
                        onError(message);
                    }
                    return;
                }
                if (response.status == 0)
                {
                    DalmeriaProfileModel profile = AccountManager.Instance.DalmeriaProfileModel;
                    if (model.nick_name != null)
                    {
                        profile.name = model.nick_name;
                    }
                    if (model.gender != null)
                    {
                        profile.gender = model.gender;
                    }
                }
                if (onResponse != null)
                {
                    onResponse(response);
                }
            };
            service.Start();
        }

        private static void AddIfSet(Dictionary<string, string> param, string key, string value)
        {
            if (value != null)
            {
                param[key] = value;
            }
        }
    }
}
