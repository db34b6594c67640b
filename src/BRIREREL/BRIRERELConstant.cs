namespace BRIREREL
{
    /// <summary>
    /// Constants shared by the robot link's modules.
    /// </summary>
    public static class BRIRERELConstant
    {
        /// <summary>
        /// Prefix of the robot link's log lines.
        /// </summary>
        public const string RDK_LOG_TAG = "[RDK] ";
    }
}
