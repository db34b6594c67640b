/*
 * Declares the shared value sets of the BRIREREL layer: robot LED modes and masks, native call
 * results, scratch execution states, task types, player ids, Wi-Fi and SDR settings, and the Unity
 * event and key codes. Nothing here has behavior; the values matter because they are passed around
 * as numbers. Several enums cover the same idea with different numbering, so converting between
 * them must go by name, not by cast. The using of System is needed for the Flags attribute.
 */
using System;

namespace BRIREREL {
    /// <summary>
    /// Int-backed and numbered 0 to 7 in declaration order; Normal is 0, so an unset field reads as
    /// Normal.
    /// </summary>
    public enum DJILEDControlMode: int
    {
        Normal = 0,
        Dead = 1,
        AttackByWaterBullet = 2,
        AttackByInfread = 3,
        AttackByHand = 4,
        SendInfread = 5,
        ArmorSetting = 6,
        Dynamic = 7
    }
    /// <summary>
    /// Each member is one bit, so masks combine with OR: ArmorFront | ArmorLeft is 2 + 4 = 6. All
    /// is 255, the OR of all eight bits. No member is 0, so an empty mask prints as 0.
    /// </summary>
    [Flags]
    public enum DJILEDDeviceIDMask
    {
        ArmorBack = 1,
        ArmorFront = 2,
        ArmorLeft = 4,
        ArmorRight = 8,
        HeadLeft = 16,
        HeadRight = 32,
        WaterGun = 64,
        BloodStick = 128,
        All = 255
    }

    public enum DJILEDFlashMode
    {
        AlwaysOff,
        AlwaysOn,
        Breath,
        Flash
    }

    /// <summary>
    /// Succeeded is 0, so a default or unset result reads as success.
    /// </summary>
    public enum BRIRERELNativeResult 
    {
        Succeeded,
        Failed,
        Canceled,
        NoPermission
    }

    public enum BRIRERELParamValueType {
        String, Number, Struct, Other
    }
    public enum BRIRERELPlaySoundMode {
        Stop, Interrupt, Fuse, Ignore
    }

    /// <summary>
    /// Internal, so only this assembly can use it.
    /// </summary>
    internal enum BRIRERELRemoteSubscribeGyroInfoType {
        Rotation, Attidude
    }

    /// <summary>
    /// Numbering starts at 2, so MovementControl is 3, GunControl 4 and OffControlFunction 5. No
    /// member is 0, so default(BRIRERELRmEnableFunctionType) matches no name.
    /// </summary>
    public enum BRIRERELRmEnableFunctionType {
        Blooded = 2,
        MovementControl,
        GunControl,
        OffControlFunction
    }
    /// <summary>
    /// Ids are explicit and sparse. ESC0 to ESC3 are consecutive (0x314 to 0x317), as are the
    /// armors from BackArmor 0x1801 to RightHeadArmor 0x1806, so ESC n is ESC0 + n. No member is 0.
    /// </summary>
    public enum BRIRERELRobotDeviceType {

        ImageTransmission = 0x100,
        Camera = 0x104,
        // motor chassis
        Chassis = 0x300,
        Battery = 0x30a,
        ESC0 = 0x314,
        ESC1 = 0x315,
        ESC2 = 0x316,
        ESC3 = 0x317,
        Arm = 0x31e,
        Claw = 0x31f,
        // motor gimbal
        Gimbal = 0x400,

        // robot
        WaterGun = 0x1700,
        InfraredGun = 0x1701,
        BackArmor = 0x1801,
        FrontArmor = 0x1802,
        LeftArmor = 0x1803,
        RightArmor = 0x1804,
        LeftHeadArmor = 0x1805,
        RightHeadArmor = 0x1806

    }

    public enum DJISDRBandwidth
    {
        Bandwidth20M,
        Bandwidth10M
    }

