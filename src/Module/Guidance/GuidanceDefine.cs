/*
 * Guidance states and event ids.
 */
namespace Module.Guidance
{
    /// <summary>
    /// Runs 0 to 6 from none to end; none is the default.
    /// </summary>
    public enum state
    { 
        none,
        start,
        DeviceActivation,
        MotorAddress,
        AmorAddress,
        Finish,
        end
    }
    public enum GuidanceEventID
    {
        EventID_GuidanceStartStep = 0,
        EventID_GuidanceFailure = 1,
        EventID_UI2GuidanceActive = 2,
        EventID_UI2GuidanceState = 3
    }
}
