// Stand-in for the robot: a managed robot behind the native bridge; keeps a key → value table, answers the app's commands, pushes changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RobotStandIn
{
    /// <summary>A command the robot was told: the key's name and the value's JSON (null for a bare action).</summary>
    public readonly record struct RobotCommand(string Key, string Json);

    /// <summary>The Error codes the robot answers with (0 = done).</summary>
    public static class RobotError
    {
        public const int None = 0;
        public const int UnknownKey = 1;
        public const int NotReadable = 2;
        public const int NotWritable = 3;
        public const int NotAnAction = 4;
        public const int NoValue = 5;
        public const int NotConnected = 6;
        public const int BadValue = 7;
        public const int Rejected = 8;
    }

    /// <summary>
    /// The robot the app talks to through the native bridge (libunitybridge.so). Attach it before the
    /// app's bridge starts; it then answers GetValue / SetValue / PerformAction with the envelope
    /// {"Tag":seq,"Key":id,"Error":0,"Value":{..}} (same event type, same key, same tag), pushes each
    /// change of a listened key as a StartListening event, serves the synchronous reads through the
    /// app's shared buffer, and reports connected after the Connection Startup event. Each command it
    /// is told is printed on stderr as "robot: &lt;key&gt; &lt;value&gt;" and kept in Received.
    /// </summary>
    public static partial class Robot
    {
        /// <summary>Size of the buffer the app hands in for synchronous reads.</summary>
        public const int SharedBufferSize = 2048;

        private const int MaxReceived = 10000;

        private static readonly object sSync = new object();
        private static bool sAttached;
        private static bool sLinked;
        private static string sTargetAddress;
        private static ulong sTargetPort;
        private static Dictionary<string, JToken> sValues = PowerOnState.Create();
        private static readonly HashSet<string> sListening = new HashSet<string>(StringComparer.Ordinal);
        private static readonly List<RobotCommand> sReceived = new List<RobotCommand>();
        private static readonly Dictionary<string, int> sFailures = new Dictionary<string, int>(StringComparer.Ordinal);
        private static readonly HashSet<string> sHeldKeys = new HashSet<string>(StringComparer.Ordinal);
        private static readonly List<Emission> sHeldAnswers = new List<Emission>();
        private static readonly Dictionary<string, Func<string, int>> sActionHandlers = new Dictionary<string, Func<string, int>>(StringComparer.Ordinal);
        private static readonly Dictionary<uint, List<Func<BridgeEvent, bool>>> sEventHandlers = new Dictionary<uint, List<Func<BridgeEvent, bool>>>();
        private static readonly Dictionary<string, Func<IntPtr, JToken>> sStructDecoders = CreateStructDecoders();

        private struct Emission
        {
            public ulong Code;
            public string Text;
            public ulong Tag;
        }

        #region Public API

        /// <summary>Registers the robot with the native shim. Idempotent.</summary>
        public static void Attach()
        {
            lock (sSync)
            {
                if (sAttached)
                {
                    return;
                }
                Shim.Attach();
                sAttached = true;
            }
            AttachAreas();
        }

        private static void AttachAreas()
        {
            AttachWiFi();
            AttachFirmware();
            AttachMedia();
            AttachGamePad();
            AttachActivation();
            AttachCountryCode();
            AttachLab();
            OnAction("BRIRERELRobomasterBatteryShutdown", OnShutdown);
            OnAction("BRIRERELRobomasterSystemRevive", OnRevive);
        }

        // Each area of the robot that answers more than keys adds its handlers in its own file.
        static partial void AttachWiFi();
        static partial void AttachFirmware();
        static partial void AttachMedia();
        static partial void AttachGamePad();
        static partial void AttachActivation();
        static partial void AttachCountryCode();
        static partial void AttachLab();

        /// <summary>Unregisters the robot from the shim and puts it back to its power-on state.</summary>
        public static void Detach()
        {
            lock (sSync)
            {
                if (sAttached)
                {
                    Shim.Detach();
                    sAttached = false;
                }
                sListening.Clear();
            }
            Reset();
        }

        /// <summary>
        /// Back to the power-on state: power-on values, not connected, nothing received, no failures
        /// or handlers set by tests. The app's listening registrations (the bridge's) are kept.
        /// </summary>
        public static void Reset()
        {
            lock (sSync)
            {
                sValues = PowerOnState.Create();
                sLinked = false;
                sTargetAddress = null;
                sTargetPort = 0;
                sReceived.Clear();
                sFailures.Clear();
                sHeldKeys.Clear();
                sHeldAnswers.Clear();
                sActionHandlers.Clear();
                sEventHandlers.Clear();
            }
            // The areas' own handlers come back with the power-on state.
            if (IsAttached)
            {
                AttachAreas();
            }
        }

        public static bool IsAttached
        {
            get { lock (sSync) { return sAttached; } }
        }

        /// <summary>True between the Connection Startup event (or Connect) and Close (or Disconnect).</summary>
        public static bool IsConnected
        {
            get { lock (sSync) { return sLinked; } }
        }

        /// <summary>The address the app's connection was pointed at (SetConditionIP), or null.</summary>
        public static string TargetAddress
        {
            get { lock (sSync) { return sTargetAddress; } }
        }

        /// <summary>The port the app's connection was pointed at (SetPort), or 0.</summary>
        public static ulong TargetPort
        {
            get { lock (sSync) { return sTargetPort; } }
        }

        /// <summary>Brings the link up as the Connection Startup event does, pushing the link states.</summary>
        public static void Connect()
        {
            Flush(SetLink(true));
        }

        /// <summary>Takes the link down as the Connection Close event does, pushing the link states.</summary>
        public static void Disconnect()
        {
            Flush(SetLink(false));
        }

        /// <summary>
        /// A robot-side change: sets a key's value (JSON; a plain value such as 80, true or "x" stands
        /// for a single-value key's {"value": x}) and pushes it to the app if the key is listened to
        /// and the value changed.
        /// </summary>
        public static void Set(string keyName, string json)
        {
            JToken value = ParseJson(json);
            List<Emission> outbox = new List<Emission>();
            lock (sSync)
            {
                KeyCatalog catalog = KeyCatalog.Current;
                RobotKey key = catalog != null ? catalog.ByName(keyName) : null;
                if (catalog != null && key == null)
                {
                    throw new ArgumentException("The robot has no key " + keyName, "keyName");
                }
                Store(keyName, key, value, outbox);
            }
            Flush(outbox);
        }

        /// <summary>A key's current value as JSON (single-value keys as {"value": x} once the key table is known), or null.</summary>
        public static string Get(string keyName)
        {
            lock (sSync)
            {
                JToken value;
                if (!sValues.TryGetValue(keyName, out value))
                {
                    return null;
                }
                KeyCatalog catalog = KeyCatalog.Current;
                RobotKey key = catalog != null ? catalog.ByName(keyName) : null;
                return Normalize(key, value).ToString(Formatting.None);
            }
        }

        /// <summary>What the robot was told (SetValue / PerformAction), oldest first.</summary>
        public static IReadOnlyList<RobotCommand> Received
        {
            get { lock (sSync) { return sReceived.ToArray(); } }
        }

        /// <summary>The keys the app listens to (StartListening without StopListening).</summary>
        public static IReadOnlyCollection<string> Listening
        {
            get { lock (sSync) { return new List<string>(sListening); } }
        }

        /// <summary>Clears Received.</summary>
        public static void ClearReceived()
        {
            lock (sSync)
            {
                sReceived.Clear();
            }
        }

        /// <summary>
        /// From now on the robot answers every command on this key with this Error (0 = back to normal),
        /// e.g. to make an action be rejected.
        /// </summary>
        public static void Fail(string keyName, int errorCode)
        {
            lock (sSync)
            {
                if (errorCode == RobotError.None)
                {
                    sFailures.Remove(keyName);
                }
                else
                {
                    sFailures[keyName] = errorCode;
                }
            }
        }

        /// <summary>
        /// From now on the robot's answers to commands on this key wait for ReleaseAnswers, as a
        /// slow transfer's answer does.
        /// </summary>
        public static void HoldAnswers(string keyName)
        {
            lock (sSync)
            {
                sHeldKeys.Add(keyName);
            }
        }

        /// <summary>Sends the held answers and answers at once again.</summary>
        public static void ReleaseAnswers()
        {
            List<Emission> held;
            lock (sSync)
            {
                held = new List<Emission>(sHeldAnswers);
                sHeldAnswers.Clear();
                sHeldKeys.Clear();
            }
            Flush(held);
        }

        /// <summary>
        /// What the robot does when told to perform an action: the handler gets the action's value
        /// (JSON, or null) and returns the Error to answer with; it may change state with Robot.Set.
        /// </summary>
        public static void OnAction(string keyName, Func<string, int> handler)
        {
            lock (sSync)
            {
                if (handler == null)
                {
                    sActionHandlers.Remove(keyName);
                }
                else
                {
                    sActionHandlers[keyName] = handler;
                }
            }
        }

        /// <summary>
        /// Extension point for the events that are not key/value (video, audio, album, firmware,
        /// activation, native functions, security): the handler gets each call of that event type and
        /// returns true when it handled it. It runs before the robot's own handling. Several handlers
        /// may share an event type: they are asked in the order added until one handles the call;
        /// a null handler removes all of that type's handlers.
        /// </summary>
        public static void OnEvent(uint eventType, Func<BridgeEvent, bool> handler)
        {
            lock (sSync)
            {
                if (handler == null)
                {
                    sEventHandlers.Remove(eventType);
                }
                else
                {
                    List<Func<BridgeEvent, bool>> handlers;
                    if (!sEventHandlers.TryGetValue(eventType, out handlers))
                    {
                        handlers = new List<Func<BridgeEvent, bool>>();
                        sEventHandlers[eventType] = handlers;
                    }
                    handlers.Add(handler);
                }
            }
        }

        /// <summary>Sends a string event to the app (read by the app as a string: tag's top byte 0).</summary>
        public static void SendToApp(uint eventType, uint subType, string text, ulong tag = 0)
        {
            Shim.EmitString(RobotEventType.Code(eventType, subType), text, tag);
        }

        /// <summary>Sends a number event to the app (read by the app as a 64-bit integer: tag's top byte 1).</summary>
        public static void SendNumberToApp(uint eventType, uint subType, long value, ulong tag = 0)
        {
            Shim.EmitNumber(RobotEventType.Code(eventType, subType), value, tag);
        }

        /// <summary>
        /// Sets the key enum the robot reads its keys from (members with a KeyProperty attribute).
        /// Without it the robot looks for an enum named BRIRERELKeys among the loaded assemblies.
        /// </summary>
        public static void UseKeys(Type keysEnum)
        {
            KeyCatalog.Use(keysEnum);
        }

        /// <summary>The key with this name or id (null if the robot does not know it).</summary>
        public static RobotKey FindKey(string keyName)
        {
            KeyCatalog catalog = KeyCatalog.Current;
            return catalog != null ? catalog.ByName(keyName) : null;
        }

        public static RobotKey FindKey(uint keyId)
        {
            KeyCatalog catalog = KeyCatalog.Current;
            return catalog != null ? catalog.ById(keyId) : null;
        }

        #endregion

        #region Calls from the shim

        internal static void OnBridgeCreate(string name, bool debuggable)
        {
        }

        internal static bool OnBridgeInitialize()
        {
            return true;
        }

        internal static void OnBridgeUninitialize()
        {
            lock (sSync)
            {
                sListening.Clear();
            }
            // The app's callbacks are gone by now, so nothing is pushed.
            Flush(SetLink(false));
        }

        internal static void OnBridgeDestroy()
        {
            lock (sSync)
            {
                sListening.Clear();
                sLinked = false;
            }
        }

        internal static void OnBridgeEvent(BridgeEvent e)
        {
            List<Func<BridgeEvent, bool>> handlers;
            lock (sSync)
            {
                sEventHandlers.TryGetValue(e.Type, out handlers);
                handlers = handlers != null ? new List<Func<BridgeEvent, bool>>(handlers) : null;
            }
            if (handlers != null)
            {
                foreach (Func<BridgeEvent, bool> handler in handlers)
                {
                    if (handler(e))
                    {
                        return;
                    }
                }
            }

            List<Emission> outbox = new List<Emission>();
            bool handled = true;
            lock (sSync)
            {
                switch (e.Type)
                {
                    case RobotEventType.GetValue:
                        OnGetValue(e, outbox);
                        break;
                    case RobotEventType.GetAvailableValue:
                        OnGetAvailableValue(e);
                        break;
                    case RobotEventType.SetValue:
                        OnSetValue(e, outbox);
                        break;
                    case RobotEventType.PerformAction:
                        OnPerformAction(e, outbox);
                        break;
                    case RobotEventType.StartListening:
                    case RobotEventType.StopListening:
                        OnListening(e);
                        break;
                    case RobotEventType.Connection:
                        handled = OnConnection(e, outbox);
                        break;
                    default:
                        handled = false;
                        break;
                }
            }
            if (!handled)
            {
                Console.Error.WriteLine("robot: unhandled event " + e.Type + "/" + e.SubType + " (" + RobotEventType.Name(e.Type) + ")");
                if (e.IsSynchronousRead && !e.Answered)
                {
                    // Nothing to read: an empty string / 0 rather than what the buffer held before.
                    Marshal.WriteInt64(e.Pointer, 0);
                }
            }
            Flush(outbox);
        }

        #endregion

        #region Key/value commands

        private static void OnGetValue(BridgeEvent e, List<Emission> outbox)
        {
            RobotKey key = KeyOf(e);
            JToken value;
            int error = CheckRead(e, key, out value);
            outbox.Add(Reply(e, key, error, value));
        }

        private static void OnGetAvailableValue(BridgeEvent e)
        {
            if (e.Pointer == IntPtr.Zero)
            {
                return;
            }
            RobotKey key = KeyOf(e);
            JToken value;
            int error = CheckRead(e, key, out value);
            BridgeEvent.WriteString(e.Pointer, Envelope(e.Tag, e.SubType, error, value));
        }

        private static int CheckRead(BridgeEvent e, RobotKey key, out JToken value)
        {
            value = null;
            if (key == null)
            {
                return RobotError.UnknownKey;
            }
            if (!key.CanRead)
            {
                return RobotError.NotReadable;
            }
            if (!sLinked && !key.IsLinkState)
            {
                return RobotError.NotConnected;
            }
            int failure;
            if (sFailures.TryGetValue(key.Name, out failure))
            {
                return failure;
            }
            JToken stored;
            if (!sValues.TryGetValue(key.Name, out stored))
            {
                return RobotError.NoValue;
            }
            value = Normalize(key, stored);
            return RobotError.None;
        }

        private static void OnSetValue(BridgeEvent e, List<Emission> outbox)
        {
            RobotKey key = KeyOf(e);
            if (key == null)
            {
                Console.Error.WriteLine("robot: unknown key 0x" + e.SubType.ToString("X8") + " " + DataText(e));
                Answer(e, key, RobotError.UnknownKey, null, outbox);
                return;
            }
            JToken value;
            int error = DecodeValue(e, key, out value);
            if (error == RobotError.None)
            {
                error = CheckCommand(key, key.CanWrite ? RobotError.None : RobotError.NotWritable);
            }
            Tell(key, value, error);
            if (error == RobotError.None)
            {
                Store(key.Name, key, value, outbox);
            }
            Answer(e, key, error, error == RobotError.None ? Normalize(key, value) : null, outbox);
        }

        private static void OnPerformAction(BridgeEvent e, List<Emission> outbox)
        {
            RobotKey key = KeyOf(e);
            if (key == null)
            {
                Console.Error.WriteLine("robot: unknown key 0x" + e.SubType.ToString("X8") + " " + DataText(e));
                Answer(e, key, RobotError.UnknownKey, null, outbox);
                return;
            }
            JToken value;
            int error = DecodeValue(e, key, out value);
            if (error == RobotError.None)
            {
                // An action on a writable key (the app's directSendValue) sets it.
                error = CheckCommand(key, key.IsAction || key.CanWrite ? RobotError.None : RobotError.NotAnAction);
            }
            Tell(key, value, error);
            if (error == RobotError.None)
            {
                if (key.IsAction)
                {
                    Func<string, int> handler;
                    if (sActionHandlers.TryGetValue(key.Name, out handler))
                    {
                        string json = value != null ? value.ToString(Formatting.None) : null;
                        // The handler may call Robot.Set; the lock is re-entrant on this thread.
                        error = handler(json);
                    }
                }
                else
                {
                    Store(key.Name, key, value, outbox);
                }
            }
            JToken answer = value != null ? Normalize(key, value) : new JObject();
            Answer(e, key, error, error == RobotError.None ? answer : null, outbox);
        }

        private static int CheckCommand(RobotKey key, int accessError)
        {
            if (accessError != RobotError.None)
            {
                return accessError;
            }
            if (!sLinked)
            {
                return RobotError.NotConnected;
            }
            int failure;
            if (sFailures.TryGetValue(key.Name, out failure))
            {
                return failure;
            }
            return RobotError.None;
        }

        private static void OnListening(BridgeEvent e)
        {
            RobotKey key = KeyOf(e);
            if (key == null)
            {
                Console.Error.WriteLine("robot: listening on unknown key 0x" + e.SubType.ToString("X8"));
                return;
            }
            if (e.Type == RobotEventType.StartListening)
            {
                sListening.Add(key.Name);
            }
            else
            {
                sListening.Remove(key.Name);
            }
        }

        /// <summary>The value a command carries, as JSON (null when it carries none).</summary>
        private static int DecodeValue(BridgeEvent e, RobotKey key, out JToken value)
        {
            value = null;
            switch (e.Kind)
            {
                case BridgeDataKind.String:
                    if (string.IsNullOrEmpty(e.Text))
                    {
                        return RobotError.None;
                    }
                    try
                    {
                        value = JToken.Parse(e.Text);
                    }
                    catch (JsonException)
                    {
                        Console.Error.WriteLine("robot: " + key.Name + " bad value " + e.Text);
                        return RobotError.BadValue;
                    }
                    return RobotError.None;
                case BridgeDataKind.Number:
                    value = NumberValue(key, e.Number);
                    return RobotError.None;
                case BridgeDataKind.Pointer:
                    Func<IntPtr, JToken> decoder;
                    if (sStructDecoders.TryGetValue(key.Name, out decoder))
                    {
                        value = decoder(e.Pointer);
                    }
                    else
                    {
                        Console.Error.WriteLine("robot: " + key.Name + " struct value not decoded");
                        value = new JObject();
                    }
                    return RobotError.None;
                default:
                    return RobotError.None;
            }
        }

        private static JToken NumberValue(RobotKey key, ulong number)
        {
            if (!key.IsSingleValue)
            {
                return new JValue(number);
            }
            switch (key.DataType.Name)
            {
                case "BRIRERELBoolParamValue":
                    return new JObject { ["value"] = number != 0 };
                case "BRIRERELStringParamValue":
                    return new JObject { ["value"] = number.ToString() };
                default:
                    return new JObject { ["value"] = (long)number };
            }
        }

        /// <summary>Prints and records a command the robot was told.</summary>
        private static void Tell(RobotKey key, JToken value, int error)
        {
            string json = value != null ? value.ToString(Formatting.None) : null;
            string line = "robot: " + key.Name + (json != null ? " " + json : "");
            if (error != RobotError.None)
            {
                line += " (error " + error + ")";
            }
            Console.Error.WriteLine(line);
            if (error == RobotError.None)
            {
                if (sReceived.Count >= MaxReceived)
                {
                    sReceived.RemoveAt(0);
                }
                sReceived.Add(new RobotCommand(key.Name, json));
            }
        }

        /// <summary>Stores a value; queues a push when it changed and the key is listened to.</summary>
        private static void Store(string keyName, RobotKey key, JToken value, List<Emission> outbox)
        {
            if (value == null)
            {
                return;
            }
            JToken old;
            bool changed = !sValues.TryGetValue(keyName, out old) || !JToken.DeepEquals(Normalize(key, old), Normalize(key, value));
            sValues[keyName] = value;
            if (changed && key != null && sListening.Contains(keyName) && (sLinked || key.IsLinkState))
            {
                outbox.Add(Push(key, value));
            }
            if (keyName == "BRIRERELRobomasterSystemGameConfigList")
            {
                TakeMaxHP((JArray)value["list"], outbox);
            }
        }

        /// <summary>
        /// The game config list starts with the judge rules (their count, then id,value pairs): a maximum
        /// HP (1004) becomes the robot's total and current HP.
        /// </summary>
        private static void TakeMaxHP(JArray list, List<Emission> outbox)
        {
            for (int i = 1; i < 1 + 2 * (int)list[0]; i += 2)
            {
                if ((int)list[i] == 1004)
                {
                    Store("BRIRERELRobomasterSystemTotalHP", FindKey("BRIRERELRobomasterSystemTotalHP"), list[i + 1], outbox);
                    Store("BRIRERELRobomasterSystemCurrentHP", FindKey("BRIRERELRobomasterSystemCurrentHP"), list[i + 1], outbox);
                }
            }
        }

        private static Emission Push(RobotKey key, JToken value)
        {
            return new Emission
            {
                Code = RobotEventType.Code(RobotEventType.StartListening, key.Id),
                Text = Envelope(0, key.Id, RobotError.None, Normalize(key, value)),
                Tag = 0,
            };
        }

        private static void Answer(BridgeEvent e, RobotKey key, int error, JToken value, List<Emission> outbox)
        {
            // Tag 0 is a command nobody waits for (the app's sequence numbers start at 1).
            if (e.Tag != 0)
            {
                List<Emission> to = key != null && sHeldKeys.Contains(key.Name) ? sHeldAnswers : outbox;
                to.Add(Reply(e, key, error, value));
            }
        }

        private static Emission Reply(BridgeEvent e, RobotKey key, int error, JToken value)
        {
            return new Emission
            {
                Code = RobotEventType.Code(e.Type, e.SubType),
                Text = Envelope(e.Tag, e.SubType, error, value),
                Tag = e.Tag,
            };
        }

        private static string Envelope(ulong tag, uint keyId, int error, JToken value)
        {
            var envelope = new JObject
            {
                ["Tag"] = tag & 0x00FFFFFFFFFFFFFFUL,
                ["Key"] = keyId,
                ["Error"] = error,
            };
            if (error == RobotError.None)
            {
                envelope["Value"] = value != null ? value.DeepClone() : new JObject();
            }
            return envelope.ToString(Formatting.None);
        }

        /// <summary>A single-value key's plain value becomes {"value": x}.</summary>
        private static JToken Normalize(RobotKey key, JToken value)
        {
            if (key != null && key.IsSingleValue && value is JValue)
            {
                return new JObject { ["value"] = value.DeepClone() };
            }
            return value;
        }

        private static RobotKey KeyOf(BridgeEvent e)
        {
            KeyCatalog catalog = KeyCatalog.Current;
            return catalog != null ? catalog.ById(e.SubType) : null;
        }

        private static string DataText(BridgeEvent e)
        {
            switch (e.Kind)
            {
                case BridgeDataKind.String: return e.Text;
                case BridgeDataKind.Number: return e.Number.ToString();
                case BridgeDataKind.Pointer: return "<struct>";
                default: return "";
            }
        }

        /// <summary>A single-value action's number ({"value":x} or a bare x), or 0 when it carries none.</summary>
        private static int ActionNumber(string json)
        {
            JToken value = json != null ? JToken.Parse(json) : null;
            return value is JObject ? (int)value["value"] : value != null ? (int)value : 0;
        }

        private static JToken ParseJson(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException("json");
            }
            try
            {
                return JToken.Parse(json);
            }
            catch (JsonException)
            {
                // A bare word (e.g. a firmware version) is taken as a string.
                return new JValue(json);
            }
        }

        #endregion

        #region Connection

        /// <summary>Subtype numbers of the Connection event.</summary>
        private static class ConnectionStep
        {
            public const uint Startup = 0;
            public const uint Close = 1;
        }

        private static bool OnConnection(BridgeEvent e, List<Emission> outbox)
        {
            switch (e.Kind)
            {
                case BridgeDataKind.String:
                    sTargetAddress = e.Text;
                    Console.Error.WriteLine("robot: connection address " + e.Text);
                    return true;
                case BridgeDataKind.Number:
                    sTargetPort = e.Number;
                    Console.Error.WriteLine("robot: connection port " + e.Number);
                    return true;
            }
            if (e.SubType == ConnectionStep.Startup)
            {
                Console.Error.WriteLine("robot: connection startup");
                outbox.AddRange(SetLink(true));
                return true;
            }
            if (e.SubType == ConnectionStep.Close)
            {
                Console.Error.WriteLine("robot: connection close");
                outbox.AddRange(SetLink(false));
                return true;
            }
            return false;
        }

        /// <summary>Shutdown: the robot powers off, so the link drops.</summary>
        private static int OnShutdown(string json)
        {
            Console.Error.WriteLine("robot: shutting down");
            Disconnect();
            return RobotError.None;
        }

        /// <summary>Revive (1) or revive invincible (2): the robot is at its total HP again. Dead (0) changes no HP.</summary>
        private static int OnRevive(string json)
        {
            int state = ActionNumber(json);
            if (state == 1 || state == 2)
            {
                string total;
                lock (sSync)
                {
                    total = PlainValue("BRIRERELRobomasterSystemTotalHP");
                }
                Set("BRIRERELRobomasterSystemCurrentHP", total);
            }
            return RobotError.None;
        }

        private static List<Emission> SetLink(bool up)
        {
            List<Emission> outbox = new List<Emission>();
            lock (sSync)
            {
                bool linkUp = up && !sLinked;
                sLinked = up;
                KeyCatalog catalog = KeyCatalog.Current;
                foreach (string name in PowerOnState.LinkKeys)
                {
                    Store(name, catalog != null ? catalog.ByName(name) : null, new JValue(up), outbox);
                }
                // A robot that comes up on the link reports the current value of every key listened to,
                // its link mode first (the app reads the signal by the mode).
                foreach (string name in sListening.OrderBy(n => n != "BRIRERELWiFiLinkMode").ToList())
                {
                    if (linkUp && Array.IndexOf(PowerOnState.LinkKeys, name) < 0 && sValues.ContainsKey(name))
                    {
                        outbox.Add(Push(catalog.ByName(name), sValues[name]));
                    }
                }
            }
            return outbox;
        }

        #endregion

        private static void Flush(List<Emission> outbox)
        {
            foreach (Emission emission in outbox)
            {
                Shim.EmitString(emission.Code, emission.Text, emission.Tag);
            }
        }

        #region Struct values

        private static Dictionary<string, Func<IntPtr, JToken>> CreateStructDecoders()
        {
            return new Dictionary<string, Func<IntPtr, JToken>>(StringComparer.Ordinal)
            {
                ["BRIRERELRobomasterSystemConfigSkillTable"] = DecodeSkillTable,
            };
        }

        /// <summary>
        /// The skill table: an array of n + 1 pointers, the first to a 2-byte header {playerCount,
        /// skillCount}, then one 6-byte entry {playerId, teamId, skillA (u16), skillB (u16)} per player.
        /// The blocks the pointers point to belong to the receiver and are freed here.
        /// </summary>
        private static JToken DecodeSkillTable(IntPtr table)
        {
            IntPtr header = Marshal.ReadIntPtr(table, 0);
            int players = Marshal.ReadByte(header, 0);
            int skills = Marshal.ReadByte(header, 1);
            var list = new JArray();
            for (int i = 0; i < players; i++)
            {
                IntPtr entry = Marshal.ReadIntPtr(table, (i + 1) * IntPtr.Size);
                list.Add(new JObject
                {
                    ["playerId"] = Marshal.ReadByte(entry, 0),
                    ["teamId"] = Marshal.ReadByte(entry, 1),
                    ["skillA"] = (ushort)Marshal.ReadInt16(entry, 2),
                    ["skillB"] = (ushort)Marshal.ReadInt16(entry, 4),
                });
                Marshal.FreeHGlobal(entry);
            }
            Marshal.FreeHGlobal(header);
            return new JObject { ["skillCount"] = skills, ["players"] = list };
        }

        #endregion
    }
}