    /// <summary>
    /// Manual is 0 and Auto is 1, the reverse of BRIRERELWiFiChannelSelectionMode. Casting between
    /// the two swaps the meaning.
    /// </summary>
    public enum DJISDRChannelSelectionMode
    {
        Manual,
        Auto
    }

    /// <summary>
    /// Freq_Dual is 0 and so the default; Freq_Unknown is 3.
    /// </summary>
    public enum DJISDRFreqBand {
        Freq_Dual,
        Freq_2_4_G,
        Freq_5_8_G,
        Freq_Unknown
    }

    /// <summary>
    /// Info is 0 here but 1 in BRIRERELScratchInfoLevel, which starts with None. A direct cast is
    /// off by one.
    /// </summary>
    public enum BRIRERELScratExecuteStatusLogLevel {
        Info,
        Warning,
        Fatal
    }

    public enum BRIRERELScratchInfoLevel {
        None,
        Info,
        Debug,
        Error,
        Fatal
    }

    /// <summary>
    /// Debug is 1 and UserOutput 2; 0 has no name.
    /// </summary>
    public enum BRIRERELScratchInfoType {
        Debug = 1,
        UserOutput
    }

    /// <summary>
    /// Numbered 0 to 8. The install and uninstall groups repeat the Success, Fail, Timeout order,
    /// so InstallSkillFailed (4) is Fail (1) + 3 and UninstallSkillFailed (7) is Fail + 6.
    /// </summary>
    public enum BRIRERELScratchResult {
        Success,
        Fail,
        Timeout,
        InstallSkillSucceed,
        InstallSkillFailed,
        InstallSkillTimeout,
        UninstallSkillSucceed,
        UninstallSkillFailed,
        UninstallSkillTimeout
    }

    public enum BRIRERELScratchState {
        Idle,
        Downloading,
        Executing,
        CustomSkillRunning,
        OfflineSkillRunning,
        Error
    }

    public enum BRIRERELOfflineActivateStatus {
        OfflineActivateNone,
        OfflineActivateSendResult,
        OfflineActivateRecvRequest,
        OfflineActivateSendRequest,
        OfflineActivateRecvResult,
        OfflineActivateSuccess,
        OfflineActivateFailed

    }

    /// <summary>
    /// NoPermission is 0, so a default result reads as NoPermission rather than as a share.
    /// </summary>
    public enum BRIRERELShareResult {
        NoPermission,
        Failed,
        SaveToFile,
        SaveToCameraRoll,
        AirDrop,
        Others
    }

    /// <summary>
    /// Explicit, non-contiguous ids; no member is 0.
    /// </summary>
    public enum BRIRERELSkillID
    {
        MagneticStorm = 1108,
        ReverseOperation = 1109,
        BulletInvalid = 1117,
        Dazzled = 1119
        
    }

    public enum BRIRERELSystemSafeMode
    {
        ShootForbidden,
        ShootWithCondition,
        ShootNoRestriction
    }

    /// <summary>
    /// VibrateShort1 is 0xfff while the other three are consecutive from 0x5ef, so the order by
    /// value is not the declaration order.
    /// </summary>
    public enum BRIRERELSystemSoundID {
        VibrateShort1 = 0xfff,
        VibrateShort2 = 0x5ef,
        VibrateShort3 = 0x5f0,
        VibrateShort4 = 0x5f1,
    }

    public enum BRIRERELTaskStatus {
        Runing,
        Success,
        Fail
    }
    
    /// <summary>
    /// Starts at 1; 0 has no name.
    /// </summary>
    public enum BRIRERELTaskType {
        ChassisPosition=1,
        GimbalReset=2,
        GimbalAngle=3
    }

    /// <summary>
    /// How a task request treats the running task: FINE runs the request, IMMEDIATE cancels the
    /// running task at once.
    /// </summary>
    public enum BRIRERELTaskStopType {
        FINE = 0,
        IMMEDIATE = 1
    }

