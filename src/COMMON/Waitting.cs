/*
 * Tracks whether the waiting view should be shown and opens or closes the MT_Waitting module only
 * when that state changes. ShowWaitting closes the view and then reopens it, so each call restarts
 * the view before sending the Watting event, with or without an info text.
 */
namespace COMMON
{
    using UI;

    public static class Waitting
    {
        private static bool mIsWaitting;

        static Waitting()
        {
        }

        public static void CloseWitting()
        {
            Value = false;
        }

        public static void ShowWaitting(string info)
        {
            CloseWitting();
            Value = true;
            EventMachine.SendEvent(CommonEventID.Event_UIView_Watting, new object[] { info });
        }

        public static void ShowWaitting()
        {
            CloseWitting();
            Value = true;
            EventMachine.SendEvent(CommonEventID.Event_UIView_Watting, new object[0]);
        }

        public static bool Value
        {
            set
            {
                // Assignments that do not change the state send nothing. Opening is skipped if the
                // view already exists, and closing is skipped if it does not.
                if (mIsWaitting != value)
                {
                    if (mIsWaitting)
                    {
                        if (UIViewRoot.Instance.ViewIsExist(ModuleType.MT_Waitting))
                        {
                            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, new object[] { ModuleType.MT_Waitting });
                        }
                    }
                    else if (!UIViewRoot.Instance.ViewIsExist(ModuleType.MT_Waitting))
                    {
                        EventMachine.SendEvent(CommonEventID.Event_UIView_Open, new object[] { ModuleType.MT_Waitting });
                    }
                    mIsWaitting = value;
                }
            }
        }
    }
}
