namespace Module.Menu
{
    /// <summary>
    /// Values start at 0x01, so 0 is unnamed.
    /// </summary>
    public enum MenuEventID
    {
        /// <summary>
        /// 按下主菜单 enter按钮，修改主菜单状态
        /// </summary>
        Event_PressEnterButton = 0x01,

        //菜单界面
        Event_UpdateVersion = 0x02,

        Event_UpdateFirmVersion = 0x03
    }
}
