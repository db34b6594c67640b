/// <summary>
/// Declares shared enums and two small data structs: number kinds, gimbal angles, server URL
/// identifiers, analytics types and upload stages, robot life states, control, underpan and chassis
/// modes, and a generic item-with-priority pair.
/// </summary>
public enum NumType
{
    FLOAT = 0,
    INT = 1,
    PERCENT = 2,
}
public enum ChallengerEvent
{
    ChallengerEventID_Target = 0,
}
public struct GimbalAttitude
{
    public float Pitch;
    public float Yaw;
    public float YawOpposite;
}
/// <summary>
/// Identifiers run without gaps from 0 to 36, so inserting a member in the middle renumbers every
/// later one.
/// </summary>
public enum BRIRERELServerURL
{
    RobotActivation = 0,
    GamePadActivation = 1,
    ActivationTermOfUse = 2,
    CountryCode = 3,
    FirmwareAddress = 4,
    UserCenterLogin = 5,
    UserCenterLoginByPhone = 6,
    UserCenterLoginByEmail = 7,
    UserCenterLogout = 8,
    UserCenterRegisterByPhone = 9,
    UserCenterRegisterByEmail = 10,
    UserCenterResetPasswordByPhone = 11,
    UserCenterResetPasswordByEmail = 12,
    UserCenterCheckWeakPassword = 13,
    UserCenterGetVerifyCode = 14,
    UserCenterSendVerifyCode = 15,
    UserCenterSendRandomCode = 16,
    UserCenterValidateToken = 17,
    UserCenterGetUserInfo = 18,
    UserCenterUpdateUserInfo = 19,
    UserCenterTermOfUse = 20,
    UserCenterPrivacyPolicy = 21,
    CloudeControl = 22,
    RoboAcademyVideoCourses = 23,
    RoboAcademyBlockGuide = 24,
    RoboAcademyPythonAPIDoc = 25,
    AfterSaleProductSupport = 26,
    AfterSaleFixSupport = 27,
    AfterSaleInstruction = 28,
    AfterSaleMarkerDownload = 29,
    AfterSaleOnlineService = 30,
    Questionnaire = 31,
    BRIRERELServiceUserUpdateScore = 32,
    BRIRERELServiceUserGetScore = 33,
    BRIRERELServiceUserGetRank = 34,
    BRIRERELServiceUserGetTopRank = 35,
    BRIRERELServiceUserDeleteScore = 36,
};
public enum BRIRERELAnalyticsType
{
    Statistics = 0,
    CrashReport = 1,
    FirmwareLog = 2,
};
public enum BRIRERELAnalyticsUploadStatus
{
    SessionInitStarted = 0,
    SessionInitSucceeded = 1,
    SessionInitFailed = 2,
    ItemsUploadStarted = 3,
    ItemsUploadSucceeded = 4,
    ItemsUploadFailed = 5,
}
/// <summary>
/// Only Dead is numbered explicitly; Revive, ReviveWithWudi and BadInjured take 1, 2 and 3.
/// </summary>
public enum RobotState
{
    Dead = 0,
    Revive,
    ReviveWithWudi,
    BadInjured
}
public enum ControlMode
{
    FPV = 0,
    SDK
}
/// <summary>
/// Implicit numbering gives 0 to 5; WSController selects UnderpanModeTank, value 1, when a client
/// connects.
/// </summary>
public enum UnderpanMode
{
    UnderpanModeYawFollow=0,
    UnderpanModeTank,
    UnderpanModeFPV,
    UnderpanModeAngularVelocity,
    UnderpanModeWayPoint,
    UnderpanModeNone
}
/// <summary>
/// The values are not contiguous: SDK modes use 0 to 2, FPV modes use 16 and 17, and unknown is
/// 255. A cast such as (ChassisMode)3 therefore produces a value with no name.
/// </summary>
public enum ChassisMode
{
    SDK_FREE = 0,                /* 无特殊跟随 */
    SDK_CHASSIS_FOLLOW_GIMBAL = 1,   /* 底盘跟随云台	*/
    SDK_GIMBAL_FOLLOW_CHASSIS = 2,   /* 云台跟随底盘 */
    FPV_CHASSIS_FOLLOW_GIMBAL = 16,   /* 底盘跟随云台	*/
    FPV_GIMBAL_FOLLOW_CHASSIS = 17,   /* 云台跟随底盘	*/
    RM_MOVE_MODE_UNKNOW = 0xFF,  /* 未知模式	*/
}
/// <summary>
/// Holds an item and its priority side by side; the struct defines no ordering, so any comparison
/// of priorities happens in the code that uses it.
/// </summary>
internal struct ItemPriority<TItem, TPriority>
{
    public TItem Item;
    public TPriority Priority;
}
