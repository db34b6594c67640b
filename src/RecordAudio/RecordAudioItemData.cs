namespace RecordAudio
{
    /// <summary>
    /// What a voice clip in the list is doing.
    /// </summary>
    public enum EAudioItemStatus
    {
        ENormal,
        // 单次播放
        EPlaying,
        // 循环播放
        EPlayLooping,
        // 传输到机器人中
        ETransing,
    }

    /// <summary>
    /// How a recording ended: kept (released, or the longest a clip may be) or dropped (too short,
    /// or released over the cancel area).
    /// </summary>
    public enum EAudioRecordStop
    {
        ENormalRecordStop,
        EMaxRecordStop,
        ECancelRecordStopByInvalid,
        ECancelRecordStopByUser,
    }

    /// <summary>
    /// One voice clip of the list: its file id (the number its file name starts with), the file's
    /// path and what it is doing.
    /// </summary>
    public class RecordAudioItemData
    {
        public uint fileID;
        public string fileName;
        public EAudioItemStatus status;

        public RecordAudioItemData(uint fileID, string fileName, EAudioItemStatus status)
        {
            this.fileID = fileID;
            this.fileName = fileName;
            this.status = status;
        }
    }
}
