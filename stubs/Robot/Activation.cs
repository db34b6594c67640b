// Stand-in for the robot: its activation (it asks to be activated, and checks a result the app hands back) and the bridge's key chain of signing secrets.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace RobotStandIn
{
    public static partial class Robot
    {
        // Activation step numbers (the event's subtype), as the bridge numbers them.
        private const uint RecvOnlineActivationRequest = 0;
        private const uint RecvOfflineActivationRequest = 1;
        private const uint RecvSerialNumber = 2;
        private const uint RecvStatus = 3;
        private const uint StartActivate = 4;
        private const uint SetActivationResult = 6;

        // Statuses the robot reports (RecvStatus).
        private const int RobotActivateFailed = 3;

        private const string IsActivatedKey = "BRIRERELRobomasterSystemIsActivated";
        private const string SerialNumberKey = "BRIRERELRobomasterSystemSerialNumber";

        private static readonly List<string> sActivationResults = new List<string>();

        /// <summary>
        /// The key chain's secret for an index: a stand-in secret the server stand-ins share, so
        /// signatures can be checked; it opens nothing.
        /// </summary>
        public static string KeyChainSecret(uint index)
        {
            return "stand-in-keychain-" + index;
        }

        /// <summary>The activation results the app handed the robot, oldest first.</summary>
        public static IReadOnlyList<string> ActivationResults
        {
            get { lock (sSync) { return sActivationResults.ToArray(); } }
        }

        static partial void AttachActivation()
        {
            lock (sSync)
            {
                sActivationResults.Clear();
            }
            OnEvent(RobotEventType.Security, e =>
            {
                if (!e.IsSynchronousRead)
                {
                    return false;
                }
                e.ReplyString(KeyChainSecret(e.SubType));
                return true;
            });
            OnEvent(RobotEventType.Activation, OnActivationEvent);
        }

        /// <summary>
        /// The robot, when not activated, asks the app to activate it in the background (as it does
        /// once linked): its serial number, then its activation request.
        /// </summary>
        public static void AskForActivation()
        {
            if (IsActivated())
            {
                return;
            }
            SendToApp(RobotEventType.Activation, RecvSerialNumber, SerialNumber());
            SendToApp(RobotEventType.Activation, RecvOfflineActivationRequest, ActivationRequest());
        }

        private static bool OnActivationEvent(BridgeEvent e)
        {
            Console.Error.WriteLine("robot: activation " + e.SubType + " " + DataText(e));
            switch (e.SubType)
            {
                case StartActivate:
                    if (!IsActivated())
                    {
                        SendToApp(RobotEventType.Activation, RecvOnlineActivationRequest, ActivationRequest());
                    }
                    break;
                case SetActivationResult:
                    lock (sSync)
                    {
                        sActivationResults.Add(e.Text);
                    }
                    // The robot cannot verify a result here, so it stays as it is.
                    SendNumberToApp(RobotEventType.Activation, RecvStatus, RobotActivateFailed);
                    break;
            }
            return true;
        }

        private static bool IsActivated()
        {
            lock (sSync)
            {
                JToken value = SingleValue(IsActivatedKey);
                return value != null && value.Type == JTokenType.Boolean && (bool)value;
            }
        }

        private static string SerialNumber()
        {
            lock (sSync)
            {
                JToken value = SingleValue(SerialNumberKey);
                return value != null ? value.ToString() : PowerOnState.SerialNumber;
            }
        }

        private static string ActivationRequest()
        {
            JObject request = new JObject();
            request["sn"] = SerialNumber();
            request["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return request.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
