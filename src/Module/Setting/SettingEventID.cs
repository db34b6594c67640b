/*
 * One setting event id, 0; with no access modifier the enum is internal.
 */
namespace Module.Setting
{
    enum SettingEventID
    {
        ShowTutorialPanel = 0,
    }
}
