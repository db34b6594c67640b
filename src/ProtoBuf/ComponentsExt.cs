/*
 * Wire format options and the extension contract used by protobuf serialization.
 */
namespace ProtoBuf
{
    /// <summary>
    /// Default is 0 and the other formats take 1 to 4.
    /// </summary>
    public enum DataFormat
    {
        Default = 0,
        ZigZag = 1,
        TwosComplement = 2,
        FixedSize = 3,
        Group = 4,
    }
    public interface IExtensible
    {
        IExtension GetExtensionObject(bool createIfMissing);
    }

    public enum ImplicitFields
    {
        None,
        AllPublic,
        AllFields
    }

    /// <summary>
    /// Fixed32 and Fixed32BigEndian are separate members, so byte order is part of the prefix
    /// style.
    /// </summary>
    public enum PrefixStyle
    {
        None,
        Base128,
        Fixed32,
        Fixed32BigEndian,
    }
    public interface IExtension
    {
        System.IO.Stream BeginAppend();
        void EndAppend(System.IO.Stream stream, bool commit);
        System.IO.Stream BeginQuery();
        void EndQuery(System.IO.Stream stream);
        int GetLength();
    }
}