    /// <summary>
    /// Player ids in a game. The ids of a game with two teams: team 0 (red) takes 0..7 and team 1
    /// (blue) 8..15 (16 / team count per team). The game props come after the 16 players.
    /// </summary>
    public enum BRIRERELPlayerType {
        Red1 = 0,
        Red2 = 1,
        Red3 = 2,
        Red4 = 3,
        /// <summary>
        /// Red4 is 3 and Blue1 is 8, so ids 4 to 7 and 12 to 15 have no name.
        /// </summary>
        Blue1 = 8,
        Blue2 = 9,
        Blue3 = 10,
        Blue4 = 11,
        TrafficLight = 16,
        Front = 17
    }

    /// <summary>
    /// Buff ids as carried by BRIRERELBuffInfoParamValue.buffID; None marks an empty slot.
    /// </summary>
    public static class BRIRERELBuffType {
        public const ushort None = 0;
    }
    
    public enum BRIRERELVideoKeys {
        RenderNextFrame,
    }
    /// <summary>
    /// Starts at 1, so Multiple is 2, Continuous 3, and 0 names no mode.
    /// </summary>
    public enum BRIRERELWaterGunFireMode {
        Single = 1,
        Multiple,
        Continuous
    }
    public enum BRIRERELWiFiInterfere {
        Normal,
        BadEnvironment,
        BadDownLink,
        BadUpLink,
        WeakSignal
    }

    /// <summary>
    /// Station is 2, so 1 has no name here.
    /// </summary>
    public enum BRIRERELWiFiMode {
        AP = 0,
        Station = 2
    }

    public enum DspReceiverEvent
    {
        GetDspPath = 0,
    }

    /// <summary>
    /// FINISH is 2, between IN_PROGRESS and FAILED; UNKNOWN is 0xffff, which is 65535.
    /// </summary>
    public enum GimbalCalibrationStatus{
        IDLE = 0,
        IN_PROGRESS = 1,
        FINISH = 2,
        FAILED = 3,
        UNKNOWN = 0xffff
    }

    /// <summary>
    /// Members are single bits from 1 to 0x10, but without the Flags attribute a combination such
    /// as FRONT | LEFT prints as 6.
    /// </summary>
    public enum IMUCalibrationCurrSide
    {
        HORIZONTAL = 1,
        FRONT = 2,
        LEFT = 4,
        BACK = 8,
        RIGHT = 0x10
    }

    /// <summary>
    /// WAIT is 0 and the other values are sparse: 3, 0x51 and 0xff.
    /// </summary>
    public enum IMUCalibrationStatus
    {
        WAIT,
        IN_PROGRESS = 3,
        FINISH = 0x51,
        FAIL = 0xff
    }

    /// <summary>
    /// AccessType_None is 0, so HasFlag(AccessType_None) is true for every value; test it with ==
    /// instead. Read | Write is 3.
    /// </summary>
    [Flags]
    public enum KeyAccessType {
        AccessType_None,
        AccessType_Read = 1,
        AccessType_Write = 2,
        AccessType_Action = 4,
    }

    /// <summary>
    /// None is 0 and the codes run without gaps up to Unknown at 14.
    /// </summary>
    public enum RMActivationErrorCode
    {

        None,
        ServerActivateFailed = 1,
        ServerNotReachable = 2,
        ServerRequestParamError = 3,
        ServerResponseDataError = 4,
        ServerUnknownError = 5,
        ServerActivating = 6,
        RobotActivateFailed = 7,
        RobotActivateDataError = 8,
        RobotChanged = 9,
        RobotActivating = 10,
        RobotActivateTimeout = 11,
        ActivationResultNotExist = 12,
        ActivationRequestNotExist = 13,
        Unknown = 14

    }

    public enum BRIRERELSystemGameEndType
    {
        Lose,
        Win,
        Draw
    }

