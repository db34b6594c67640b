/*
 * Declares the numeric codes that the app service layer shares: account event kinds, indices into
 * a key chain, login and registration error codes returned by a server, and the purposes of an SMS
 * request. None of these types has behaviour. Callers convert between ints and these names by
 * casting, so each member's number is the contract and must not be renumbered.
 */
namespace Base.AppService
{
    /// <summary>
    /// Internal, so only code in the same assembly can use it; the four events are numbered 0 to 3
    /// in order.
    /// </summary>
    internal enum AccountEvent
    {
        User_Login = 0,
        User_Logout = 1,
        User_QueryProfile = 2,
        User_UpdateProfile = 3,
    }

    /// <summary>
    /// Its 45 members run without gaps from 0 to 44, so an index i in that range casts to exactly
    /// one member. Adding a member at the end keeps existing indices stable, but inserting one in
    /// the middle shifts every later index.
    /// </summary>
    public enum Enum_BRIRERELWhiteBoxKeyChainInfoIndex
    {
        DJIUCSecretKeyForDebug = 0,
        DJIUCSecretKeyForRelease = 1,
        DJIUCParamEncryptVector = 2,
        LoginSecretKey = 3,
        BRIRERELScriptCakeForInternalJS = 4,
        BRIRERELBugFeedbackEncryptKey = 5,
        BRIRERELCakeSymmetricKey = 6,
        BRIRERELDynamicServerLoadKey = 7,
        BRIRERELActivateSignatureKeyV2Index = 8,
        BRIRERELActivateSignatureKeyV3Index = 9,
        BRIRERELDeActiveSignatureKeyV4Index = 10,
        BRIRERELCareApiKeyIndex = 11,
        DJIGEOFenceSignatureKey = 12,
        BRIRERELFlightRecorderKey1 = 13,
        BRIRERELFlightRecorderKey2 = 14,
        BRIRERELFlightRecordMD5Suffix = 15,
        BRIRERELFlightRecordGoggleSignature = 16,
        BRIRERELRealNameDebugKey = 17,
        BRIRERELRealNameReleaseKey = 18,
        DJICABRealNameGatewaySignatureKey = 19,
        DJICABFactoryIDDebugKey = 20,
        DJICABFactoryIDKey = 21,
        BRIRERELCommonProtocolSignatureKey = 22,
        BRIRERELCommonProtocolSignatureKeyGO3 = 23,
        BRIRERELPopupNotifySignaturKey = 24,
        BRIRERELTrustCertificateHash = 25,
        DJISDKURLRequestKey = 26,
        BRIRERELFlySafeCircleTFRPublicKey = 27,
        BRIRERELFlySafeCircleDBSecretKey = 28,
        BRIRERELDefaultAESKey = 29,
        BRIRERELWarrantyAPIKeyDebug = 30,
        BRIRERELWarrantyAPIKeyRelease = 31,
        BRIRERELAirmapKey = 32,
        BRIRERELAirmapSignatureKey = 33,
        DJINFZSignatureKey = 34,
        BRIRERELUserBehaviorEventAESKey = 35,
        BRIRERELAnalyticsEncodeKey = 36,
        BRIRERELSupervisorCountryCodeWithIPAppKey = 37,
        BRIRERELSupervisorPushAppKey = 38,
        BRIRERELSupervisorDebugAppKey = 39,
        BRIRERELSupervisorAppKey = 40,
        BRIRERELAppForceUpdateSignKey = 41,
        BRIRERELAreaCodeSignedDataPublicKey = 42,
        BRIRERELKeyGenerateKeyIndex = 43,
        BRIRERELPopupNotificationSNKey = 44,
    }

    /// <summary>
    /// Members are listed by meaning, not by number, and some meanings are spread over several
    /// codes, such as the four account-not-exist codes 502, 308, 311 and 314. Every value is
    /// distinct, so a code casts to at most one name. A code with no member, for example 309, still
    /// casts, but Enum.IsDefined returns false and ToString yields the digits.
    /// </summary>
    public enum LoginAndRegisterErrorCode
    {
        ucLoginErrCode_ServerError1 = 100,
        ucLoginErrCode_ServerError2 = 101,
        ucLoginErrCode_ServerError3 = 200,
        ucLoginErrCode_ServerError4 = 201,
        ucLoginErrCode_ServerError5 = 301,
        ucLoginErrCode_ServerError6 = 302,
        ucLoginErrCode_ServerError7 = 303,
        ucLoginErrCode_ServerError8 = 304,
        ucLoginErrCode_ServerError9 = 315,
        ucLoginErrCode_ServerError10 = 506,
        ucLoginErrCode_WrongAccountOrPassword = 305,
        ucLoginErrCode_ExistedEmail1 = 306,
        ucLoginErrCode_ExistedEmail2 = 509,
        ucLoginErrCode_ExistedAccount1 = 307,
        ucLoginErrCode_ExistedAccount2 = 501,
        ucLoginErrCode_EmailAlreadyActivated = 312,
        ucLoginErrCode_EmailNotActivated = 313,
        ucLoginErrCode_EmailLinkExpired = 316,
        ucLoginErrCode_InvalidEmail = 400,
        ucLoginErrCode_NotLoggedIn = 503,
        ucLoginErrCode_TokenExpired = 504,
        ucLoginErrCode_TokenExpired2 = 505,
        ucLoginErrCode_SMSTimeInterval = 507,
        ucLoginErrCode_SMSDailyLimit = 508,
        ucLoginErrCode_ExistedPhone = 510,
        ucLoginErrCode_InvalidPhone = 512,
        ucLoginErrCode_InvalidSMS = 513,
        ucLoginErrCode_SendEmailFailed = 511,
        ucLoginErrCode_IllegalOperation1 = 514,
        ucLoginErrCode_IllegalOperation2 = 515,
        ucLoginErrCode_IllegalOperation3 = 516,
        ucLoginErrCode_IllegalOperation4 = 517,
        ucLoginErrCode_PhoneHadBindToEmail = 518,
        ucLoginErrCode_EmailHadBindToPhone = 519,
        ucLoginErrCode_FunctionNotOpen = 520,
        ucLoginErrCode_NeedVerification = 526,
        ucLoginErrCode_WrongVerifyCode = 524,
        ucLoginErrCode_WeakPassword = 522,
        ucLoginErrCode_AccountNotExist = 502,
        ucLoginErrCode_AccountNotExist2 = 308,
        ucLoginErrCode_AccountNotExist3 = 311,
        ucLoginErrCode_AccountNotExist4 = 314,
        ucLoginErrCode_AutoFreezedAccount = 521,
        ucLoginErrCode_ManualFreezedAccount = 523,
        ucLoginErrCode_ConfirmedPasswordWrong = 525,
        ucLoginErrCode_EmailDailyLimit = 527,
        /// <summary>
        /// This value sits far below all the others, so a range check such as code &gt;= 100 would
        /// not include it.
        /// </summary>
        ucSkypixel_ProfileNeedLogin = 2,
    }

    /// <summary>
    /// Numbering starts at 1, so default(UserCenterSMSType), which is 0, matches no member.
    /// </summary>
    public enum UserCenterSMSType
    {
        UserCenterSMSType_Bind = 1,
        UserCenterSMSType_Register = 2,
        UserCenterSMSType_ResetPass = 3,
    }
}
