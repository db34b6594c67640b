using System;
using Base.TOOL;

namespace COMMON
{
    /// <summary>
    /// The app's event bus. Handlers are keyed by any enum value and get the sender's arguments as
    /// they were passed (an explicit object[] arrives as the argument array itself).
    /// </summary>
    public static class EventMachine
    {
        private static readonly BaseEventMachine mMachine = new BaseEventMachine();

        public static void Register(Enum id, BaseEventMachine.OnEvent handler)
        {
            mMachine.Register(id, handler);
        }

        public static void Unregister(Enum id, BaseEventMachine.OnEvent handler)
        {
            mMachine.Unregister(id, handler);
        }

        public static void SendEvent(Enum id, params object[] args)
        {
            mMachine.SendEvent(id, args);
        }
    }
}
