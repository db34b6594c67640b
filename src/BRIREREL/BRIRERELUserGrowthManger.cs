using System;
using System.Collections.Generic;
using Base.AppService;
using Base.CONTROL;
using COMMON;
using Module.Account;
using ValnoRex;

namespace BRIREREL
{
    /// <summary>
    /// The robot's driving totals: distance in meters and time in seconds, as the robot reports
    /// them. The test values set from the inner tools (GlobeTestValue), when not 0, are shown
    /// instead.
    /// </summary>
    public class BRIRERELUserGrowthManger
    {
        private static BRIRERELUserGrowthManger mInstance;

        private long mRobotDriveMileage;
        private long mRobotDriveDuration;
        private readonly Dictionary<UserGrowthDataType, long> mUserGrowthData = new Dictionary<UserGrowthDataType, long>();

        public event Action<long> OnRobotDriveMileageChange;
        public event Action<long> OnRobotDriveDurationChange;

        public static BRIRERELUserGrowthManger defaultManager()
        {
            if (mInstance == null)
            {
                mInstance = new BRIRERELUserGrowthManger();
            }
            return mInstance;
        }

        private BRIRERELUserGrowthManger()
        {
            IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            control.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalMileage, OnRobotTotalMileage, this);
            control.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalDrivingTime, OnRobotTotalDrivingTime, this);
        }

        public long GetRobotDriveMileage()
        {
            return GlobeTestValue.SettingPageTestMileage != 0 ? GlobeTestValue.SettingPageTestMileage : mRobotDriveMileage;
        }

        public long GetRobotDriveDuration()
        {
            return GlobeTestValue.SettingPageTestDrivingTime != 0 ? GlobeTestValue.SettingPageTestDrivingTime : mRobotDriveDuration;
        }

        /// <summary>
        /// The user's growth value of that type as last updated from here (0 before any).
        /// </summary>
        public long GetUserGrowthDataFromCache(UserGrowthDataType type)
        {
            long value;
            mUserGrowthData.TryGetValue(type, out value);
            return value;
        }

        /// <summary>
        /// Sends the user's growth value to the growth service: isCover replaces the stored value,
        /// otherwise data is added to it. A reply with code 0 updates the cache and calls onSuccess;
        /// anything else calls onFail.
        /// </summary>
        public void UpdateUserGrowthData(UserGrowthDataType type, long data, bool isCover, Action<UpdateOrGetUserGrowthDataReturnEntity> onSuccess, Action onFail)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["scoreType"] = type.ToString();
            param["score"] = data.ToString();
            param["isCover"] = isCover ? "1" : "0";
            Send(BRIRERELServerURL.BRIRERELServiceUserUpdateScore, param, message =>
            {
                UpdateOrGetUserGrowthDataReturnEntity entity = new UpdateOrGetUserGrowthDataReturnEntity(message);
                if (entity.result.code != 0)
                {
                    return false;
                }
                mUserGrowthData[type] = isCover ? data : GetUserGrowthDataFromCache(type) + data;
                if (onSuccess != null)
                {
                    onSuccess(entity);
                }
                return true;
            }, onFail);
        }

        /// <summary>
        /// Deletes all of the user's growth values on the growth service and in the cache.
        /// </summary>
        public void DeleteUserGrowthData(Action<DeleteUserGrowthDataReturnEntity> onSuccess, Action onFail)
        {
            Send(BRIRERELServerURL.BRIRERELServiceUserDeleteScore, new Dictionary<string, string>(), message =>
            {
                DeleteUserGrowthDataReturnEntity entity = new DeleteUserGrowthDataReturnEntity(message);
                if (entity.result.code != 0)
                {
                    return false;
                }
                mUserGrowthData.Clear();
                if (onSuccess != null)
                {
                    onSuccess(entity);
                }
                return true;
            }, onFail);
        }

        /// <summary>
        /// Posts the form with the user's token; onReply gets the answer and tells whether it was a
        /// success, else (or when the request fails) onFail runs.
        /// </summary>
        private void Send(BRIRERELServerURL url, Dictionary<string, string> param, Func<string, bool> onReply, Action onFail)
        {
            param["token"] = AccountManager.Instance.GetCurrentToken() ?? "";
            BRIRERELHttpService service = new BRIRERELHttpService(BRIRERELServerURLManager.defaultManager().GetURLString(url, NetworkConst.isDebug));
            service.SendParams = param;
            service.OnHttpCompleted += (s, error, message) =>
            {
                s.Destroy();
                if ((error != BRIRERELHttpError.None || !onReply(message)) && onFail != null)
                {
                    onFail();
                }
            };
            service.Start();
        }

        private void OnRobotTotalMileage(params object[] args)
        {
            mRobotDriveMileage = (long)args[0];
            if (OnRobotDriveMileageChange != null)
            {
                OnRobotDriveMileageChange(GetRobotDriveMileage());
            }
        }

        private void OnRobotTotalDrivingTime(params object[] args)
        {
            mRobotDriveDuration = (long)args[0];
            if (OnRobotDriveDurationChange != null)
            {
                OnRobotDriveDurationChange(GetRobotDriveDuration());
            }
        }
    }
}
