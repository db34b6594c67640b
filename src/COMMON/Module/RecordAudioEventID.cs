namespace COMMON.Module
{
    /// <summary>
    /// Events of the voice-clip panel (the recorder's own, beside CommonEventID's start, stop and
    /// play events).
    /// </summary>
    public enum RecordAudioEventID
    {
        // 某条录音的状态改变：文件ID (uint)，状态 (EAudioItemStatus)
        ERecordAudioItemStateChange = 1,
    }
}
