/*
 * Owns one gamepad activation object and one robot activation object, joins both to a shared log,
 * and feeds them data from app-wide events. Every status message either object raises is added to
 * mOfflineLogs, and the whole list is then pushed to OnOfflineActivateLogChanged. Login events
 * give the account token to both objects, and the user id and email to the gamepad. Robot
 * device-config events pass a firmware version to the robot object. Destroy must be called to tear
 * down both objects and to unregister the two event handlers.
 */
using System;
using System.Collections.Generic;
using Base.AppService;
using COMMON;
using Base.TOOL;

namespace BRIREREL
{
    public class BRIRERELActivationController
    {
        private BRIRERELGamePadActivation mGamePadActivation = null;
        private BRIRERELRobotActivation mRobotActivation = null;

        public event Action<List<string>> OnOfflineActivateLogChanged;

        List<string> mOfflineLogs = new List<string>();

        public BRIRERELActivationController()
        {
            mGamePadActivation = new BRIRERELGamePadActivation();
            mGamePadActivation.OnOfflineActivateStatusChanged += OnOfflineActivateStatusChanged;

            mRobotActivation = new BRIRERELRobotActivation();
            mRobotActivation.OnOfflineActivateStatusChanged += OnOfflineActivateStatusChanged;

            EventMachine.Register(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            // Called once directly so that an account signed in before construction still reaches
            // both activation objects. It returns early while the token or the user id is empty.
            OnLoginSucess();

            // Destroy unregisters this handler.
            EventMachine.Register(CommonEventID.Event_RobotDeviceCfg, OnGetFirmwareVersion);
        }


        public void Destroy()
        {
            mRobotActivation.Destroy();
            mGamePadActivation.Destroy();

            EventMachine.Unregister(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            EventMachine.Unregister(CommonEventID.Event_RobotDeviceCfg, OnGetFirmwareVersion);
        }

        void OnLoginSucess(params object[] args)
        {
            string token = AccountManager.Instance.SignProfileModel.token;
            string userid = AccountManager.Instance.SignProfileModel.user_id;
            string email = AccountManager.Instance.SignProfileModel.email;
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(userid))
            {
                return;
            }
            mGamePadActivation.SetUserInfo(userid, email, token);
            mRobotActivation.SetUserToken(token);
        }
        void OnGetFirmwareVersion(params object[] args)
        {
            // Only the first argument is read, and it is cast to string. An empty args array
            // leaves the robot's firmware version unchanged.
            if (args.Length > 0)
            {
                var version = (string)args[0];

                mRobotActivation.SetFirmwarePackageVersion(version);
            }
        }
        public BRIRERELGamePadActivation GetGamePadActivation()
        {
            return mGamePadActivation;
        }
        public BRIRERELRobotActivation GetRobotActivation()
        {
            return mRobotActivation;
        }
        public void OnGamePadServerActivationCompleted(string sn, string result)
        {
        }

        public void ClearOfflineActivateLog()
        {
            // Listeners are notified only when entries were actually removed, so clearing an empty
            // log raises no event.
            if (mOfflineLogs.Count > 0)
            {
                mOfflineLogs.Clear();
                if (OnOfflineActivateLogChanged != null)
                {
                    OnOfflineActivateLogChanged(mOfflineLogs);
                }
            }
        }

        public List<string> GetOfflineActivateLogs()
        {
            return mOfflineLogs;
        }

        /// <summary>
        /// The status is ignored and only the message text goes into the log. Listeners receive the
        /// same list instance every time, not a snapshot.
        /// </summary>
        void OnOfflineActivateStatusChanged(BRIRERELOfflineActivateStatus status, string message)
        {
            mOfflineLogs.Add(message);
            if (OnOfflineActivateLogChanged != null)
            {
                OnOfflineActivateLogChanged(mOfflineLogs);
            }
        }
    }

}
