namespace COMMON
{
    /// <summary>
    ///     模块类型
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// Members up to MT_Questionnaire are numbered implicitly from 0 (MT_Logo 0 through
        /// MT_Questionnaire 25), so inserting one shifts every later value. Game modules restart at
        /// 100: MT_SinglePlayer 100, MT_Battle 101, MT_LAB 102. That leaves 74 free values, 26 to
        /// 99, for more screens below them.
        /// </summary>
        MT_Logo,

        /// <summary>
        ///     主界面
        /// </summary>
        MT_Menu,

        /// <summary>
        ///     加载界面
        /// </summary>
        MT_Loading,

        /// <summary>
        ///     信息展示界面
        /// </summary>
        MT_InfoShow,

        /// <summary>
        ///     设置界面
        /// </summary>
        MT_Setting,

        /// <summary>
        ///     等待界面
        /// </summary>
        MT_Waitting,

        /// <summary>
        ///     遥控器连接界面
        /// </summary>
        MT_RMConnection,

        /// <summary>
        ///     登录界面
        /// </summary>
        MT_LoginAndRegister,

        /// <summary>
        ///     账户设置界面
        /// </summary>
        MT_Account,

        /// <summary>
        ///     剧情界面
        /// </summary>
        MT_Drama,

        /// <summary>
        ///     消息中心界面
        /// </summary>
        MT_MessageCenter,

        /// <summary>
        ///     通知信息
        /// </summary>
        MT_Toast,

        /// <summary>
        ///     媒体库
        /// </summary>
        MT_MediaLibrary,

        /// <summary>
        ///     设备激活
        /// </summary>
        MT_DeviceActivation,

        /// <summary>
        ///     固件升级
        /// </summary>
        MT_FirmwareUpgrade,

        /// <summary>
        ///     FPV工具
        /// </summary>
        MT_FPVTool,

        /// <summary>
        ///     手柄状态
        /// </summary>
        MT_GamePadStatus,

        /// <summary>
        ///     枪管地址配置
        /// </summary>
        MT_MotorAddress,

        /// <summary>
        ///     意见反馈
        /// </summary>
        MT_FeedBack,

        /// <summary>
        ///     装甲地址配置
        /// </summary>
        MT_ArmorAddress,

        /// <summary>
        ///     代入感引导
        /// </summary>
        MT_Guidance,

        /// <summary>
        ///     机械云台校准
        /// </summary>
        MT_GimbalChassisCalibrate,

        /// <summary>
        ///     公告栏
        /// </summary>
        MT_Bulletin,

        /// <summary>
        ///     教程
        /// </summary>
        MT_Tutorial,
        
        /// <summary>
        ///     支持
        /// </summary>
        MT_Support,
        
        /// <summary>
        ///     问卷调查
        /// </summary>
        MT_Questionnaire,
    
        
        // Module Normal
        /// <summary>
        ///     单人模式
        /// </summary>
        MT_SinglePlayer = 100,

        /// <summary>
        ///     多人模式
        /// </summary>
        MT_Battle,

        /// <summary>
        ///     实验室
        /// </summary>
        MT_LAB,
    }
}
