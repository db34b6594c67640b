/*
 * Holds the firmware upgrade event ids and two state enums. CheckingState and FirmwareUpgradeState
 * have no access modifier, so they are internal to the assembly, while FUEventID is public.
 * FUEventID runs from 0 to 30 without gaps, so a new id goes after
 * Event_GamePadAppFrimVersionInfo, at 31.
 */
namespace Module.FirmwareUpgrade
{
    /// <summary>
    /// Start is 0 and the default; CheckSuccece is 3.
    /// </summary>
    enum CheckingState
    {
        Start = 0,
        Checking = 1,
        CheckFailed = 2,
        CheckSuccece = 3
    }

    public enum FUEventID
    {
        Event_DeviceConectChange = 0,
        Event_NetChange = 1,
        Event_GetServerCfgFinish = 2,
        Event_GetDeviceCfgFinish = 3,
        Event_ReceiveDeviceCfg = 4,
        Event_DownloadFinih = 5,
        Event_DownlaodProgress = 6,
        Event_GetServerConnectStatus = 7,
        Event_TarFinish = 8,
        Event_UploadProgress = 9,
        Event_UploadStatus = 10,
        Event_UpgradeProgress = 11,
        Event_UpgradeStatus = 12,
        Event_DeviceReBootProgress = 13,
        Event_DeviceReboot = 14,
        Event_DeviceBatteryChange = 15,
        Event_GetCurrentState = 16,
        Event_GetDeviceCfg = 17,
        Event_GetAppCacheCfg = 18,
        Event_AppCacheCfgFinish = 19,
        Event_UI2Exit = 20,
        Event_UIChangeState = 21,
        Event_UILastVersionInfo = 22,
        Event_UIUpdateWaitDownInfo = 23,
        Event_UIUpdateWaitDownTips = 24,
        Event_UIUpdateWaitInstallInfo = 25,
        Event_UIUpdateAppCacheVersion = 26,
        Event_UIClickDown = 27,
        Event_UIClickUpdate = 28,
        Event_UIGetGamePadAppFirmVersion = 29,
        Event_GamePadAppFrimVersionInfo = 30
    }

    /// <summary>
    /// Numbered 0 to 10 in declaration order, from Initialize to End; Initialize is the default.
    /// </summary>
    enum FirmwareUpgradeState
    {
        Initialize = 0,
        LoadCheckingCfg = 1,
        LastVersion = 2,
        LoadCheckCfgFailed = 3,
        HaveNewCfgDown = 4,
        Downloading = 5,
        WaitInstall = 6,
        UpLoadtoDevice = 7,
        DeviceUpgradeing = 8,
        WaitDeviceReboot = 9,
        End = 10
    }
}
