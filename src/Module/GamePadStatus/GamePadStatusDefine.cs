/*
 * Gamepad status types, gamepad UI event ids and gamepad button ids.
 */
namespace Module.GamePadStatus
{
    public enum GamePadStatusType
    {
        /// <summary>
        /// From 1 to 6 connect and disconnect alternate: odd ids connect and even ids disconnect,
        /// for example mouse 3 and 4.
        /// </summary>
        None = 0,
        GamePadConnected = 1,
        GamePadDisConnected = 2,
        GamePadMouseConnected = 3,
        GamePadMouseDisConnected = 4,
        GamePadKeybordConnected = 5,
        GamePadKeybordDisConnected = 6,
        /// <summary>
        /// 手柄电池电量低
        /// </summary>
        GamePadLowBattery = 7,
        /// <summary>
        /// 设备电池低
        /// </summary>
        DevicesLowBattery = 8,
        /// <summary>
        ///  设备电池最低
        /// </summary>
        DevicesLowestBattery = 9
    }

    public enum GamePadEventID
    {
        /// <summary>
        /// Only 1 and 0xA (10) are named.
        /// </summary>
        Event_UIOpenStatusType = 0x01,
        Event_CloseAnimFinish = 0xA
    }

    public enum GamePadButtonType
    {
        //右键
        GamePadMouseRightButton = 0,
        //左键
        GamePadMouseLeftButton = 1,
        /// <summary>
        /// The mouse buttons hold 0 and 1, so these start at 2.
        /// </summary>
        GamePadC1 = 2,
        GamePadC2 = 3,
        GamePadFire = 4,
        GamePadFn = 5
    }
}
