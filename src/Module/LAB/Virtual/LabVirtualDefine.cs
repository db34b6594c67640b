namespace Module.LAB.Virtual
{
    public enum WebViewControlEventType
    {
        CodePageDidLoad = 0,
        CoursePageDidLoad = 1
    }

    /// <summary>
    /// Implicit values run from 0 to 16, with OnEnterProgramList as 16. Inserting a member
    /// renumbers everything after it.
    /// </summary>
    public enum WebViewSubscribeEventType
    {
        RobotConnection = 0,
        RobotConnectionType,
        RobotBatteryPercent,
        GamePadBatteryPercent,
        RobotSignalQuality,
        RobotAttitudeInfo,
        RobotGimbalAttitude,
        ScratchLog,
        ScratchBlockState,
        ScratchExecutionState,
        ScratchDidUpload,
        CodePageTypeDidChanged,
        ScratchErrorInfo,
        ToastInfo,
        OuputInfo,
        OnReceiveDsp,
        OnEnterProgramList
    }

    public enum WebPageType
    {
        CoursePage = 0,
        CodePage,
        IntroductionPage,
        FeedbackPage
    }

    public enum WebToastType
    {
        Success = 0,
        Warning,
        Error,
        Normal
    }

    /// <summary>
    /// 虚实交互操控类型
    /// </summary>
    public enum VirtualRealControlEvent
    {
        Start = 0,
        Complete

    }
    /// <summary>
    /// LABScriptState adds Uploading, Stopping and Complete, so its numbers do not line up with
    /// BRIRERELScratchState.
    /// </summary>
    public enum LABScriptState
    {
        None,
        Uploading,
        Running,
        Stopping,
        Complete,
        CustomSkillRunning,
        OfflineSkillRunning,
        Error
    }

    /// <summary>
    /// AP is 1 here but 0 in BRIRERELWiFiMode and RMWifiMode. Station is 2 in all three.
    /// </summary>
    public enum WebViewConnectionType
    {
        NotConnected = 0,
        AP = 1,
        Station = 2,
        RC = 3
    }

    /// <summary>
    /// 控制类型，是操控实体车还是操控虚拟车
    /// </summary>
    public enum VisualControlType
    {
        //实体车
        Real = 0,
        //虚拟车
        UnReal
    }
}
