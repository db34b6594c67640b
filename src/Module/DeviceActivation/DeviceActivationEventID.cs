/*
 * Device activation event ids 0 to 3, with the UI requests at 2 and 3.
 */
namespace Module.DeviceActivation
{
    public enum DeviceActivationEventID
    {
        Event_DeviceActivationInfo = 0,
        Event_DeviceActivationSuccess = 1,
        Event_UI2DeviceActivation = 2,
        Event_UI2Exit = 3
    }
}