    namespace Activation
    {
        /// <summary>
        /// Nested namespace, so the full name is BRIREREL.Activation.RMActivationStatus.
        /// </summary>
        public enum RMActivationStatus
        {
            RequestBackgroundActivate,
            RequestForegroundActivate,
            RobotActivateSucceeded,
            RobotActivateFailed,
            ActivationDataInvalid,
            ActivateTargetChanged
        }
    }

    namespace Features.Internal {
        /// <summary>
        /// Full name BRIREREL.Features.Internal.BRIRERELCountryCodeSource; Custom is 0.
        /// </summary>
        public enum BRIRERELCountryCodeSource
        {
            Custom,
            GPS,
            SIMCard,
            Network,
            LocalCache,
            Unknown
        }
    }

    public enum BRIRERELUnityDataType
    {
        String,
        Number
    }
    /// <summary>
    /// Implicit numbers continue from the last explicit one: SetValue to FirmwareUpgrade are 0 to
    /// 8, Security is 101, StartVideo to VideoDataRecv are 300 to 306, and NativeFunctions is 500.
    /// </summary>
    public enum BRIRERELUnityEventType
    {
        SetValue,
        GetValue,
        GetAvailableValue,
        PerformAction,
        StartListening,
        StopListening,
        Activation,
        LocalAblum,
        FirmwareUpgrade,
        Connection = 100,
        Security,
        PrintLog = 200,
        StartVideo = 300,
        StopVideo,
        Render,
        GetNativeTexture,
        VideoTransferSpeed,
        AudioDataRecv,
        VideoDataRecv,
        NativeFunctions = 500,
    }

    public enum BRIRERELLocalAblumKeys {
        Path,
        ThumbnailPath,
        StartRecording,
        StopRecording,
        StartTakePhoto,
        LoadOriginal,
        FileUpdates,
        RecordTime,
        FetchThumbnailSuceed,
        FetchOriginPhotoSucceed,
        FetchOriginPhotoFailed
    }
    /// <summary>
    /// WiFiSSID to EthernetConnectivity take 0 to 17 implicitly, and EnableLog goes on at an
    /// explicit 18. Inserting a member among the implicit ones pushes EthernetConnectivity to 18,
    /// where it would share a number with EnableLog.
    /// </summary>
    public enum BRIRERELNativeFunctionKeys
    {
        WiFiSSID,
        WiFiBSSID,
        PlaySystemSound,
        BuildVersion,
        CountryCodeFromSIM,
        IsSurports5G,
        ShareFile,
        SaveToLocalAlbum,
        APPStatus,
        UserAgent,
        OpenSettingsView,
        EnableAccelerometerInfoPush,
        AcceleromaterInfoPush,
        MemoryAllocError,
        RefreshWiFiList,
        GetWiFiList,
        WLANWiFiSelection,
        EthernetConnectivity,
        EnableLog = 18,
        NotchHeight = 19,
        GetBrightness = 20,
        SetBrightness = 21,
        ShowWindow = 22,
        HideWindow = 23,
        ShowOpenFileDialog = 24,
        ShowSaveFileDialog = 25,
        GetLocationServiceEnabled = 26,
        GetMicroPhoneEnabled = 27,
        RequestMicroPhonePermission = 28,
        ListenUserTakeScreenshot = 29,
        OpenAppSettingsView = 30,
        MobileNetworkType = 31
    }

    /// <summary>
    /// Starts at 1; 0 has no name.
    /// </summary>
    public enum BRIRERELOpenAppSettingPage
    {
        Wifi = 1,
        AppDetailSetting = 2
    }

    public enum BRIRERELWiFiChannelSelectionMode
    {
        Auto,
        Manual
    }

    /// <summary>
    /// Follow is 0, the default.
    /// </summary>
    public enum BRIRERELYawFollowMode
    {
        Follow,
        Free
    }
    
    public enum BRIRERELVisionRunningStatus {
        Exist,
        Initializing,
        WaitingConfirm,
        Running
    }
    
    public enum BRIRERELVisionDebugRectType {
        Square,
        Circle,
        Ellipse
    }
}
