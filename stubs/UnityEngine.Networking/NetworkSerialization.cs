// Stand-in for the Unity engine's UNet serialization: NetworkWriter/NetworkReader (a real binary round trip), ids, messages.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>Little-endian binary writer with UNet's packed (variable length) integers.</summary>
    public class NetworkWriter
    {
        private const int MaxStringLength = 1024 * 32;
        private byte[] mBuffer;
        private int mPosition;

        public NetworkWriter()
        {
            mBuffer = new byte[64];
        }

        public NetworkWriter(byte[] buffer)
        {
            mBuffer = buffer;
        }

        public short Position
        {
            get { return (short)mPosition; }
        }

        public byte[] ToArray()
        {
            var copy = new byte[mPosition];
            Buffer.BlockCopy(mBuffer, 0, copy, 0, mPosition);
            return copy;
        }

        public byte[] AsArray()
        {
            return mBuffer;
        }

        public void SeekZero()
        {
            mPosition = 0;
        }

        /// <summary>A message is a 2-byte size (filled in by FinishMessage), the 2-byte type, then the body.</summary>
        public void StartMessage(short msgType)
        {
            SeekZero();
            Write((short)0);
            Write(msgType);
        }

        public void FinishMessage()
        {
            int end = mPosition;
            mPosition = 0;
            Write((ushort)(end - 4));
            mPosition = end;
        }

        public void Write(byte value)
        {
            if (mPosition + 1 > mBuffer.Length)
            {
                Array.Resize(ref mBuffer, Math.Max(mBuffer.Length * 2, mPosition + 1));
            }
            mBuffer[mPosition++] = value;
        }

        private void WriteLittleEndian(ulong value, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Write((byte)(value >> (8 * i)));
            }
        }

        public void Write(sbyte value) { Write((byte)value); }
        public void Write(char value) { Write((byte)value); }
        public void Write(bool value) { Write((byte)(value ? 1 : 0)); }
        public void Write(short value) { WriteLittleEndian((ushort)value, 2); }
        public void Write(ushort value) { WriteLittleEndian(value, 2); }
        public void Write(int value) { WriteLittleEndian((uint)value, 4); }
        public void Write(uint value) { WriteLittleEndian(value, 4); }
        public void Write(long value) { WriteLittleEndian((ulong)value, 8); }
        public void Write(ulong value) { WriteLittleEndian(value, 8); }
        public void Write(float value) { Write(BitConverter.SingleToUInt32Bits(value)); }
        public void Write(double value) { Write(BitConverter.DoubleToUInt64Bits(value)); }

        /// <summary>UTF-8 bytes after a ushort byte count; null is written as "".</summary>
        public void Write(string value)
        {
            if (value == null)
            {
                Write((ushort)0);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length >= MaxStringLength)
            {
                throw new IndexOutOfRangeException("Serialize(string) too long: " + value.Length);
            }
            Write((ushort)bytes.Length);
            Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Any count is copied here byte by byte. The engine instead logs an error and writes
        /// nothing when count is over 65535.
        /// </summary>
        public void Write(byte[] buffer, int count)
        {
            Write(buffer, 0, count);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Write(buffer[offset + i]);
            }
        }

        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            // There is no size limit here. A count over 65535 is written below with its size cut
            // to 16 bits while all the bytes still follow, so the reader gets a wrong length. The
            // engine logs an error and writes nothing for such a count. A null buffer or a count
            // of 0 gives a lone zero size, as it does in the engine.
            if (buffer == null || count == 0)
            {
                Write((ushort)0);
                return;
            }
            Write((ushort)count);
            Write(buffer, 0, count);
        }

        public void WriteBytesFull(byte[] buffer)
        {
            WriteBytesAndSize(buffer, buffer == null ? 0 : buffer.Length);
        }

        /// <summary>1 byte up to 240, 2 up to 2287, 3 up to 67823, else a marker and 3 or 4 bytes.</summary>
        public void WritePackedUInt32(uint value)
        {
            WritePackedUInt64(value);
        }

        public void WritePackedUInt64(ulong value)
        {
            if (value <= 240)
            {
                Write((byte)value);
            }
            else if (value <= 2287)
            {
                Write((byte)((value - 240) / 256 + 241));
                Write((byte)((value - 240) % 256));
            }
            else if (value <= 67823)
            {
                Write((byte)249);
                Write((byte)((value - 2288) / 256));
                Write((byte)((value - 2288) % 256));
            }
            else
            {
                int count = 3;
                while (count < 8 && (value >> (8 * count)) != 0)
                {
                    count++;
                }
                Write((byte)(250 + count - 3));
                WriteLittleEndian(value, count);
            }
        }

        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        public void Write(Vector2 value) { Write(value.x); Write(value.y); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }

        public void Write(NetworkIdentity value)
        {
            WritePackedUInt32(value == null ? 0u : value.netId.Value);
        }

        public void Write(GameObject value)
        {
            Write(value == null ? null : value.GetComponent<NetworkIdentity>());
        }

        public void Write(MessageBase msg)
        {
            msg.Serialize(this);
        }
    }

    /// <summary>Reads what NetworkWriter wrote, in the same order.</summary>
    public class NetworkReader
    {
        private readonly byte[] mBuffer;
        private int mPosition;

        public NetworkReader() : this(new byte[0])
        {
        }

        public NetworkReader(byte[] buffer)
        {
            mBuffer = buffer ?? new byte[0];
        }

        public NetworkReader(NetworkWriter writer) : this(writer.ToArray())
        {
        }

        public uint Position
        {
            get { return (uint)mPosition; }
        }

        public int Length
        {
            get { return mBuffer.Length; }
        }

        public void SeekZero()
        {
            mPosition = 0;
        }

        public byte ReadByte()
        {
            if (mPosition >= mBuffer.Length)
            {
                throw new IndexOutOfRangeException("NetworkReader:ReadByte out of range:" + ToString());
            }
            return mBuffer[mPosition++];
        }

        private ulong ReadLittleEndian(int count)
        {
            ulong value = 0;
            for (int i = 0; i < count; i++)
            {
                value |= (ulong)ReadByte() << (8 * i);
            }
            return value;
        }

        public sbyte ReadSByte() { return (sbyte)ReadByte(); }
        public char ReadChar() { return (char)ReadByte(); }
        public bool ReadBoolean() { return ReadByte() != 0; }
        public short ReadInt16() { return (short)ReadLittleEndian(2); }
        public ushort ReadUInt16() { return (ushort)ReadLittleEndian(2); }
        public int ReadInt32() { return (int)ReadLittleEndian(4); }
        public uint ReadUInt32() { return (uint)ReadLittleEndian(4); }
        public long ReadInt64() { return (long)ReadLittleEndian(8); }
        public ulong ReadUInt64() { return ReadLittleEndian(8); }
        public float ReadSingle() { return BitConverter.UInt32BitsToSingle(ReadUInt32()); }
        public double ReadDouble() { return BitConverter.UInt64BitsToDouble(ReadUInt64()); }

        public string ReadString()
        {
            int count = ReadUInt16();
            // No upper bound is checked when reading. A stored size of 32768 or more is decoded
            // here, where the engine's ReadString throws IndexOutOfRangeException for it. A size
            // of 0 gives "" as in the engine.
            return count == 0 ? "" : Encoding.UTF8.GetString(ReadBytes(count));
        }

        public byte[] ReadBytes(int count)
        {
            if (count < 0 || mPosition + count > mBuffer.Length)
            {
                throw new IndexOutOfRangeException("NetworkReader:ReadBytes out of range: (" + count + ") " + ToString());
            }
            var bytes = new byte[count];
            Buffer.BlockCopy(mBuffer, mPosition, bytes, 0, count);
            mPosition += count;
            return bytes;
        }

        public byte[] ReadBytesAndSize()
        {
            int count = ReadUInt16();
            return count == 0 ? new byte[0] : ReadBytes(count);
        }

        public uint ReadPackedUInt32()
        {
            ulong value = ReadPackedUInt64();
            if (value > uint.MaxValue)
            {
                throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + value);
            }
            return (uint)value;
        }

        public ulong ReadPackedUInt64()
        {
            byte a0 = ReadByte();
            if (a0 < 241)
            {
                return a0;
            }
            byte a1 = ReadByte();
            if (a0 <= 248)
            {
                return 240 + 256 * (ulong)(a0 - 241) + a1;
            }
            if (a0 == 249)
            {
                return 2288 + 256 * (ulong)a1 + ReadByte();
            }
            return a1 | (ReadLittleEndian(a0 - 250 + 2) << 8);
        }

        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
        public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        public Color ReadColor() { return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }

        public NetworkIdentity ReadNetworkIdentity()
        {
            return NetworkServer.FindIdentity(ReadNetworkId());
        }

        public GameObject ReadGameObject()
        {
            NetworkIdentity identity = ReadNetworkIdentity();
            return identity == null ? null : identity.gameObject;
        }

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(this);
            return msg;
        }

        public override string ToString()
        {
            return "NetBuf sz:" + mBuffer.Length + " pos:" + mPosition;
        }
    }

    /// <summary>The id the server gives a spawned object; 0 means none.</summary>
    [Serializable]
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        public static NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
        internal static NetworkInstanceId Zero = new NetworkInstanceId(0);

        private readonly uint mValue;

        public NetworkInstanceId(uint value)
        {
            mValue = value;
        }

        public uint Value
        {
            get { return mValue; }
        }

        public bool IsEmpty()
        {
            return mValue == 0;
        }

        public bool Equals(NetworkInstanceId other) { return mValue == other.mValue; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId other && Equals(other); }
        public override int GetHashCode() { return (int)mValue; }
        public override string ToString() { return mValue.ToString(); }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.mValue == b.mValue; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.mValue != b.mValue; }
    }

    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader)
        {
        }

        public virtual void Serialize(NetworkWriter writer)
        {
        }
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    /// <summary>A received message: its type, the connection it came over, and a reader on its body.</summary>
    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public int channelId;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            return reader.ReadMessage<TMsg>();
        }

        public void ReadMessage<TMsg>(TMsg msg) where TMsg : MessageBase
        {
            msg.Deserialize(reader);
        }
    }

    /// <summary>The engine's message types; a program's own start above Highest.</summary>
    public class MsgType
    {
        public const short Rpc = 2;
        public const short Command = 5;
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Error = 34;
        public const short Ready = 35;
        public const short NotReady = 36;
        public const short AddPlayer = 37;
        public const short RemovePlayer = 38;
        public const short Scene = 39;
        public const short LobbyReadyToBegin = 43;
        public const short LobbySceneLoaded = 44;
        public const short LobbyAddPlayerFailed = 45;
        public const short LobbyReturnToLobby = 46;
        public const short Highest = 47;
    }

    public class Channels
    {
        public const int DefaultReliable = 0;
        public const int DefaultUnreliable = 1;
    }

    /// <summary>Script CRCs are only recorded: both ends are this same program.</summary>
    public class NetworkCRC
    {
        internal static readonly System.Collections.Generic.Dictionary<string, int> sScripts = new System.Collections.Generic.Dictionary<string, int>();

        public static bool scriptCRCCheck { get; set; }

        public static void RegisterBehaviour(string name, int channel)
        {
            sScripts[name] = channel;
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class StringMessage : MessageBase
    {
        public string value;

        public StringMessage()
        {
        }

        public StringMessage(string v)
        {
            value = v;
        }

        public override void Deserialize(NetworkReader reader) { value = reader.ReadString(); }
        public override void Serialize(NetworkWriter writer) { writer.Write(value); }
    }

    public class IntegerMessage : MessageBase
    {
        public int value;

        public IntegerMessage()
        {
        }

        public IntegerMessage(int v)
        {
            value = v;
        }

        public override void Deserialize(NetworkReader reader) { value = (int)reader.ReadPackedUInt32(); }
        public override void Serialize(NetworkWriter writer) { writer.WritePackedUInt32((uint)value); }
    }

    public class EmptyMessage : MessageBase
    {
    }
}

namespace UnityEngine.Networking.Match
{
    /// <summary>Matchmaking (the relay service) is not reached; the type is here for declarations.</summary>
    public class MatchInfo
    {
        public string address { get; private set; }
        public int port { get; private set; }
        public int domain { get; private set; }
        public bool usingRelay { get; private set; }
    }
}
