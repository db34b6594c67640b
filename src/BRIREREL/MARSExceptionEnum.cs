namespace BRIREREL
{
    /// <summary>
    /// Robot exception codes as listed by BRIRERELRobomasterSystemExceptions: the device type in the
    /// upper 16 bits, the device's code in the lower 16.
    /// </summary>
    public enum MARSExceptionEnum
    {
        /// <summary>
        /// The battery's voltage is at its lowest.
        /// </summary>
        ME_PC_Low_Voltage = 0x030A0001
    }
}
