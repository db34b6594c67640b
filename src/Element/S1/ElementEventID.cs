/*
 * Element event ids numbered 0 to 3, one id per name.
 */
namespace Element.S1
{
    public enum ElementEventID
    {
        Event_JoystickValue = 0,
        Event_RightJoystickTouch = 1,
        Event_LeftJoystickTouch = 2,
        Event_SafeModeLock = 3
    }
}
