// Stand-in for the robot: the state a robot has when it is switched on (before the app connects).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace RobotStandIn
{
    /// <summary>
    /// Key name → value. A plain value (bool, number, string) is a single-value key's {"value": x};
    /// anything else is the param value's JSON object. Keys not listed have no value until the app or
    /// a test sets one (a read then answers an error, as a robot whose module has not reported yet).
    /// </summary>
    internal static class PowerOnState
    {
        public const string SerialNumber = "3JKCH8800100S1";
        public const string SystemFirmware = "01.01.0500";

        /// <summary>The link states that turn true once the app's connection starts up.</summary>
        public static readonly string[] LinkKeys =
        {
            "BRIRERELAirLinkConnection",
            "BRIRERELRobomasterSystemConnection",
            "BRIRERELMainControllerConnection",
            "BRIRERELGimbalConnection",
            "BRIRERELCameraConnection",
        };

        public static Dictionary<string, JToken> Create()
        {
            var state = new Dictionary<string, JToken>();

            // Links: all down until the Connection Startup event; no add-on modules attached.
            foreach (string key in LinkKeys)
            {
                state[key] = false;
            }
            state["BRIRERELRemoteControllerConnection"] = false;
            state["BRIRERELRobomasterGamePadConnection"] = false;
            state["BRIRERELRobomasterClawConnection"] = false;
            state["BRIRERELRobomasterArmConnection"] = false;
            state["BRIRERELRobomasterInfraredGunConnection"] = false;

            // Identity and firmware.
            state["BRIRERELRobomasterSystemSerialNumber"] = SerialNumber;
            state["BRIRERELRobomasterSystemFirmwareVersion"] = SystemFirmware;
            state["BRIRERELRobomasterSystemCANFirmwareVersion"] = "00.01.0030";
            state["BRIRERELRobomasterSystemScratchFirmwareVersion"] = "00.01.0017";
            state["BRIRERELRobomasterSystemIsEncryptedFirmware"] = false;
            state["BRIRERELRobomasterSystemIsActivated"] = true;
            state["BRIRERELMainControllerFirmwareVersion"] = "00.01.0115";
            state["BRIRERELMainControllerLoaderVersion"] = "00.01.0006";
            state["BRIRERELCameraFirmwareVersion"] = "00.01.0020";
            state["BRIRERELGimbalFirmwareVersion"] = "00.01.0035";
            state["BRIRERELGimbalESCFirmwareVersion"] = "00.01.0012";
            state["BRIRERELWiFiLinkFirmwareVersion"] = "00.01.0018";
            state["BRIRERELVisionFirmwareVersion"] = "00.01.0009";
            state["BRIRERELPerceptionFirmwareVersion"] = "00.01.0004";
            state["BRIRERELRobomasterBatteryFirmwareVersion"] = "00.01.0003";
            state["BRIRERELRobomasterWaterGunFirmwareVersion"] = "00.01.0007";
            for (int i = 1; i <= 4; i++)
            {
                state["DJIESCFirmwareVersion" + i] = "00.01.0011";
            }
            for (int i = 1; i <= 6; i++)
            {
                state["BRIRERELArmorFirmwareVersion" + i] = "00.01.0005";
            }

            // Battery: charged, at room temperature, idle.
            state["BRIRERELRobomasterBatteryPowerPercent"] = 100;
            state["BRIRERELRobomasterBatteryVoltage"] = 8400;
            state["BRIRERELRobomasterBatteryTemperature"] = 25;
            state["BRIRERELRobomasterBatteryCurrent"] = 0;

            // System.
            state["BRIRERELRobomasterSystemSoundEnabled"] = true;
            state["BRIRERELRobomasterSystemSpeakerLanguage"] = 1;
            state["BRIRERELRobomasterSystemSpeakerVolumn"] = 50;
            state["BRIRERELRobomasterSystemChassisSpeedLevel"] = 1;
            state["BRIRERELRobomasterSystemSafeMode"] = 2;
            state["BRIRERELRobomasterSystemReturnEnabled"] = false;
            state["BRIRERELRobomasterSystemLeftHeadlightBrightness"] = 0;
            state["BRIRERELRobomasterSystemRightHeadlightBrightness"] = 0;
            state["BRIRERELRobomasterSystemIsGameRunning"] = false;
            state["BRIRERELRobomasterSystemIsLowPowerConsumption"] = false;
            state["BRIRERELRobomasterSystemLowPowerConsumption"] = new JObject { ["enable"] = false, ["time"] = 300 };
            state["BRIRERELRobomasterSystemEnableAcceleratorSubscribe"] = false;
            state["BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe"] = false;
            state["BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe"] = false;
            state["BRIRERELRobomasterSystemCurrentHP"] = 100;
            state["BRIRERELRobomasterSystemTotalHP"] = 100;
            state["BRIRERELRobomasterSystemCurrentBullets"] = 0;
            state["BRIRERELRobomasterSystemTotalBullets"] = 0;
            state["BRIRERELRobomasterSystemGunCoolDown"] = 0;
            state["BRIRERELRobomasterSystemTotalMileage"] = 0;
            state["BRIRERELRobomasterSystemTotalDrivingTime"] = 0;
            // Every module of the standard build answers (video link, camera, chassis, battery,
            // 4 ESCs, gimbal, blaster, 6 armors); no faults.
            state["BRIRERELRobomasterSystemWorkingDevices"] = new JObject
            {
                ["list"] = new JArray(0x100, 0x104, 0x300, 0x30a, 0x314, 0x315, 0x316, 0x317, 0x400, 0x1700, 0x1801, 0x1802, 0x1803, 0x1804, 0x1805, 0x1806),
            };
            state["BRIRERELRobomasterSystemExceptions"] = new JObject { ["list"] = new JArray() };

            // Main controller and chassis: stopped, app control off.
            state["BRIRERELMainControllerVirtualStickEnabled"] = 0;
            state["BRIRERELMainControllerRecordState"] = 0;

            // Gimbal: centred and idle.
            state["BRIRERELGimbalWorkMode"] = 0;
            state["BRIRERELGimbalControlMode"] = 0;
            state["BRIRERELGimbalResetPositionState"] = 0;
            state["BRIRERELGimbalCalibrationProgress"] = 0;
            state["BRIRERELGimbalCalibrationStatus"] = new JObject { ["status"] = 0 };
            state["BRIRERELGimbalAttitude"] = new JObject
            {
                ["pitch"] = 0,
                ["yaw"] = 0,
                ["roll"] = 0,
                ["yawOpposite"] = 0,
                ["pitchSpeed"] = 0,
                ["yawSpeed"] = 0,
                ["rollSpeed"] = 0,
            };

            // Camera: main camera only, photo mode, no SD card work going on.
            state["BRIRERELCameraHasMainCamera"] = true;
            state["BRIRERELCameraHasSecondaryCamera"] = false;
            state["BRIRERELCameraCurrentCameraIndex"] = 0;
            state["BRIRERELCameraMode"] = 0;
            state["BRIRERELCameraPhotoSize"] = 0;
            state["BRIRERELCameraVideoFormat"] = 1;
            state["BRIRERELCameraDigitalZoomFactor"] = 1;
            state["BRIRERELCameraAntiFlicker"] = 0;
            state["BRIRERELCameraIsShootingPhoto"] = false;
            state["BRIRERELCameraIsRecording"] = false;
            state["BRIRERELCameraCurrentRecordingTimeInSeconds"] = 0;
            state["BRIRERELCameraIsTimeSynced"] = false;
            state["BRIRERELCameraSDCardIsInserted"] = true;
            state["BRIRERELCameraSDCardIsFormatting"] = false;
            state["BRIRERELCameraSDCardIsFull"] = false;
            state["BRIRERELCameraSDCardHasError"] = false;
            state["BRIRERELCameraSDCardTotalSpaceInMB"] = 29819;
            state["BRIRERELCameraSDCardRemaingSpaceInMB"] = 29819;
            state["BRIRERELCameraSDCardAvailablePhotoCount"] = 9999;
            state["BRIRERELCameraSDCardAvailableRecordingTimeInSeconds"] = 35780;

            // Wi-Fi link: its own access point.
            state["BRIRERELWiFiLinkMode"] = 0;
            state["BRIRERELWiFiLinkSSID"] = "RMEP-" + SerialNumber.Substring(SerialNumber.Length - 6);
            state["BRIRERELWiFiLinkPassword"] = "12341234";
            state["BRIRERELWiFiLinkChannelSelectionMode"] = 0;
            state["BRIRERELWiFiLinkCurrentChannelNumber"] = 149;
            state["BRIRERELWiFiLinkAvailableChannelNumbers"] = new JObject { ["channels"] = new JArray(1, 6, 11, 149, 153, 157, 161, 165) };
            state["BRIRERELWiFiLinkInterference"] = 0;
            state["BRIRERELWiFiLinkDebugInfo"] = "";
            state["BRIRERELAirLinkSignalQuality"] = 100;
            state["BRIRERELAirLinkCountryCodeUpdated"] = false;
            state["DJISDRLinkIsDualFreqSupported"] = false;
            state["DJISDRLinkBandwidth"] = 0;
            state["DJISDRLinkChannelSelectionMode"] = 1;
            state["DJISDRLinkCurrentFreqPoint"] = 0;
            state["DJISDRLinkCurrentFreqBand"] = 0;

            // Armour, blaster, vision: idle.
            state["BRIRERELArmorResetStatus"] = 0;
            state["BRIRERELRobomasterWaterGunShootFrequency"] = 1;
            state["BRIRERELVisionTrackingAutoLockTarget"] = 0;
            state["BRIRERELVisionARTagEnabled"] = false;
            state["BRIRERELVisionDetectionEnable"] = new JObject { ["type"] = 0 };
            state["BRIRERELPerceptionMarkerEnable"] = 0;

            // The firmware it installed before.
            foreach (KeyValuePair<string, JToken> installed in Robot.Flashed())
            {
                state[installed.Key] = installed.Value;
            }
            return state;
        }
    }
}
