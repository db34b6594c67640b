namespace Virtual
{
    /// <summary>
    /// The page's control requests, sent on the event bus by VisualControlAbstraction (each also on
    /// All, with the request as the first argument).
    /// </summary>
    public enum VirtualControlEvent
    {
        All = 0,
        Start,
        Complete,
        Stop,
        Save,
        PythonCode,
        RunBlock,
        GoProgramListMenu,
        StartPushBatteryPercent,
        StopPushBatteryPercent,
        StartPushWifiQuality,
        StopPushWifiQuality,
        StartPushScratchState,
        StopPushScratchState,
        StartPushConnectionStatus,
        StopPushConnectionStatus,
        toggleWebPageFullScreen,
        GoConnectCar,
        PlayAudio,
        GoHome,
        loginExpired,
        GoProgramEditPage,
        GoGuideMenu
    }
}
