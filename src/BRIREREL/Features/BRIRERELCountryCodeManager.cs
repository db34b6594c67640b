/*
 * Provides one shared country-code manager that forwards location or string updates to an internal
 * BRIRERELContryCodeContext and reads the current code from it. The context's change event is
 * raised again as this manager's OnCountryCodeChanged, so listeners subscribe here rather than to
 * the context.
 */
using System;
using BRIREREL.Features.Internal;

namespace BRIREREL.Features
{
    public class BRIRERELCountryCodeManager
    {
        #region Member

        /// <summary>
        /// 当检测的国家码发生变化时调用
        /// </summary>
        public event Action<string> OnCountryCodeChanged;

        /// <summary>
        /// 获取当前为止地理位置的国家码
        /// </summary>
        public string CountryCode { get { return this.mContext.CountryCode; } }

        /// <summary>
        /// 获取全局实例DJICountryCodeManager
        /// </summary>
        /// <returns>总是返回默认的全局实例</returns>
        public static BRIRERELCountryCodeManager defaultManager()
        { 
            // Created lazily on the first call; the private constructor makes this the only way to
            // get an instance.
            if( s_DefaultManager == null )
            {
                s_DefaultManager = new BRIRERELCountryCodeManager();
            }

            return s_DefaultManager;
        }
        #endregion

        #region Public
        /// <summary>
        /// 强制更新当前地理对应的国家码
        /// </summary>
        /// <param name="latitude">维度</param>
        /// <param name="longitude">经度</param>
        public void ForceUpdateWithLocation(float latitude, float longitude)
        {
            mContext.UpdateCountryCodeWithLocation(latitude, longitude);
        }

        /// <summary>
        /// 使用外部提供的国家字符串强制更新地理对应的国家码
        /// </summary>
        /// <param name="countryCode">国家码</param>
        public void ForceUpdateWithString(string countryCode)
        {
            mContext.UpdateCountryCodeWithString(countryCode);
        }
        #endregion

        #region Private
        /// <summary>
        /// The field initializer runs before the constructor body, so the context exists when the
        /// constructor subscribes to it.
        /// </summary>
        private BRIRERELContryCodeContext mContext = new BRIRERELContryCodeContext();
        private BRIRERELCountryCodeManager()
        {
            // Subscribed once per manager; the lambda passes the code on only when someone is
            // listening.
            mContext.OnCountryCodeChanged += (countryCode) => {
                if( OnCountryCodeChanged != null )
                {
                    OnCountryCodeChanged(countryCode);
                }
                return;
            };
        }
        #endregion

        #region Singleton
        private static BRIRERELCountryCodeManager s_DefaultManager;
        #endregion
    }
}
