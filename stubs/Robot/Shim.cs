// Stand-in for the robot: the managed side of the native bridge shim (libunitybridge.so, built from unitybridge.c).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace RobotStandIn
{
    /// <summary>
    /// Attaches the robot to the shim (which hands it every call the app makes into the bridge) and
    /// delivers events to the app through the callbacks the app registered with the shim.
    /// </summary>
    internal static unsafe class Shim
    {
        private const string LibraryName = "unitybridge";

        /// <summary>Mirrors RobotStandInCalls in unitybridge.c, field for field.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Calls
        {
            public IntPtr Create;
            public IntPtr Destroy;
            public IntPtr Initialize;
            public IntPtr Uninitialize;
            public IntPtr SendEvent;
            public IntPtr SendString;
            public IntPtr SendNumber;
            public IntPtr SetCallback;
        }

        /// <summary>The shape of the app's callback, for holding on to the delegate behind it.</summary>
        private delegate void EventCallback(ulong e, IntPtr data, int length, ulong tag);

        [DllImport(LibraryName)]
        private static extern IntPtr RobotStandInAttach(Calls* calls);

        private static delegate* unmanaged<ulong, IntPtr, int, ulong, void> sEmit;

        /// <summary>
        /// The delegates behind the callbacks the app registered, kept alive while the shim's table
        /// points at them (the app hands in a fresh delegate and keeps no reference to it).
        /// </summary>
        private static readonly Dictionary<ulong, Delegate> sCallbacks = new Dictionary<ulong, Delegate>();

        public static void Attach()
        {
            Calls calls;
            calls.Create = (IntPtr)(delegate* unmanaged<IntPtr, int, void>)&OnCreate;
            calls.Destroy = (IntPtr)(delegate* unmanaged<void>)&OnDestroy;
            calls.Initialize = (IntPtr)(delegate* unmanaged<int>)&OnInitialize;
            calls.Uninitialize = (IntPtr)(delegate* unmanaged<void>)&OnUninitialize;
            calls.SendEvent = (IntPtr)(delegate* unmanaged<ulong, IntPtr, ulong, void>)&OnSendEvent;
            calls.SendString = (IntPtr)(delegate* unmanaged<ulong, IntPtr, ulong, void>)&OnSendString;
            calls.SendNumber = (IntPtr)(delegate* unmanaged<ulong, ulong, ulong, void>)&OnSendNumber;
            calls.SetCallback = (IntPtr)(delegate* unmanaged<ulong, IntPtr, void>)&OnSetCallback;
            sEmit = (delegate* unmanaged<ulong, IntPtr, int, ulong, void>)RobotStandInAttach(&calls);
        }

        public static void Detach()
        {
            RobotStandInAttach(null);
        }

        /// <summary>Sends a string event (e.g. a reply envelope) to the app's callback.</summary>
        public static void EmitString(ulong code, string text, ulong tag)
        {
            if (sEmit == null)
            {
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            IntPtr memory = Marshal.AllocHGlobal(bytes.Length + 1);
            try
            {
                Marshal.Copy(bytes, 0, memory, bytes.Length);
                Marshal.WriteByte(memory, bytes.Length, 0);
                sEmit(code, memory, bytes.Length, (tag & ~(0xFFUL << 56)) | RobotEventType.TagString);
            }
            finally
            {
                Marshal.FreeHGlobal(memory);
            }
        }

        /// <summary>Sends a number event (a 64-bit integer behind the pointer) to the app's callback.</summary>
        public static void EmitNumber(ulong code, long value, ulong tag)
        {
            if (sEmit == null)
            {
                return;
            }
            long copy = value;
            sEmit(code, (IntPtr)(&copy), sizeof(long), (tag & ~(0xFFUL << 56)) | RobotEventType.TagNumber);
        }

        /// <summary>Sends a data event (a block the app reads by its length, e.g. a video frame) to the app's callback; the block stays the sender's.</summary>
        public static void EmitData(ulong code, IntPtr data, int length, ulong tag)
        {
            if (sEmit == null)
            {
                return;
            }
            sEmit(code, data, length, tag & ~(0xFFUL << 56));
        }

        // Entry points called by the shim. An exception must not cross back into native code.

        [UnmanagedCallersOnly]
        private static void OnCreate(IntPtr name, int debuggable)
        {
            Guard(() => Robot.OnBridgeCreate(Marshal.PtrToStringUTF8(name), debuggable != 0));
        }

        [UnmanagedCallersOnly]
        private static void OnDestroy()
        {
            Guard(Robot.OnBridgeDestroy);
        }

        [UnmanagedCallersOnly]
        private static int OnInitialize()
        {
            bool result = false;
            Guard(() => result = Robot.OnBridgeInitialize());
            return result ? 1 : 0;
        }

        [UnmanagedCallersOnly]
        private static void OnUninitialize()
        {
            Guard(Robot.OnBridgeUninitialize);
        }

        [UnmanagedCallersOnly]
        private static void OnSendEvent(ulong code, IntPtr info, ulong tag)
        {
            BridgeDataKind kind = info == IntPtr.Zero ? BridgeDataKind.None : BridgeDataKind.Pointer;
            Guard(() => Robot.OnBridgeEvent(new BridgeEvent(code, kind, info, null, 0, tag)));
        }

        [UnmanagedCallersOnly]
        private static void OnSendString(ulong code, IntPtr info, ulong tag)
        {
            string text = info == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(info);
            Guard(() => Robot.OnBridgeEvent(new BridgeEvent(code, BridgeDataKind.String, IntPtr.Zero, text, 0, tag)));
        }

        [UnmanagedCallersOnly]
        private static void OnSendNumber(ulong code, ulong info, ulong tag)
        {
            Guard(() => Robot.OnBridgeEvent(new BridgeEvent(code, BridgeDataKind.Number, IntPtr.Zero, null, info, tag)));
        }

        [UnmanagedCallersOnly]
        private static void OnSetCallback(ulong code, IntPtr callback)
        {
            Guard(() =>
            {
                lock (sCallbacks)
                {
                    if (callback == IntPtr.Zero)
                    {
                        sCallbacks.Remove(code);
                    }
                    else
                    {
                        // For a pointer made from a managed delegate this returns that delegate.
                        sCallbacks[code] = Marshal.GetDelegateForFunctionPointer(callback, typeof(EventCallback));
                    }
                }
            });
        }

        private static void Guard(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("robot: error " + e);
            }
        }
    }
}
