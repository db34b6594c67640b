/*
 * Declares everything the program may ask of a robot controller as an abstract MonoBehaviour, so
 * each controller is a component on a GameObject (ControllerFactory adds RealController to its own
 * persistent one). The base keeps the lock flags, the gun cooldown and the device lists, which
 * subclasses fill through protected setters. It also holds one shared static, GetTeamID, which
 * VirtualRobot uses to turn its team count and role into a team. Every other member is abstract,
 * grouped by area from the link down to calibration, and many requests report their outcome
 * through an Action<bool> callback, often optional.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BRIREREL;
using Base.TOOL;
using COMMON;

namespace Base.CONTROL
{
    /// <summary>
    /// What the program can ask of a robot. RealController drives the robot over the bridge; the
    /// program gets the one to use from ControllerFactory.GetControl.
    /// </summary>
    public abstract class IControl : MonoBehaviour
    {
        /// <summary>
        /// While set, the sticks and fire commands are ignored.
        /// </summary>
        public bool ControlLock { get; set; }

        /// <summary>
        /// While set, fire commands are sent as "no fire".
        /// </summary>
        public bool GunLock { get; set; }

        /// <summary>
        /// Seconds left before the gun may fire again; the controller counts it down to 0.
        /// </summary>
        public float GunLockCoundown { get; set; }

        /// <summary>
        /// Devices the robot reports as working; null while not connected.
        /// </summary>
        public List<BRIRERELRobotDeviceType> WorkingDeviceList { get; protected set; }

        /// <summary>
        /// Exception codes the robot reported last.
        /// </summary>
        public List<int> WorkingDeviceMessageList { get; protected set; }

        /// <summary>
        /// Exception codes by device.
        /// </summary>
        protected Dictionary<BRIRERELRobotDeviceType, List<int>> mWorkingDeviceState;

        /// <summary>
        /// Team of a player: the ids are handed out in blocks of 16 / teamCount, team 0 first
        /// (two teams: 0..7 and 8..15).
        /// </summary>
        public static int GetTeamID(int teamCount, int playerID)
        {
            // A team count of zero or less puts every player in team 0; returning here also keeps
            // 16 / teamCount below from dividing by zero.
            if (teamCount <= 0)
            {
                return 0;
            }
            // Integer division drops the remainder: 3 teams give a block of 5, 4 teams a block of
            // 4.
            int block = 16 / teamCount;
            // More than 16 teams make the block 0; then each player id is its own team, which also
            // avoids dividing by zero on the last line.
            if (block <= 0)
            {
                return playerID;
            }
            // Example: 3 teams give block 5, so player 11 is 11 / 5 = team 2; with 4 teams player
            // 13 is 13 / 4 = team 3.
            return playerID / block;
        }

        // Link
        public abstract bool IsConnect();
        /// <summary>
        /// From here on every member is abstract, so each controller must supply all of them; the
        /// base gives no default behaviour.
        /// </summary>
        public abstract LinkMode GetLinkMode();
        public abstract void CreateConnect(string search, string scene);
        public abstract void SendWifiSSID(string ssid);
        public abstract void SendWifiPassword(string password);
        public abstract void SendWifiReboot();
        public abstract void SendRebootDevice();
        public abstract void SendCountryCode(string countryCode);
        public abstract void SendwifiChannelSelectionMode(BRIRERELWiFiChannelSelectionMode mode);
        public abstract void SendWiFiLinkSNRPushEnabled(bool value);
        public abstract void SendWiFiLinkCurrentChannelNumber(long value);

        // Values pushed by the robot
        public abstract void AddListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener);
        public abstract void RemoveListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener);
        /// <summary>
        /// This and PullValue answer through an OnEvent callback instead of a return value, so the
        /// value arrives whenever the controller delivers it.
        /// </summary>
        public abstract void GetAvailableValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback);
        public abstract void PullValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback);

        // Driving, gimbal and gun
        public abstract void SendPose(float lv, float lh, float rv, float rh, bool isLeftCtl, bool isRightCtl, ulong ctrlMode = 0, ulong reserved = 0);
        public abstract void SendFire(long id, int isFromRecorder = 0);
        public abstract void SendWaterGunFire(int times);
        public abstract void SendInfraredRay(int skillID);
        /// <summary>
        /// isSmooth defaults to false; VirtualRobot's method of the same name ignores it and stores
        /// only the zoom.
        /// </summary>
        public abstract void SendCameraDigitalZoom(long zoom, bool isSmooth = false);
        public abstract GimbalAttitude GetGimbalAttitude();
        /// <summary>
        /// An abstract property, so each controller keeps its own gimbal control mode value.
        /// </summary>
        public abstract int GimbalControlMode { get; set; }
        public abstract void SendGimbalReset();
        public abstract void SendGimbalSpeedPose(int speed, int axis);
        public abstract void SendGimbalAnglePose(int angle, int axis, float duration);
        public abstract void SendGimbalAbsoluteAnglePose(int angle, int axis, float duration);
        public abstract void SendStopGimbal();
        /// <summary>
        /// sucessCallBack takes no argument, so unlike the Action&lt;bool&gt; callbacks elsewhere
        /// it cannot report a failure, and it defaults to null.
        /// </summary>
        public abstract void SendUnderpanControlMode(ControlMode mode, Action sucessCallBack = null);
        public abstract void SendUnderpanMode(UnderpanMode mode);
        public abstract void SendUnderpanMove(float speedX, float speedY, float speedZ);
        public abstract void SendUnderpanPosition(float pX, float pY, float pYaw);
        public abstract void SendUnderpanStop();
        public abstract void SendMainControllerWheelSpeed(BRIRERELChassisWheelSpeedParamValue value);
        public abstract void SendEscEncodingFlag(int flag);
        public abstract void SendControlClaw(float claw, float height);
        public abstract void SendSightRect(Vector2 value);

        // Game
        public abstract void SendBattleBegin(int teamNum, int playerID);
        public abstract void SendBattleEnd(int result);
        public abstract void SendBattleConfigSkillTable();
        /// <summary>
        /// Judge configuration and battle info both go as plain strings, and each reports its
        /// outcome through an Action&lt;bool&gt;.
        /// </summary>
        public abstract void SendJudgeConfiguration(string value, Action<bool> callback);
        public abstract void SendBattleInfo(string value, Action<bool> callback);
        public abstract void SetRobotState(RobotState robotState);
        public abstract void SendKill();
        public abstract void SendRobotColor(Color color);
        /// <summary>
        /// time is a ushort, so it cannot exceed 65535.
        /// </summary>
        public abstract void SendLEDColor(DJILEDDeviceIDMask deviceID, ushort time, Color color);
        public abstract void SendLEDClose(DJILEDDeviceIDMask deviceID);
        public abstract void SendLEDReset();
        public abstract void SendArmorEnterResetID();
        public abstract void SendArmorCancelResetID();
        public abstract void SendArmorResetIDSkip();
        public abstract void SendSystemSafeMode(BRIRERELSystemSafeMode mode);
        public abstract void SendRobomasterSystemBarrelCoolDown();
        public abstract void RobomasterSystemResetBarrelOverheat();
        public abstract void SendRobomasterSystemFunctionEnable(BRIRERELFunctionEnableParamValue pFunctionEnableParam);

        // Programs and skills
        public abstract void SendCustomSkill(Action<bool> CallbackAction = null);
        public abstract void StopCustomSkill(Action<bool> sucessAction = null);
        public abstract string GetRunningSkillKey();
        public abstract void SendRunScript(string key, string sign, bool start, Action<bool> callback);

        // Vision
        public abstract void SendDetectionEnable(BRIRERELDetectionType type, Action<bool> callback = null);
        public abstract void SendUserConfirmAutoAim(BRIRERELDetectionType type, bool isActive, Action<bool> callback = null);
        public abstract void SendAutoFollowTracking(Vector2 point, Action<bool> callback = null);
        public abstract void SendVisionTrackingDistance(float value);

        // Devices
        public abstract List<BRIRERELRobotDeviceType> GetWorkingDeviceIDList();
        public abstract Dictionary<BRIRERELRobotDeviceType, List<int>> GetWorkingDeviceState();
        public abstract List<int> GetWorkingDeviceMessageList();

        // Camera
        public abstract void TakePhoto();
        public abstract void StartRecordVideo();
        public abstract void StopRecordVideo();
        public abstract void SendVideoResolution(int type);
        public abstract void SendAntiFlicker(int type);
        public abstract void SendSDCardFormat();

        // System settings
        public abstract void SendAudio(bool value);
        public abstract void SendFirmwareUpgrade();
        public abstract void SendCurrState(BRIRERELAppPage state, BRIRERELAppScene scene);
        public abstract BRIRERELAppPage GetCurrState();
        public abstract void SendRobotHeadLightBrightness(float brightness);
        /// <summary>
        /// Takes the base BRIRERELParamValue type, so any of the param value classes can go through
        /// it with its key.
        /// </summary>
        public abstract void SendGamePadParameter(BRIRERELKeys key, BRIRERELParamValue paramValue);
        public abstract void SendDeviceSpeakerLanguage(BRIRERELLanguageType value);
        public abstract void SendDeviceSpeakerVolumn(long value);
        public abstract void SendSystemChassisSpeedLevel(long value);
        public abstract void SendSystemChassisParam(BRIRERELKeys key, float value);
        public abstract void SendAutoBackWhenDisconnect(bool value);
        public abstract void SendRobotShutdown(Action<bool> callback);
        /// <summary>
        /// time defaults to 300 and callback to null when a caller leaves them out.
        /// </summary>
        public abstract void SetLowPowerConsumption(bool isOn, int time = 300, Action<bool> callback = null);
        public abstract void SetLowPowerConsumptionEnterOrExit(bool isEnter, Action<bool> callback = null);

        // Phone sensors sent to the robot
        public abstract void SendAcceleratorInfo(float x, float y, float z);
        public abstract void SendGyroRotationRate(float x, float y, float z);
        public abstract void SendGyroAttitudeAngle(float x, float y, float z);
        public abstract void EnableAccelerometerInfoPush(bool enable);
        public abstract void EnableGyroAttitudeAnglePush(bool enable);
        public abstract void EnableGyroRotationRatePush(bool enable);

        // Calibration
        public abstract void StartGimbalAutoCalibrate(Action<bool> callback);
        public abstract void StartMainControllerIMUCalibrate(Action<bool> callback);
        public abstract void StopMainControllerIMUCalibrate(Action<bool> callback);
    }
}
