/*
 * Turns a server entry into its full address by joining a fixed path from a static table, shared
 * by every instance, to the base address. GetURLInfo looks the entry up, builds a URLInfo from the
 * joined address and, for the privacy policy only, adds one extra per language. The base address
 * is not cached. A change to the variable while the app runs therefore affects only lookups made
 * after it, not URLInfo objects built earlier.
 */
using System;
using System.Collections.Generic;

namespace Internal
{
    /// <summary>
    /// The address of each server the app calls. Every address is a path under one base address,
    /// read from the ROBOT_SERVER_URL setting each time an entry is asked for.
    /// </summary>
    public class BRIRERELServerURLCollection
    {
        public const string kBaseURLSetting = "ROBOT_SERVER_URL";
        /// <summary>
        /// Used only when the variable is unset or empty.
        /// </summary>
        public const string kDefaultBaseURL = "http://127.0.0.1:18980";

        /// <summary>
        /// Every path starts with "/", and BaseURL has its trailing slashes trimmed, so the join
        /// has exactly one separator: a base "X/" becomes "X", giving "X/api/growth/rank". An entry
        /// not listed here has no address.
        /// </summary>
        private static readonly Dictionary<BRIRERELServerURL, string> mPaths = new Dictionary<BRIRERELServerURL, string>
        {
            { BRIRERELServerURL.RobotActivation, "/api/activation/robot" },
            { BRIRERELServerURL.GamePadActivation, "/api/activation/gamepad" },
            { BRIRERELServerURL.ActivationTermOfUse, "/activation/terms" },
            { BRIRERELServerURL.CountryCode, "/api/countrycode" },
            { BRIRERELServerURL.FirmwareAddress, "/api/firmware" },
            { BRIRERELServerURL.UserCenterLogin, "/api/usercenter/login" },
            { BRIRERELServerURL.UserCenterLoginByPhone, "/api/usercenter/login/phone" },
            { BRIRERELServerURL.UserCenterLoginByEmail, "/api/usercenter/login/email" },
            { BRIRERELServerURL.UserCenterLogout, "/api/usercenter/logout" },
            { BRIRERELServerURL.UserCenterRegisterByPhone, "/api/usercenter/register/phone" },
            { BRIRERELServerURL.UserCenterRegisterByEmail, "/api/usercenter/register/email" },
            { BRIRERELServerURL.UserCenterResetPasswordByPhone, "/api/usercenter/password/reset/phone" },
            { BRIRERELServerURL.UserCenterResetPasswordByEmail, "/api/usercenter/password/reset/email" },
            { BRIRERELServerURL.UserCenterCheckWeakPassword, "/api/usercenter/password/check" },
            { BRIRERELServerURL.UserCenterGetVerifyCode, "/api/usercenter/verifycode" },
            { BRIRERELServerURL.UserCenterSendVerifyCode, "/api/usercenter/verifycode/send" },
            { BRIRERELServerURL.UserCenterSendRandomCode, "/api/usercenter/randomcode/send" },
            { BRIRERELServerURL.UserCenterValidateToken, "/api/usercenter/token/validate" },
            { BRIRERELServerURL.UserCenterGetUserInfo, "/api/usercenter/userinfo" },
            { BRIRERELServerURL.UserCenterUpdateUserInfo, "/api/usercenter/userinfo/update" },
            { BRIRERELServerURL.UserCenterTermOfUse, "/usercenter/terms" },
            { BRIRERELServerURL.UserCenterPrivacyPolicy, "/usercenter/privacy" },
            { BRIRERELServerURL.CloudeControl, "/api/cloudcontrol/config" },
            { BRIRERELServerURL.RoboAcademyVideoCourses, "/academy/videos" },
            { BRIRERELServerURL.RoboAcademyBlockGuide, "/academy/blocks" },
            { BRIRERELServerURL.RoboAcademyPythonAPIDoc, "/academy/python" },
            { BRIRERELServerURL.AfterSaleProductSupport, "/support/product" },
            { BRIRERELServerURL.AfterSaleFixSupport, "/support/repair" },
            { BRIRERELServerURL.AfterSaleInstruction, "/support/manual" },
            { BRIRERELServerURL.AfterSaleMarkerDownload, "/support/markers" },
            { BRIRERELServerURL.AfterSaleOnlineService, "/support/service" },
            { BRIRERELServerURL.Questionnaire, "/questionnaire" },
            { BRIRERELServerURL.BRIRERELServiceUserUpdateScore, "/api/growth/score/update" },
            { BRIRERELServerURL.BRIRERELServiceUserGetScore, "/api/growth/score" },
            { BRIRERELServerURL.BRIRERELServiceUserGetRank, "/api/growth/rank" },
            { BRIRERELServerURL.BRIRERELServiceUserGetTopRank, "/api/growth/rank/top" },
            { BRIRERELServerURL.BRIRERELServiceUserDeleteScore, "/api/growth/score/delete" },
        };

        /// <summary>
        /// The base address every entry lies under, without a trailing slash.
        /// </summary>
        public static string BaseURL
        {
            get
            {
                // Read again on every access.
                string url = Environment.GetEnvironmentVariable(kBaseURLSetting);
                if (string.IsNullOrEmpty(url))
                {
                    url = kDefaultBaseURL;
                }
                // Removes every trailing slash, so "X//" also becomes "X".
                return url.TrimEnd('/');
            }
        }

        public URLInfo GetURLInfo(BRIRERELServerURL url)
        {
            string path;
            if (!mPaths.TryGetValue(url, out path))
            {
                // An entry missing from the table returns null instead of throwing, so callers
                // have to check the result.
                return null;
            }
            string address = BaseURL + path;
            // Both constructor arguments get the same full address.
            URLInfo info = new URLInfo(address, address);
            // Only the privacy-policy entry gets extras. Each is keyed by a language's enum number
            // and holds its name, so the value for en is "en".
            if (url == BRIRERELServerURL.UserCenterPrivacyPolicy)
            {
                // One page per language, named after it.
                foreach (COMMON.BRIRERELLanguageType language in Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
                {
                    // Assigned through the indexer, one entry for each value that Enum.GetValues
                    // returns.
                    info.Extras[(int)language] = language.ToString();
                }
            }
            // Every other entry is returned with Extras left as the URLInfo constructor made it.
            return info;
        }
    }
}
