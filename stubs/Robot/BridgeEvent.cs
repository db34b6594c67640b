// Stand-in for the robot: the bridge's event numbers and one call into the bridge, as seen by the robot.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RobotStandIn
{
    /// <summary>
    /// The event types the bridge carries (the high 32 bits of an event number; the low 32 bits are
    /// the subtype: the key's id for the key/value types, a function or step number for the others).
    /// </summary>
    public static class RobotEventType
    {
        public const uint SetValue = 0;
        public const uint GetValue = 1;
        public const uint GetAvailableValue = 2;
        public const uint PerformAction = 3;
        public const uint StartListening = 4;
        public const uint StopListening = 5;
        public const uint Activation = 6;
        public const uint LocalAlbum = 7;
        public const uint FirmwareUpgrade = 8;
        public const uint Connection = 100;
        public const uint Security = 101;
        public const uint PrintLog = 200;
        public const uint StartVideo = 300;
        public const uint StopVideo = 301;
        public const uint Render = 302;
        public const uint GetNativeTexture = 303;
        public const uint VideoTransferSpeed = 304;
        public const uint AudioDataRecv = 305;
        public const uint VideoDataRecv = 306;
        public const uint NativeFunctions = 500;

        /// <summary>
        /// Top byte of the tag of an event sent to the app: how the app reads the data pointer.
        /// The low 56 bits carry the request's sequence number (0 for pushes).
        /// </summary>
        public const ulong TagString = 0UL << 56;
        public const ulong TagNumber = 1UL << 56;

        public static ulong Code(uint type, uint subType)
        {
            return ((ulong)type << 32) | subType;
        }

        public static uint TypeOf(ulong code)
        {
            return (uint)(code >> 32);
        }

        public static uint SubTypeOf(ulong code)
        {
            return (uint)(code & 0xFFFFFFFFUL);
        }

        public static string Name(uint type)
        {
            switch (type)
            {
                case SetValue: return "SetValue";
                case GetValue: return "GetValue";
                case GetAvailableValue: return "GetAvailableValue";
                case PerformAction: return "PerformAction";
                case StartListening: return "StartListening";
                case StopListening: return "StopListening";
                case Activation: return "Activation";
                case LocalAlbum: return "LocalAlbum";
                case FirmwareUpgrade: return "FirmwareUpgrade";
                case Connection: return "Connection";
                case Security: return "Security";
                case PrintLog: return "PrintLog";
                case StartVideo: return "StartVideo";
                case StopVideo: return "StopVideo";
                case Render: return "Render";
                case GetNativeTexture: return "GetNativeTexture";
                case VideoTransferSpeed: return "VideoTransferSpeed";
                case AudioDataRecv: return "AudioDataRecv";
                case VideoDataRecv: return "VideoDataRecv";
                case NativeFunctions: return "NativeFunctions";
                default: return type.ToString();
            }
        }
    }

    public enum BridgeDataKind
    {
        /// <summary>UnitySendEvent with a null pointer.</summary>
        None,
        /// <summary>UnitySendEvent with a pointer: the app's shared read buffer, or a struct for SetValue/PerformAction.</summary>
        Pointer,
        /// <summary>UnitySendEventWithString.</summary>
        String,
        /// <summary>UnitySendEventWithNumber.</summary>
        Number,
    }

    /// <summary>
    /// One call the app made into the bridge, handed to handlers registered with Robot.OnEvent.
    /// </summary>
    public sealed class BridgeEvent
    {
        public uint Type { get; }
        public uint SubType { get; }
        public ulong Tag { get; }
        public BridgeDataKind Kind { get; }
        public IntPtr Pointer { get; }
        public string Text { get; }
        public ulong Number { get; }

        internal bool Answered { get; private set; }

        internal BridgeEvent(ulong code, BridgeDataKind kind, IntPtr pointer, string text, ulong number, ulong tag)
        {
            Type = RobotEventType.TypeOf(code);
            SubType = RobotEventType.SubTypeOf(code);
            Kind = kind;
            Pointer = pointer;
            Text = text;
            Number = number;
            Tag = tag;
        }

        /// <summary>
        /// A synchronous read: the app passed its shared buffer (Robot.SharedBufferSize bytes) and
        /// reads it as soon as the call returns.
        /// </summary>
        public bool IsSynchronousRead
        {
            get
            {
                return Kind == BridgeDataKind.Pointer && Pointer != IntPtr.Zero
                    && Type != RobotEventType.SetValue && Type != RobotEventType.PerformAction;
            }
        }

        /// <summary>Answers a synchronous read with a string (UTF-8, NUL-terminated, cut to fit).</summary>
        public void ReplyString(string value)
        {
            if (!IsSynchronousRead)
            {
                throw new InvalidOperationException("Not a synchronous read: " + RobotEventType.Name(Type) + "/" + SubType);
            }
            WriteString(Pointer, value);
            Answered = true;
        }

        /// <summary>Answers a synchronous read with a 32-bit int (read with Marshal.ReadInt32).</summary>
        public void ReplyInt32(int value)
        {
            if (!IsSynchronousRead)
            {
                throw new InvalidOperationException("Not a synchronous read: " + RobotEventType.Name(Type) + "/" + SubType);
            }
            Marshal.WriteInt64(Pointer, 0);
            Marshal.WriteInt32(Pointer, value);
            Answered = true;
        }

        internal static void WriteString(IntPtr buffer, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            int length = Math.Min(bytes.Length, Robot.SharedBufferSize - 1);
            if (length < bytes.Length)
            {
                Console.Error.WriteLine("robot: reply of " + bytes.Length + " bytes cut to the shared buffer's " + Robot.SharedBufferSize);
            }
            Marshal.Copy(bytes, 0, buffer, length);
            Marshal.WriteByte(buffer, length, 0);
        }

        public override string ToString()
        {
            string data = Kind == BridgeDataKind.String ? " \"" + Text + "\"" : Kind == BridgeDataKind.Number ? " " + Number : "";
            return RobotEventType.Name(Type) + "/" + SubType + data + " tag " + Tag;
        }
    }
}
