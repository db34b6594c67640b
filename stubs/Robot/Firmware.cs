// Stand-in for the robot: its firmware side. Answers the app's CFG request with the CFG of the
// firmware it runs, takes a firmware transfer (progress, status, upgrade, reboot) and a game-pad
// firmware upgrade, one step a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace RobotStandIn
{
    public static partial class Robot
    {
        /// <summary>The id the robot's CFG names it by (the firmware server keeps its files under it).</summary>
        public const string FirmwareDeviceId = "rm01";

        /// <summary>The key whose value is the firmware the robot runs; Fail(this key) makes the CFG request fail.</summary>
        public const string FirmwareVersionKey = "BRIRERELRobomasterSystemFirmwareVersion";
        public const string GamePadFirmwareVersionKey = "BRIRERELRobomasterGamePadFirmwareVersion";

        /// <summary>Subtypes of the FirmwareUpgrade event, in the app's BRIRERELFirmwareUpgradeSubTypes order.</summary>
        private static class FirmwareStep
        {
            public const uint CfgString = 0;
            public const uint RequestUpgrade = 1;
            public const uint TransferProgress = 2;
            public const uint UpgradeProgress = 3;
            public const uint UpgradeEnd = 4;
            public const uint CfgEnd = 5;
            public const uint TransferEnd = 6;
            public const uint Reboot = 7;
            public const uint RequestJoyStickUpgrade = 10;
            public const uint JoyStickUpgradeEnd = 11;
        }

        private const int StatusDone = 0;
        private const int StatusFailed = 1;

        private static readonly Queue<Action> sFirmwareSteps = new Queue<Action>();
        private static bool sFirmwareTicking;

        static partial void AttachFirmware()
        {
            OnEvent(RobotEventType.FirmwareUpgrade, OnFirmwareEvent);
            lock (sFirmwareSteps)
            {
                sFirmwareSteps.Clear();
            }
            if (!sFirmwareTicking)
            {
                sFirmwareTicking = true;
                EngineLoop.OnFrame += StepFirmware;
            }
        }

        private static bool OnFirmwareEvent(BridgeEvent e)
        {
            switch (e.SubType)
            {
                case FirmwareStep.CfgString:
                    AnswerFirmwareCfg();
                    return true;
                case FirmwareStep.RequestUpgrade:
                    Console.Error.WriteLine("robot: firmware upgrade " + e.Text);
                    QueueUpgrade(e.Text);
                    return true;
                case FirmwareStep.RequestJoyStickUpgrade:
                    Console.Error.WriteLine("robot: game pad firmware upgrade " + e.Text);
                    QueueGamePadUpgrade(e.Text);
                    return true;
            }
            return false;
        }

        private static void AnswerFirmwareCfg()
        {
            string version;
            bool answers;
            lock (sSync)
            {
                version = PlainValue(FirmwareVersionKey);
                answers = sLinked && version != null && !sFailures.ContainsKey(FirmwareVersionKey);
            }
            Console.Error.WriteLine("robot: firmware cfg " + (answers ? version : "(failed)"));
            if (answers)
            {
                SendToApp(RobotEventType.FirmwareUpgrade, FirmwareStep.CfgString, FirmwareCfg(version));
            }
            SendNumberToApp(RobotEventType.FirmwareUpgrade, FirmwareStep.CfgEnd, answers ? StatusDone : StatusFailed);
        }

        /// <summary>The CFG of the firmware the robot runs, in the format the app's CFG parser reads.</summary>
        private static string FirmwareCfg(string version)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
                + "<brirerel>\n"
                + "<device id=\"" + FirmwareDeviceId + "\">\n"
                + "<firmware>\n"
                + "<release version=\"" + version + "\" antirollback=\"0\" antirollback_ext=\"\" enforce=\"0\" enforce_ext=\"\" enforce_time=\"\" from=\"device\" expire=\"\">\n"
                + "<module id=\"0100\" version=\"" + version + "\" type=\"app\" group=\"main\" size=\"0\" md5=\"\">main.bin</module>\n"
                + "</release>\n"
                + "</firmware>\n"
                + "</device>\n"
                + "</brirerel>\n";
        }

        /// <summary>
        /// The transfer: progress, its status, the upgrade's progress and status, then the robot runs
        /// the new firmware and reboots. A path without a package CFG fails the transfer.
        /// </summary>
        private static void QueueUpgrade(string path)
        {
            string version = PackageVersion(path);
            uint type = RobotEventType.FirmwareUpgrade;
            lock (sFirmwareSteps)
            {
                if (version == null || !IsConnected)
                {
                    sFirmwareSteps.Enqueue(() => SendNumberToApp(type, FirmwareStep.TransferEnd, StatusFailed));
                    return;
                }
                for (int percent = 0; percent <= 100; percent += 25)
                {
                    int value = percent;
                    sFirmwareSteps.Enqueue(() => SendNumberToApp(type, FirmwareStep.TransferProgress, value));
                }
                sFirmwareSteps.Enqueue(() => SendNumberToApp(type, FirmwareStep.TransferEnd, StatusDone));
                for (int percent = 0; percent <= 100; percent += 25)
                {
                    int value = percent;
                    sFirmwareSteps.Enqueue(() => SendNumberToApp(type, FirmwareStep.UpgradeProgress, value));
                }
                sFirmwareSteps.Enqueue(() => SendNumberToApp(type, FirmwareStep.UpgradeEnd, StatusDone));
                sFirmwareSteps.Enqueue(() =>
                {
                    Console.Error.WriteLine("robot: firmware " + version + " installed, rebooting");
                    Install(FirmwareVersionKey, version);
                    SendNumberToApp(type, FirmwareStep.Reboot, 0);
                });
            }
        }

        /// <summary>Where the robot keeps the firmware it installed (key → version), as its flash does across starts.</summary>
        private static string FlashFile
        {
            get { return Path.Combine(Application.persistentDataPath, "RobotStandIn", "firmware.json"); }
        }

        internal static JObject Flashed()
        {
            return File.Exists(FlashFile) ? JObject.Parse(File.ReadAllText(FlashFile)) : new JObject();
        }

        private static void Install(string key, string version)
        {
            Set(key, new JValue(version).ToString(Newtonsoft.Json.Formatting.None));
            JObject flash = Flashed();
            flash[key] = version;
            Directory.CreateDirectory(Path.GetDirectoryName(FlashFile));
            File.WriteAllText(FlashFile, flash.ToString());
        }

        private static void QueueGamePadUpgrade(string path)
        {
            string version = PackageVersion(path);
            lock (sFirmwareSteps)
            {
                sFirmwareSteps.Enqueue(() =>
                {
                    bool done = version != null && IsConnected;
                    if (done)
                    {
                        Install(GamePadFirmwareVersionKey, version);
                    }
                    SendNumberToApp(RobotEventType.FirmwareUpgrade, FirmwareStep.JoyStickUpgradeEnd, done ? StatusDone : StatusFailed);
                });
            }
        }

        private static void StepFirmware()
        {
            Action step = null;
            lock (sFirmwareSteps)
            {
                if (sFirmwareSteps.Count > 0)
                {
                    step = sFirmwareSteps.Dequeue();
                }
            }
            if (step != null)
            {
                step();
            }
        }

        /// <summary>
        /// The version in the CFG of a package the app sent: the path is the package's folder (or a
        /// file in it), holding a *.cfg laid out as the robot's own.
        /// </summary>
        private static string PackageVersion(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
            if (folder == null || !Directory.Exists(folder))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder, "*.cfg"))
            {
                try
                {
                    string text = File.ReadAllText(file);
                    int start = text.IndexOf("<brirerel>", StringComparison.Ordinal);
                    if (start < 0)
                    {
                        continue;
                    }
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.LoadXml(text.Substring(start));
                    XmlNode release = document.DocumentElement.FirstChild.FirstChild.FirstChild;
                    return release.Attributes["version"].Value;
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("robot: unreadable package cfg " + file + ": " + e.Message);
                }
            }
            return null;
        }

        /// <summary>A single-value key's value as text (caller holds sSync), or null.</summary>
        private static string PlainValue(string keyName)
        {
            JToken value;
            if (!sValues.TryGetValue(keyName, out value))
            {
                return null;
            }
            if (value is JObject)
            {
                value = value["value"];
            }
            return value != null ? value.ToString() : null;
        }
    }
}
