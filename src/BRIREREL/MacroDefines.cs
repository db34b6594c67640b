namespace BRIREREL
{
    /// <summary>
    /// BRIREREL 纯事件处理句柄
    /// </summary>
    public interface BRIRERELEventHandler
    {
        /// <summary>
        /// 事件回调
        /// </summary>
        /// <param name="e">事件ID</param>
        /// <param name="data">修改数据</param>
        /// <param name="length">数据长度</param>
        /// <param name="tag">附加标签</param>
        void OnEventCallback(BRIRERELUnityEvent e, System.IntPtr data, int length, ulong tag);
    }

    /// <summary>
    /// Each member is one bit and members combine by OR, e.g. Human | Marker is 34, and Off is the
    /// empty set. Unknown is 65535, all sixteen low bits set, so HasFlag reports every other flag
    /// as present on it. A new type needs the next free power of two, 128.
    /// </summary>
    [System.Flags]
    public enum BRIRERELDetectionType
    {
        Off = 0,    //关闭
        HeadAndShoulder = 1,    //人体
        Human = 2,  //人体跟踪
        Pose = 4,    // 姿态
        Aimbot = 8,  // 瞄准辅助
        LineTracking = 16,  // 黑色循迹
        Marker = 32,  // 标识物识别
        HumanTracking = 64,  //人体跟踪
        Unknown = 65535,    //未知
    }


    /// <summary>
    /// 动作识别结果
    /// </summary>
    public enum BRIRERELDetectionPostureKind
    {
        Idle = 0,
        Jump = 1,
        LeftStraight = 2,
        RightStraight = 3,
        UpVarm = 4,
        DownVarm = 5,
        TakingPhoto = 6,
        LeftHand = 7,
        RightHand = 8,
    }    
    /// <summary>
    /// 应用处在的场景
    /// </summary>
    public enum BRIRERELAppScene
    {
        Normal = 0,     //正常       
        Gaming = 1,     //游戏中
        Coding  = 2,    //编程中
    }

    /// <summary>
    /// 应用使用的界面
    /// </summary>
    public enum BRIRERELAppPage
    {
        Main = 0,           //主页
        SinglePlayer= 1,    //单机
        Lab = 2,            //实验室
        ScratchProgramming = 3,//画图编程
        MultiPlayerLobby = 4,//多人游玩大厅
        MultiPlayerRoomRace = 5,//竞速持续
        MultiPlayerRoomArena = 6,//竞技对持续
        MultiPlayerRoomTeam = 7,//团队对抗持续
        MultiPlayerPlayingRace = 8, //竞速中
        MultiPlayerPlayingArena = 9, //竞技对抗中
        MultiPlayerPlayingTeam  = 10,//团队中
    }

    /// <summary>
    /// 云台相机模式
    /// </summary>
    public enum BRIRERELCameraMode
    {
        /// <summary>
        /// Only TakePhoto is explicit; RecordVideo is 1.
        /// </summary>
        TakePhoto = 0,  //拍照
        RecordVideo,    //录像
    }

    /// <summary>
    /// 相机照片大小
    /// </summary>
    public enum BRIRERELCameraPhotoSize
    {
        /// <summary>
        /// Values are not in size order: 1920x1080 is 0, 1280x720 is 1, 2560x1440 is 2.
        /// </summary>
        PhotoSize1920x1080 = 0,
        PhotoSize1280x720,
        PhotoSize2560x1440,
    }

    /// <summary>
    /// 相机录像格式
    /// </summary>
    public enum BRIRERELCameraVideoFormat
    {
        /// <summary>
        /// The order is the reverse of the photo sizes: 1280x720 is 0 and 1920x1080 is 1, so an
        /// index from one enum does not map to the other.
        /// </summary>
        VideoFormat1280x720_30fps    = 0,     //视频格式1280x720,30帧/秒
        VideoFormat1920x1080_30fps,           //视频格式1920x1080,30帧/秒    
    }


    /// <summary>
    /// 相机抗拍频
    /// </summary>
    public enum BRIRERELCameraAntiFlickerType
    {
        /// <summary>
        /// Implicit values: Auto 0, 60Hz 1, 50Hz 2.
        /// </summary>
        AntiFlickerAuto,   //自动
        AntiFlicker60Hz,    //60Hz
        AntiFlicker50Hz,   //50Hz
    }

    /// <summary>
    /// 装甲被攻击类型
    /// </summary>
    public enum BRIRERELArmorUnderAttackType
    {
        Bullet = 0, //子弹
        Collision,  //碰撞
        HandKnock,  //手敲击
    }

    /// <summary>
    /// 摄像头编号（对应云台IR摄像头和主控IR摄像头）
    /// </summary>
    public enum BRIRERELCameraIndex
    {
        MainCamera = 0,//主摄像头
        SecondaryCamera = 1,   //辅助摄像头
    }
    /// <summary>
    /// 应用兼容设备类型
    /// </summary>
    public enum BRIRERELAppSupportedDevice
    {
        iPhone = 0,
        Android = 1,
        MacOS = 2,
        Windows = 3,
        iPad = 4,
    }

    /// <summary>
    /// 应用程序状态
    /// </summary>
    public enum BRIRERELAppStatus
    {
        EnterBackground = 0,
        EnterForeground = 1,
        BecomeActivate = 2,
        BecomdInactivate = 3,
    }

    /// <summary>
    /// 设备异常类型
    /// </summary>
    public enum BRIRERELDeviceExceptionType
    {
        /// <summary>
        /// 警醒类型
        /// </summary>
        Prompt = 1,
        /// <summary>
        /// 警告类型
        /// </summary>
        Warning = 2,
        /// <summary>
        /// 错误类型
        /// </summary>
        Error = 3
    }

    /// <summary>
    /// DJI连接事件子类型
    /// </summary>
    public enum BRIRERELConnectionKeys
    {
        Open = 0,
        Close = 1,
        SetWiFiIP = 2,
        SetWiFiPort = 3
    }

    /// <summary>
    /// DJI激活事件子类型
    /// </summary>
    public enum BRIRERELActivationEventSubTypes
    {
        /// <summary>
        /// 收到线上激活请求
        /// </summary>
        RecvOnlineActivationRequest = 0,
        /// <summary>
        /// 收到线下激活请求
        /// </summary>
        RecvOfflineActivationRequest = 1,
        /// <summary>
        /// 设置设备序列号
        /// </summary>
        RecvSerialNumber = 2,
        /// <summary>
        /// 设置设备状态
        /// </summary>
        RecvStatus = 3,
        /// <summary>
        /// 开始激活
        /// </summary>
        StartActivate = 4,
        /// <summary>
        /// 取消激活
        /// </summary>
        CancelActivate = 5,
        /// <summary>
        /// 设置激活结果
        /// </summary>
        SetActivationResult = 6,
        /// <summary>
        /// 设置APP版本
        /// </summary>
        SetAppVersion = 7,
        /// <summary>
        /// 设置APP Key
        /// </summary>
        SetAppKey = 8,
        /// <summary>
        /// 设置用户Token
        /// </summary>
        SetUserToken = 9,
        /// <summary>
        /// 设置产品类型
        /// </summary>
        SetProductType = 10,
        /// <summary>
        /// 设置固件包版本
        /// </summary>
        SetFirmwarePackageVersion = 11,
        /// <summary>
        /// 跨平台激活
        /// </summary>
        CrossActivate = 12,
        /// <summary>
        /// 设置APP版本后缀
        /// </summary>
        SetPhoneAppVersionSurfix = 13,
    }

    /// <summary>
    /// 发送给激活事件的键值
    /// </summary>
    public enum BRIRERELActivationKeys
    {
        /// <summary>
        /// 请求数据
        /// </summary>
        RequestData = 0,
        /// <summary>
        /// 激活结果
        /// </summary>
        ResultData = 1,
        /// <summary>
        /// App版本
        /// </summary>
        APPVersion = 2,
        /// <summary>
        /// App激活码
        /// </summary>
        APPKey = 3,
        /// <summary>
        /// 用户Token
        /// </summary>
        Token = 4,
        /// <summary>
        /// 产品类型
        /// </summary>
        ProtuctType = 5
    }

    /// <summary>
    /// 发射器类型
    /// </summary>
    public enum BRIRERELGunType
    {
        /// <summary>
        /// 枪口位置
        /// </summary>
        WaterGun        = 0,
        /// <summary>
        /// 云台(红外位置)(ROBOMASTER C1)
        /// </summary>
        Infrared        = 1
    }

    /// <summary>
    /// 机器人能力获取的发射器
    /// </summary>
    public enum BRIRERELAbilitiesSendDevice {
        /// <summary>
        /// The values are single bits (1, 2, 4) so emitters can be combined, e.g. MidInfrared |
        /// RightInfrared is 5. Without [Flags], ToString of such a combination prints the number,
        /// not names, and no member is 0.
        /// </summary>
        MidInfrared = 1 << 0,
        LeftInfrared = 1 << 1,
        RightInfrared = 1 << 2,
    }
    /// <summary>
    /// DJI密钥链条索引
    /// </summary>
    public enum BRIRERELKeyChainIndex {
        /// <summary>
        /// UC密钥Debug用
        /// </summary>
        DJIUCSecretKeyForDebug,
        /// <summary>
        /// UC密钥Release用
        /// </summary>
        DJIUCSecretKeyForRelease,
        /// <summary>
        /// UC参数加密向量
        /// </summary>
        DJIUCParamEncryptVector,
        /// <summary>
        /// 机器人激活签名密钥
        /// </summary>
        BRIRERELRobotActivateSignatureKey,
        /// <summary>
        /// 手柄激活签名密钥
        /// </summary>
        BRIRERELGamePadActivateSignatureKey,
        /// <summary>
        /// 机器人DSP加密密钥
        /// </summary>
        BRIRERELDspEncryptKey,
        /// <summary>
        /// 机器人DSP加密IV
        /// </summary>
        BRIRERELDspEncryptVector,
        /// <summary>
        /// 手柄公告加密签名密钥
        /// </summary>
        BRIRERELBulletinSignatureKey,
        /// <summary>
        /// 手柄公告加密公钥ID
        /// </summary>
        BRIRERELBulletinSecretID,
        /// <summary>
        /// 手柄分析系统加密公钥
        /// </summary>
        BRIRERELAnalyticsEncryptKey,
        /// <summary>
        /// 手柄主板加密key debug
        /// </summary>
        BRIRERELMasterBoardEncryptKeyForDebug,
        /// <summary>
        /// 手柄主板加密key release
        /// </summary>
        BRIRERELMasterBoardEncryptKeyForRelease,
        /// <summary>
        /// 手柄日志加密密钥
        /// </summary>
        BRIRERELLogSystemEncryptKey,
        /// <summary>
        /// 手柄日志加密IV
        /// </summary>
        BRIRERELLogSystemEncryptVector,
        /// <summary>
        /// 手柄战局系统配置加密密钥
        /// </summary>
        BRIRERELBattleSystemConfigEncryptKey,
    }
    /// <summary>
    /// BrirerelScratch 控制类型
    /// </summary>
    public enum BRIRERELControlScratchType
    {
        /// <summary>
        /// Start is 2, so the rest follow as Stop 3, Continue 4, Exit 5, Delete 6 and DeleteAll 7.
        /// Values 0 and 1 match no member.
        /// </summary>
        Start = 2, //开始
        Stop,      //停止
        Continue,  //继续
        Exit,      //该操作即时生效,所以不需要发布到事件系统
        Delete,    //删除
        DeleteAll, //全部删除
    }

    /// <summary>
    /// FirmwareUpgrade事件子类型
    /// </summary>
    public enum BRIRERELFirmwareUpgradeSubTypes
    {
        /// <summary>
        /// Implicit values run 0 to 13 in listed order, so inserting a member renumbers all later
        /// ones.
        /// </summary>
        BRIRERELFirmwareUpgradeFirmwareCfgString = 0,
        BRIRERELFirmwareUpgradeRequestUpgrade,
        BRIRERELFirmwareUpgradeTransferFirmwareStatus,
        BRIRERELFirmwareUpgradeUpgradeSatus,
        BRIRERELFirmwareUpgradeEndStatus,
        BRIRERELFirmwareUpgradeGetCfgEndStatus,
        BRIRERELFirmwareUpgradeTranserFirmwareEndStatus,
        BRIRERELFirmwareUpgradeReboot,
        BRIRERELFirmwareUpgradeDeviceRequestUpgrade,
        BRIRERELFirmwareUpgradeDeviceRequestUpgradeAck,
        BRIRERELFirmwareUpgradeRequestJoyStickUpgrade,
        BRIRERELFirmwareUpgradeJoyStickUpgradeEndStatus,
        BRIRERELFirmwareUpgradeGetFirmwareLog,
        BRIRERELFirmwareUpgradeGetFirmwareLogResult
    }
}

