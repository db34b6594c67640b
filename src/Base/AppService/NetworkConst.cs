namespace Base.AppService
{
    /// <summary>
    /// Which of the server URL table's addresses the requests use: the release ones.
    /// </summary>
    public static class NetworkConst
    {
        public static bool isDebug = false;
    }
}
