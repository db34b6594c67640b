/*
 * Connection event ids: 0 to 5 report changes, 6 to 15 query or save values, and 16 to 18 act on
 * the UI.
 */
namespace Module.RMConnection
{
    public enum RMConnectionEvent
    {
        SignalQualityChange = 0,
        BatteryPowerPercentChange = 1,
        WiFiModeChange = 2,
         WiFiSSIDChange = 3,
        WifiPassword = 4,
        ConnectionGUID = 5,

        /// <summary>
        /// From 7 to 10 each getter is its change event plus 7: GetWiFiMode 9 is WiFiModeChange 2 +
        /// 7.
        /// </summary>
        GetIsConnect = 6,
        GetSignalQuality = 7,
        GetBatteryPowerPercent = 8,
        GetWiFiMode = 9,
        GetWiFiSSID = 10,
        GetBRIRERELWifiLinkSSID = 11,    // 速连 wifi 热点名称
        GetBRIRERELWifiLinkPassword = 12,    // 速连 密码
        GetWifiPassword = 13,
        GetConnectionGUID = 14, // 配对码
        SaveWiFiPassword = 15,

        OpenSettingView = 16,   // 打开设置界面
        ChangeTopBarTittle = 17,   // 修改标题
        CloseRMConnectionUI = 18
    }
}
