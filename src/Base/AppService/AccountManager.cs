using System;
using System.IO;

using Newtonsoft.Json;
using UnityEngine;

using Base.TOOL;
using COMMON;

namespace Base.AppService
{
    /// <summary>
    /// The signed-in account as the account service returned it: the session part.
    /// </summary>
    public class SignProfileModel
    {
        public string token;
        public string user_id;
        public string email;
        public int avatar_id;
    }

    /// <summary>
    /// The signed-in account's profile part.
    /// </summary>
    public class DalmeriaProfileModel
    {
        public string name;
        public string gender;
    }

    /// <summary>
    /// The local cache of the signed-in account: both models live in one JSON file under
    /// persistentDataPath; without one (or without a token) the user is logged out. A saved login
    /// that is read back is announced as a login.
    /// </summary>
    public class AccountManager : Singleton<AccountManager>
    {
        private const string mFileName = "AccountModels.json";
        private static readonly string[] mGenders = { "male", "female", "secret" };

        private class Models
        {
            public SignProfileModel sign;
            public DalmeriaProfileModel profile;
        }

        public SignProfileModel SignProfileModel { get; private set; }
        public DalmeriaProfileModel DalmeriaProfileModel { get; private set; }

        public AccountManager()
        {
            SignProfileModel = new SignProfileModel();
            DalmeriaProfileModel = new DalmeriaProfileModel();
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, mFileName); }
        }

        public void LoadModelsFromFile()
        {
            Models models = null;
            if (File.Exists(FilePath))
            {
                try
                {
                    models = JsonConvert.DeserializeObject<Models>(File.ReadAllText(FilePath));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("account models unreadable: " + e.Message);
                }
            }
            SignProfileModel = (models != null && models.sign != null) ? models.sign : new SignProfileModel();
            DalmeriaProfileModel = (models != null && models.profile != null) ? models.profile : new DalmeriaProfileModel();
            if (CheckIsLogin())
            {
                EventMachine.SendEvent(CommonEventID.Event_Logic_LoginSucess);
            }
        }

        /// <summary>
        /// Keeps the models the account service returned and tells the app (the menu, the activation)
        /// the user is logged in.
        /// </summary>
        public void SetModels(SignProfileModel sign, DalmeriaProfileModel profile)
        {
            SignProfileModel = sign ?? new SignProfileModel();
            DalmeriaProfileModel = profile ?? new DalmeriaProfileModel();
            SaveModelsToFile();
            EventMachine.SendEvent(AccountEvent.User_Login);
            EventMachine.SendEvent(CommonEventID.Event_Logic_LoginSucess);
        }

        public void DeleteModelsInFileAndMemory()
        {
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            SignProfileModel = new SignProfileModel();
            DalmeriaProfileModel = new DalmeriaProfileModel();
            EventMachine.SendEvent(AccountEvent.User_Logout);
        }

        private void SaveModelsToFile()
        {
            Models models = new Models { sign = SignProfileModel, profile = DalmeriaProfileModel };
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(models));
        }

        public bool CheckIsLogin()
        {
            return !string.IsNullOrEmpty(SignProfileModel.token);
        }

        /// <summary>
        /// Only the local side: a token is invalid when there is none. The callback gets whether it
        /// is invalid.
        /// </summary>
        public bool CheckIsTokenInvalid(Action<bool> callback)
        {
            bool invalid = !CheckIsLogin();
            if (callback != null)
            {
                callback(invalid);
            }
            return invalid;
        }

        public bool CheckNetwork()
        {
            return BRIRERELNetworkManager.DefaultManager().InternetReachable;
        }

        public string GetCurrentToken()
        {
            return SignProfileModel.token;
        }

        public string GetCurrentUserName()
        {
            return DalmeriaProfileModel.name;
        }

        public int GetCurrentUserAvatarId()
        {
            return SignProfileModel.avatar_id;
        }

        /// <summary>
        /// The gender as an index (0 male, 1 female, 2 secret), the order of the gender list;
        /// unknown is 2.
        /// </summary>
        public int GetCurrentUserSex()
        {
            int id = Array.IndexOf(mGenders, DalmeriaProfileModel.gender);
            return id < 0 ? 2 : id;
        }

        public string GetGenderStringById(int id)
        {
            return (id >= 0 && id < mGenders.Length) ? mGenders[id] : mGenders[2];
        }

        public string GetGenderTextInLanguage(int id)
        {
            return Languages.GetTextByKey("account_gender_" + GetGenderStringById(id));
        }

        public void SetSignAvatarId(int avatarId)
        {
            SignProfileModel.avatar_id = avatarId;
            SaveModelsToFile();
            EventMachine.SendEvent(AccountEvent.User_UpdateProfile);
        }
    }
}
