/*
 * Drives the loading view only through events. Enable opens or closes the MT_Loading module.
 * SetTipInfo sends a Loading event with -1f and a module type, and SetValue sends one with just
 * the value.
 */
namespace COMMON
{
    public static class Loading
    {
        public static bool Enable
        {
            set
            {
                if (value)
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Open, new object[] { ModuleType.MT_Loading });
                }
                else
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, new object[] { ModuleType.MT_Loading });
                }
            }
        }

        public static void SetTipInfo(ModuleType moduleType)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Loading, new object[] { -1f, moduleType });
        }

        public static void SetValue(float value)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Loading, new object[] { value });
        }
    }
}
