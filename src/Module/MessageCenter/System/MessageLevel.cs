namespace Module.MessageCenter.System
{
    /// <summary>
    /// The level of a robot exception code: bits 14 and 15 of the code (MessageEntity.MessageType).
    /// </summary>
    public enum MessageLevel
    {
        RM_MSG_LEVEL_INVALID = 0,
        RM_MSG_LEVEL_OF_REMIND = 1,
        RM_MSG_LEVEL_OF_WARNING = 2,
        RM_MSG_LEVEL_OF_ERROR = 3,
    }
}
