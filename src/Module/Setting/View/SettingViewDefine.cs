/*
 * Message severities 0 to 3 and setting view types 0 to 4, both starting at 0.
 */
namespace Module.Setting.View
{
    public enum EMessageType
    {
        Debug = 0,
        Tips = 1,
        Warring = 2,
        Error = 3
    }

    public enum ESettingViewType
    {
        SettingView_Device = 0,
        SettingView_Connect = 1,
        SettingView_Display = 2,
        SettingView_Control = 3,
        SettingView_System = 4
    }
}
