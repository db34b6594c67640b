namespace Module.RMConnection.View
{
    /// <summary>
    /// None is 4, so 3 is unused. AP and Station match BRIRERELWiFiMode's 0 and 2.
    /// </summary>
    public enum RMWifiMode
    {
        AP = 0,
        SDR = 1,
        Station = 2,
        None = 4
    }
}
