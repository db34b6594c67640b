/*
 * Message center event ids 0 to 2.
 */
namespace Module.MessageCenter.System
{
     public enum MessageCenterEvent
    {
        ReceiveMessage = 0,
        ClearAllMessage = 1,
        CloseMessageCenterUI = 2,
    }

}
