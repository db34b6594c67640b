/*
 * Public wrapper over a robot activation handler: each property and method forwards to one private
 * BRIRERELRobotActivationHandler created with the instance. The constructor re-raises the
 * handler's activation-request and offline-status events through this object's events, so
 * subscribers attach here and not to the handler. The token and firmware version pass through
 * setters, server and robot activation are started or cancelled through the methods, and
 * completion flags, serial number and last error code are read from the handler on each access.
 */
using BRIREREL.Activation;
using System;


namespace BRIREREL
{

    /// <summary>
    /// Robot激活模块
    /// </summary>
    public class BRIRERELRobotActivation : BRIRERELActivationBase
    {
        /// <summary>
        /// 收到了Robot的激活请求
        /// </summary>
        public event Action<string> OnRecvRobotActivateRequest;

        /// <summary>
        /// 激活的序列号
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return mActivationHandler.GetSerialNumber();
            }
        }

        /// <summary>
        /// 返回服务器激活完成
        /// </summary>
        public bool isServerActivateCompleted
        {
            get
            {
                return mActivationHandler.isServerActivateCompleted;
            }
        }

        /// <summary>
        /// 返回Robot激活完成
        /// </summary>
        public bool isRobotActivateCompleted
        {
            get
            {
                return mActivationHandler.isRobotActivateCompleted;
            }
        }

        /// <summary>
        /// 返回最后一次激活错误码
        /// </summary>
        public RMActivationErrorCode errorCode
        {
            get
            {
                return mActivationHandler.errorCode;
            }
        }

       
        /// <summary>
        /// Built by the field initializer, so it exists before the constructor subscribes to its
        /// events.
        /// </summary>
        private BRIRERELRobotActivationHandler mActivationHandler = new BRIRERELRobotActivationHandler();


        public BRIRERELRobotActivation()
        {
            mActivationHandler.OnRecvRobotActivationRequest += new Action<string>(delegate(string obj)
            {
                // The null check skips forwarding when nobody has subscribed to this object's
                // event.
                if (OnRecvRobotActivateRequest != null)
                {
                    OnRecvRobotActivateRequest(obj);
                }
            });
            
            // OnOfflineActivateStatusChanged is not declared in this class, so it comes from
            // BRIRERELActivationBase; this object raises it on the handler's behalf.
            mActivationHandler.OnOfflineActivateStatusChanged += new Action<BRIRERELOfflineActivateStatus, string>(delegate(BRIRERELOfflineActivateStatus status, string message)
            {
                if (OnOfflineActivateStatusChanged != null)
                {
                    OnOfflineActivateStatusChanged(status, message);
                }
            });
        }

        public void Destroy()
        {
            // Only the handler is destroyed; the subscriptions made in the constructor are not
            // removed here.
            mActivationHandler.Destroy();
        }


        /// <summary>
        /// 设置用户Token
        /// </summary>
        /// <param name="token">用户Token/param>
        public void SetUserToken(string token)
        {
            mActivationHandler.SetUserToken(token);
        }

        /// <summary>
        /// 设置激活的固件版本号
        /// </summary>
        /// <returns>The firmware package version/returns>
        /// <param name="version">固件版本号/param>
        public void SetFirmwarePackageVersion(string version)
        {
            mActivationHandler.SetFirmwarePackageVersion(version);
        }

        /// <summary>
        /// 开始服务器激活
        /// </summary>
        public void StartServerActivate()
        {
            mActivationHandler.StartServerActivate();
        }

        /// <summary>
        /// 开始Robot激活
        /// </summary>
        public void StartRobotActivate()
        {
            mActivationHandler.StartRobotActivate();
        }

        /// <summary>
        /// 取消Robot激活
        /// </summary>
        public void CancelRobotActivate()
        {
            mActivationHandler.CancelRobotActivate();
        }
    }
}