namespace COMMON
{
    /// <summary>
    /// 外设语言类型
    /// </summary>
    public enum BRIRERELLanguageType
    {
        /// <summary>
        /// Implicit values run zh 0 through ru 8, so reordering changes what each integer means.
        /// </summary>
        zh,
        en,
        ja,
        zhHant,
        de,
        es,
        ko,
        fr,
        ru
    }

    /// <summary>
    /// 深视编程配置代码类型
    /// </summary>
    public enum DspCodeType
    {
        /// <summary>
        /// Scratch
        /// </summary>
        Scratch = 0,
        /// <summary>
        /// Python
        /// </summary>
        Python
    }
    /// <summary>
    /// 编程类型在游戏中的表示
    /// </summary>
    public enum BrirerelScratchProjectSkillType
    {
        /// <summary>
        /// Normal is -1, so default(BrirerelScratchProjectSkillType) is FpvSkill (0), not Normal.
        /// Set Normal explicitly where no skill is meant.
        /// </summary>
        Normal = -1,
        FpvSkill = 0,
        ApmSkill = 10,
    }

    //! 枚举实验室环境
    public enum LabEnvironment
    {
        /// <summary>
        /// Implicit values run 0 to 5, and TestEnvironment, at 0, is also the default value.
        /// </summary>
        TestEnvironment, ExperienceEnvironment, DevelopmentEnvironment
        , DevelopmentEnvironment_Kimmy, DevelopmentEnvironment_Chester, DevelopmentEnvironment_Gerry
    }
}
