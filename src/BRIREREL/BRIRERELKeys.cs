/*
 * Declares the catalogue of keys used to read, write or invoke values on the connected hardware,
 * with one enum member per key. Each member's KeyProperty attribute carries a 32-bit identifier,
 * the payload type a value for that key must have, and the allowed access: Read, Write, Action, or
 * Read and Write combined. Identifiers that share a high byte form a group, and within each group
 * the low part counts up from 1 with no gaps. The groups are not declared in identifier order, so
 * sorting members by enum value does not sort them by identifier. BRIRERELKeysCount closes the
 * list as a count, not a key.
 */
namespace BRIREREL
{
	/// <summary>
	/// Each key's protocol identifier and payload type live in its KeyProperty attribute, not in
	/// the enum value. Only BRIRERELKeyNone has an explicit value, so every other member is
	/// numbered by its position. Inserting, removing or reordering a member shifts the numeric
	/// value of every member after it, and of BRIRERELKeysCount. Anything that stores or sends the
	/// raw enum integer rather than the attribute identifier would then point at a different key,
	/// so new keys belong at the end, just before BRIRERELKeysCount.
	/// </summary>
	public enum BRIRERELKeys
	{
			/// <summary>
			/// Zero carries no KeyProperty attribute, so it works as the "no key" default of an
			/// uninitialised BRIRERELKeys field. Attribute lookups must expect to find nothing
			/// here.
			/// </summary>
			BRIRERELKeyNone							= 0,

		/// <summary>
		/// This is the only key with a zero high byte, and the only one whose enum value (1) equals
		/// its identifier (0x00000001). From the next member on the two differ:
		/// BRIRERELCameraConnection has enum value 2 but identifier 0x01000001. It is write-only,
		/// so reading it is not a declared access.
		/// </summary>
		[KeyProperty(0x00000001, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELCommonTest,

		/// <summary>
		/// The camera group runs without gaps from 0x01000001 to 0x0100001F, 31 keys. As in the
		/// 0x02 group, low value 1 is a read-only bool connection flag and low value 2 is a string
		/// firmware version.
		/// </summary>
		[KeyProperty(0x01000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraConnection,

		[KeyProperty(0x01000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraFirmwareVersion,

		/// <summary>
		/// Action keys typed void take no argument. Action keys with a param type, such as
		/// BRIRERELCameraSwitch, must be invoked with a value of exactly that type.
		/// </summary>
		[KeyProperty(0x01000003, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELCameraStartShootPhoto,

		/// <summary>
		/// Starting a photo is a void action with no matching stop key. The read-only flag here is
		/// the only key this group offers for watching the shot. Video works differently: it has a
		/// start action at 0x01000006, a stop action at 0x01000007 and its own IsRecording flag at
		/// 0x01000008.
		/// </summary>
		[KeyProperty(0x01000004, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraIsShootingPhoto,

		/// <summary>
		/// This is the first key whose access is the bitwise OR of Read and Write. Unless one
		/// access value's bits contain the other's, the combined value equals neither flag on its
		/// own. A check for write access that compares with AccessType_Write for equality would
		/// therefore miss keys like this.
		/// </summary>
		[KeyProperty(0x01000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELCameraPhotoSize,

		[KeyProperty(0x01000006, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELCameraStartRecordVideo,

		[KeyProperty(0x01000007, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELCameraStopRecordVideo,

		[KeyProperty(0x01000008, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraIsRecording,

		/// <summary>
		/// The seconds figure is carried in the generic long wrapper. The attribute states no unit
		/// or range beyond what the member name says.
		/// </summary>
		[KeyProperty(0x01000009, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraCurrentRecordingTimeInSeconds,

		/// <summary>
		/// The video format, mode, digital zoom and anti-flicker keys all share the long payload
		/// and Read|Write access. The meaning of each number is fixed by the key, not by the
		/// attribute.
		/// </summary>
		[KeyProperty(0x0100000A, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELCameraVideoFormat,

		[KeyProperty(0x0100000B, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELCameraMode,

		[KeyProperty(0x0100000C, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELCameraDigitalZoomFactor,

		[KeyProperty(0x0100000D, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELCameraAntiFlicker,

		/// <summary>
		/// Unlike the void actions, this action carries a BRIRERELLongParamValue, so invoking it
		/// without a value does not match its declared type.
		/// </summary>
		[KeyProperty(0x0100000E, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELCameraSwitch,

		/// <summary>
		/// The current camera index can only be read. It is changed through the
		/// BRIRERELCameraSwitch action at 0x0100000E, and HasMainCamera and HasSecondaryCamera
		/// (0x01000010 and 0x01000011) report which cameras exist.
		/// </summary>
		[KeyProperty(0x0100000F, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraCurrentCameraIndex,

		[KeyProperty(0x01000010, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraHasMainCamera,

		[KeyProperty(0x01000011, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraHasSecondaryCamera,

		/// <summary>
		/// Formatting is a void action with no progress key. The read-only flag
		/// BRIRERELCameraSDCardIsFormatting at 0x01000013 is the only state this table offers for
		/// it.
		/// </summary>
		[KeyProperty(0x01000012, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELCameraFormatSDCard,

		[KeyProperty(0x01000013, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraSDCardIsFormatting,

		[KeyProperty(0x01000014, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraSDCardIsFull,

		[KeyProperty(0x01000015, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraSDCardHasError,

		[KeyProperty(0x01000016, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraSDCardIsInserted,

		/// <summary>
		/// The card space and capacity keys at 0x01000017 to 0x0100001A are read-only longs.
		/// BRIRERELCameraSDCardRemaingSpaceInMB must be referenced with that exact spelling.
		/// </summary>
		[KeyProperty(0x01000017, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraSDCardTotalSpaceInMB,

		[KeyProperty(0x01000018, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraSDCardRemaingSpaceInMB,

		[KeyProperty(0x01000019, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraSDCardAvailablePhotoCount,

		[KeyProperty(0x0100001A, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraSDCardAvailableRecordingTimeInSeconds,

		[KeyProperty(0x0100001B, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELCameraIsTimeSynced,

		/// <summary>
		/// This is the only camera key with a dedicated date payload type, and it is both readable
		/// and writable. The separate read-only bool at 0x0100001B reports whether time is synced,
		/// so setting the date and checking sync use different keys.
		/// </summary>
		[KeyProperty(0x0100001C, typeof(BRIRERELCameraDateParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELCameraDate,

		/// <summary>
		/// This key is write-only and carries a float. The value written cannot be read back
		/// through the table, so code that needs the current rate has to keep its own copy.
		/// </summary>
		[KeyProperty(0x0100001D, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELCameraVideoTransRate,

		/// <summary>
		/// Requesting a frame is a void action, and the anti-Larsen flag after it is a write-only
		/// bool. Neither key can be read back.
		/// </summary>
		[KeyProperty(0x0100001E, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELCameraRequestIFrame,

		[KeyProperty(0x0100001F, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELCameraAntiLarsenAlgorithmEnable,

		/// <summary>
		/// The 0x02 group runs without gaps from 0x02000001 to 0x0200002C, 44 keys. That includes
		/// the later members whose names carry a different middle word, so the name prefix does not
		/// decide the group; the high byte does.
		/// </summary>
		[KeyProperty(0x02000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELMainControllerConnection,

		[KeyProperty(0x02000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELMainControllerFirmwareVersion,

		[KeyProperty(0x02000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELMainControllerLoaderVersion,

		/// <summary>
		/// This action carries a BRIRERELRealControlParamValue rather than a void or long payload.
		/// Callers must build that type and no other.
		/// </summary>
		[KeyProperty(0x02000004, typeof(BRIRERELRealControlParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELMainControllerVirtualStick,

		/// <summary>
		/// This value is declared as long rather than bool, although its name suggests an on/off
		/// flag. It must be written as a BRIRERELLongParamValue to match the declared type.
		/// </summary>
		[KeyProperty(0x02000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerVirtualStickEnabled,

		/// <summary>
		/// The three chassis mode keys at 0x02000006 to 0x02000008 are write-only longs. A chassis
		/// mode can be read only through the separate key at 0x02000028, which uses its own payload
		/// type rather than a long.
		/// </summary>
		[KeyProperty(0x02000006, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerChassisSpeedMode,

		[KeyProperty(0x02000007, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerChassisFollowMode,

		[KeyProperty(0x02000008, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerChassisCarControlMode,

		/// <summary>
		/// Access comes from the attribute, not from the Get or Set in a name. GetRecordSetting
		/// (0x0200000A) is read-only, but SetRecordSetting (0x0200000B) is Read|Write, so the "Set"
		/// key can also be read. The play-record pair at 0x0200000D and 0x0200000E follows the same
		/// pattern.
		/// </summary>
		[KeyProperty(0x02000009, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerRecordState,

		[KeyProperty(0x0200000A, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELMainControllerGetRecordSetting,

		[KeyProperty(0x0200000B, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSetRecordSetting,

		[KeyProperty(0x0200000C, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerPlayRecordAttr,

		[KeyProperty(0x0200000D, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELMainControllerGetPlayRecordSetting,

		[KeyProperty(0x0200000E, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSetPlayRecordSetting,

		/// <summary>
		/// The seven plain limits at 0x0200000F to 0x02000015 are float Read|Write keys. Their
		/// names list the Y variant before the X one.
		/// </summary>
		[KeyProperty(0x0200000F, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerMaxSpeedForward,

		[KeyProperty(0x02000010, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerMaxSpeedBackward,

		[KeyProperty(0x02000011, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerMaxSpeedLateral,

		[KeyProperty(0x02000012, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSlopeY,

		[KeyProperty(0x02000013, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSlopeX,

		[KeyProperty(0x02000014, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSlopeBreakY,

		[KeyProperty(0x02000015, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSlopeBreakX,

		/// <summary>
		/// These seven config keys use DJIMCConfigParamValue, while the plain speed and slope keys
		/// just above use BRIRERELFloatParamValue. The two sets have different payload types and
		/// cannot be written with the same value object.
		/// </summary>
		[KeyProperty(0x02000016, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerMaxSpeedForwardConfig,

		/// <summary>
		/// Each plain limit maps to its config key by adding 7 to the identifier. MaxSpeedForward
		/// 0x0200000F becomes 0x02000016, and SlopeBreakX 0x02000015 becomes 0x0200001C. The config
		/// names spell "Slop" while the plain ones spell "Slope", so searching by name alone misses
		/// the pairing.
		/// </summary>
		[KeyProperty(0x02000017, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerMaxSpeedBackwardConfig,

		[KeyProperty(0x02000018, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerMaxSpeedLateralConfig,

		[KeyProperty(0x02000019, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSlopSpeedYConfig,

		[KeyProperty(0x0200001A, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSlopSpeedXConfig,

		[KeyProperty(0x0200001B, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSlopBreakYConfig,

		[KeyProperty(0x0200001C, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerSlopBreakXConfig,

		/// <summary>
		/// Chassis position is an action with its own position payload, while wheel speed is a
		/// write-only key with a separate wheel-speed type. Neither can be read back.
		/// </summary>
		[KeyProperty(0x0200001D, typeof(BRIRERELChassisPositionParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELMainControllerChassisPosition,

		[KeyProperty(0x0200001E, typeof(BRIRERELChassisWheelSpeedParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELMainControllerWheelSpeed,

		// Status of 4 escs
		[KeyProperty(0x0200001F, typeof(BRIRERELEscEncodingStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterMainControllerEscEncodingStatus,
		/// <summary>
		/// This write-only long follows the read-only encoding-status key at 0x0200001F. The status
		/// is read through one key and the flag is set through another.
		/// </summary>
		[KeyProperty(0x02000020, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterMainControllerEscEncodeFlag,

		/// <summary>
		/// IMU calibration is split across keys. A void start action at 0x02000021 and a void stop
		/// action at 0x02000027 enclose five read-only status keys (0x02000022 to 0x02000026) for
		/// state, current side, progress, fail code and finish flag. The state and current side
		/// have their own payload types, while the last three are plain longs.
		/// </summary>
		[KeyProperty(0x02000021, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterMainControllerStartIMUCalibration,
		[KeyProperty(0x02000022, typeof(DJIIMUCalibrateStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterMainControllerIMUCalibrationState,
		[KeyProperty(0x02000023, typeof(DJIIMUCalibrateCurrSideParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterMainControllerIMUCalibrationCurrSide,
		[KeyProperty(0x02000024, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterMainControllerIMUCalibrationProgress,
		[KeyProperty(0x02000025, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterMainControllerIMUCalibrationFailCode,
		[KeyProperty(0x02000026, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag,
		[KeyProperty(0x02000027, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterMainControllerStopIMUCalibration,
		[KeyProperty(0x02000028, typeof(BRIRERELChassisModeParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterChassisMode,

		/// <summary>
		/// The chassis speed value is read-only. It sits next to two void actions, 0x0200002A and
		/// 0x0200002B, that open and close its updates. The gimbal attitude uses the same
		/// read-plus-open/close pattern at 0x0400000E, 0x04000012 and 0x04000013.
		/// </summary>
		[KeyProperty(0x02000029, typeof(RMRobomasterChassisSpeedParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterChassisSpeed,

		[KeyProperty(0x0200002A, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterOpenChassisSpeedUpdates,

		[KeyProperty(0x0200002B, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterCloseChassisSpeedUpdates,
		/// <summary>
		/// The relative position is read as a three-component float vector and cannot be written.
		/// </summary>
		[KeyProperty(0x0200002C, typeof(BRIRERELVector3DFloatParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterMainControllerRelativePosition,

		/// <summary>
		/// The 0x03 group holds only this connection flag.
		/// </summary>
		[KeyProperty(0x03000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRemoteControllerConnection,

		[KeyProperty(0x04000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELGimbalConnection,

		[KeyProperty(0x04000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELGimbalESCFirmwareVersion,

		[KeyProperty(0x04000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELGimbalFirmwareVersion,

		/// <summary>
		/// Work mode and control mode are separate long Read|Write keys. The attribute does not say
		/// what each number means.
		/// </summary>
		[KeyProperty(0x04000004, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELGimbalWorkMode,

		[KeyProperty(0x04000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELGimbalControlMode,

		/// <summary>
		/// Resetting the position is an action that carries a long. Its outcome is read back
		/// through the read-only long at 0x04000007.
		/// </summary>
		[KeyProperty(0x04000006, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELGimbalResetPosition,

		[KeyProperty(0x04000007, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELGimbalResetPositionState,

		/// <summary>
		/// The gimbal has two calibration actions. This one carries a long, while the void one at
		/// 0x0400000F takes none. Both are followed through the status key at 0x04000010 (its own
		/// type) and the long progress key at 0x04000011.
		/// </summary>
		[KeyProperty(0x04000008, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELGimbalCalibration,

		/// <summary>
		/// Speed rotation is an action, and its enable flag at 0x0400000A is a write-only bool.
		/// Whether speed rotation is enabled cannot be read through these keys.
		/// </summary>
		[KeyProperty(0x04000009, typeof(BRIRERELGimbalSpeedRotationParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELGimbalSpeedRotation,

		[KeyProperty(0x0400000A, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELGimbalSpeedRotationEnabled,

		/// <summary>
		/// The increment, yaw and pitch rotations all take the same angle payload type. The key,
		/// not the payload, chooses which rotation is performed.
		/// </summary>
		[KeyProperty(0x0400000B, typeof(BRIRERELGimbalAngleRotationParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELGimbalAngleIncrementRotation,

		[KeyProperty(0x0400000C, typeof(BRIRERELGimbalAngleRotationParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELGimbalAngleFrontYawRotation,

		[KeyProperty(0x0400000D, typeof(BRIRERELGimbalAngleRotationParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELGimbalAngleFrontPitchRotation,

		[KeyProperty(0x0400000E, typeof(BRIRERELGimbalAttitudeParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELGimbalAttitude,

		[KeyProperty(0x0400000F, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELGimbalAutoCalibrate,

		[KeyProperty(0x04000010, typeof(BRIRERELGimbalCalibrateStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELGimbalCalibrationStatus,

		[KeyProperty(0x04000011, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELGimbalCalibrationProgress,

		[KeyProperty(0x04000012, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELGimbalOpenAttitudeUpdates,

		[KeyProperty(0x04000013, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELGimbalCloseAttitudeUpdates,

		/// <summary>
		/// The 0x05 group runs without gaps from 0x05000001 to 0x0500004E, 78 keys. The link-ack
		/// keys at 0x0500000B and 0x0500000C are named for the main controller and the gimbal, yet
		/// they belong to this group by identifier.
		/// </summary>
		[KeyProperty(0x05000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemConnection,

		[KeyProperty(0x05000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemFirmwareVersion,
		[KeyProperty(0x05000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemCANFirmwareVersion,
		[KeyProperty(0x05000004, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemScratchFirmwareVersion,
		[KeyProperty(0x05000005, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemSerialNumber,
		/// <summary>
		/// The same BRIRERELAbilitiesAttackParamValue type is used both to invoke an attack here
		/// and to read or write the under-attack state in the next key. The direction comes from
		/// the key, not from the payload.
		/// </summary>
		[KeyProperty(0x05000006, typeof(BRIRERELAbilitiesAttackParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemAbilitiesAttack,

		[KeyProperty(0x05000007, typeof(BRIRERELAbilitiesAttackParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemUnderAbilitiesAttack,

		/// <summary>
		/// The kill action takes no argument, but the revive action at 0x05000009 carries a long.
		/// The two are not symmetric in their payloads.
		/// </summary>
		[KeyProperty(0x05000008, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemKill,
		[KeyProperty(0x05000009, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemRevive,
		[KeyProperty(0x0500000A, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemGet1860LinkAck,
		[KeyProperty(0x0500000B, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELMainControllerGetLinkAck,
		[KeyProperty(0x0500000C, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELGimbalGetLinkAck,

		/// <summary>
		/// Role and colour configuration are Read|Write keys, each with its own type. The game is
		/// started by a void action at 0x0500000F and ended by an action carrying a long at
		/// 0x05000010. Whether a game is running is read separately at 0x05000044.
		/// </summary>
		[KeyProperty(0x0500000D, typeof(BRIRERELGameRoleConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemGameRoleConfig,

		[KeyProperty(0x0500000E, typeof(BRIRERELGameColorConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemGameColorConfig,
		[KeyProperty(0x0500000F, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemGameStart,
		[KeyProperty(0x05000010, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemGameEnd,
		[KeyProperty(0x05000011, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemDebugLog,
		[KeyProperty(0x05000012, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemSoundEnabled,

		/// <summary>
		/// The left and right headlights have independent long Read|Write keys. The LED colour at
		/// 0x05000015 is write-only, so it cannot be read back.
		/// </summary>
		[KeyProperty(0x05000013, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemLeftHeadlightBrightness,

		[KeyProperty(0x05000014, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemRightHeadlightBrightness,

		/// <summary>
		/// The payload type is DJILEDColorParamValue even though the key is in the BRIREREL group.
		/// Type names here do not follow the key prefix.
		/// </summary>
		[KeyProperty(0x05000015, typeof(DJILEDColorParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemLEDColor,
		/// <summary>
		/// The upload key is write-only. Uninstalling, launching and stopping a single-player
		/// custom skill are actions carrying a long. Control at 0x0500001A is an action with its
		/// own type, and state, callback, execute state, error info and output info (0x0500001B,
		/// 0x0500001C, 0x05000031, 0x05000038, 0x05000039) are read-only, each with its own type.
		/// </summary>
		[KeyProperty(0x05000016, typeof(BRIRERELUploadScratchParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemUploadScratch,

		[KeyProperty(0x05000017, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemUninstallScratchSkill,

		[KeyProperty(0x05000018, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemLaunchSinglePlayerCustomSkill,

		[KeyProperty(0x05000019, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemStopSinglePlayerCustomSkill,

		[KeyProperty(0x0500001A, typeof(BRIRERELControlScratchParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemControlScratch,

		[KeyProperty(0x0500001B, typeof(BRIRERELScratchStateParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemScratchState,

		[KeyProperty(0x0500001C, typeof(BRIRERELScratchCallbackParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemScratchCallback,
		[KeyProperty(0x0500001D, typeof(BRIRERELForesightPositionParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemForesightPosition,
		/// <summary>
		/// HP is carried as a float, while the bullet counts at 0x05000020 and 0x05000021 are
		/// longs. The current and total values of each are separate Read|Write keys.
		/// </summary>
		[KeyProperty(0x0500001E, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemCurrentHP,

		[KeyProperty(0x0500001F, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemTotalHP,

		[KeyProperty(0x05000020, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemCurrentBullets,

		[KeyProperty(0x05000021, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemTotalBullets,

		/// <summary>
		/// Several list-valued keys share BRIRERELListParamValue, both read-only ones like this and
		/// write-only ones like the game config list. The element type depends on the key, not on
		/// the param type.
		/// </summary>
		[KeyProperty(0x05000022, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemEquipments,

		[KeyProperty(0x05000023, typeof(BRIRERELGameBuffsParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemBuffs,
		[KeyProperty(0x05000024, typeof(BRIRERELSkillStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemSkillStatus,
		[KeyProperty(0x05000025, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemGunCoolDown,

		/// <summary>
		/// The game config list and the car-and-skill ID list are write-only, so neither can be
		/// read back. The skill table at 0x0500002B uses its own type rather than the shared list
		/// type.
		/// </summary>
		[KeyProperty(0x05000026, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemGameConfigList,

		[KeyProperty(0x05000027, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemCarAndSkillID,

		[KeyProperty(0x05000028, typeof(BRIRERELAppStatusParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemAppStatus,

		/// <summary>
		/// The multi-player skill launch and stop actions carry a long, like the single-player ones
		/// at 0x05000018 and 0x05000019, but they are separate keys.
		/// </summary>
		[KeyProperty(0x05000029, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemLaunchMultiPlayerSkill,

		[KeyProperty(0x0500002A, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemStopMultiPlayerSkill,

		[KeyProperty(0x0500002B, typeof(BRIRERELSkillTableParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemConfigSkillTable,

		[KeyProperty(0x0500002C, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemWorkingDevices,

		[KeyProperty(0x0500002D, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemExceptions,

		[KeyProperty(0x0500002E, typeof(BRIRERELTaskStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemTaskStatus,

		/// <summary>
		/// The return flag is a Read|Write bool, while safe mode is a Read|Write long.
		/// </summary>
		[KeyProperty(0x0500002F, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemReturnEnabled,
		[KeyProperty(0x05000030, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemSafeMode,

		[KeyProperty(0x05000031, typeof(BRIRERELScratchExecuteStateParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemScratchExecuteState,

		[KeyProperty(0x05000032, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemAttitudeInfo,

		[KeyProperty(0x05000033, typeof(BRIRERELSightBeadPositionParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemSightBeadPosition,
		[KeyProperty(0x05000034, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemSpeakerLanguage,
		/// <summary>
		/// SpeakerVolumn must be referenced with that exact spelling. Like the language key before
		/// it and the chassis speed level after it, it is a long Read|Write key.
		/// </summary>
		[KeyProperty(0x05000035, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemSpeakerVolumn,
		[KeyProperty(0x05000036, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemChassisSpeedLevel,

		[KeyProperty(0x05000037, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemIsEncryptedFirmware,

		[KeyProperty(0x05000038, typeof(BRIRERELScratchErrorInfoParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemScratchErrorInfo,

		[KeyProperty(0x05000039, typeof(BRIRERELScratchOutputInfoParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemScratchOutputInfo,
		[KeyProperty(0x0500003A, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemBarrelCoolDown,
		[KeyProperty(0x0500003B, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemResetBarrelOverheat,

		/// <summary>
		/// The three phone sensor feeds are write-only, and each has its own payload type. Their
		/// subscribe flags at 0x0500003F to 0x05000041 are in a different order, so no fixed offset
		/// pairs them. Accelerometer 0x0500003C goes with 0x0500003F (+3), attitude angle
		/// 0x0500003D with 0x05000041 (+4), and rotation rate 0x0500003E with 0x05000040 (+2).
		/// </summary>
		[KeyProperty(0x0500003C, typeof(BRIRERELMobileAcceleratorInfoParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemMobileAccelerInfo,
		[KeyProperty(0x0500003D, typeof(BRIRERELMobileGyroAttitudeAngleParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemMobileGyroAttitudeAngleInfo,
		[KeyProperty(0x0500003E, typeof(BRIRERELMobileGyroRotationRateParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemMobileGyroRotationRateInfo,

		[KeyProperty(0x0500003F, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemEnableAcceleratorSubscribe,
		[KeyProperty(0x05000040, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe,
		[KeyProperty(0x05000041, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe,

		/// <summary>
		/// Deactivation is a void action. The matching state is read at 0x05000045, which is a
		/// read-only bool.
		/// </summary>
		[KeyProperty(0x05000042, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemDeactivate,


		[KeyProperty(0x05000043, typeof(BRIRERELFunctionEnableParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemFunctionEnable,
		[KeyProperty(0x05000044, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemIsGameRunning,
		[KeyProperty(0x05000045, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemIsActivated,

		/// <summary>
		/// Low-power mode can be reached in two ways: by writing this Read|Write key with its own
		/// type, or by invoking the void enter and exit actions at 0x05000047 and 0x05000048. The
		/// read-only bool at 0x05000049 reports the result.
		/// </summary>
		[KeyProperty(0x05000046, typeof(BRIRERELLowPowerConsumptionParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterSystemLowPowerConsumption,
		[KeyProperty(0x05000047, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemEnterLowPowerConsumption,
		[KeyProperty(0x05000048, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemExitLowPowerConsumption,
		[KeyProperty(0x05000049, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemIsLowPowerConsumption,
		/// <summary>
		/// Pushing a file and playing a sound are actions that carry payloads. Sound playback has a
		/// separate read-only status key at 0x0500004C.
		/// </summary>
		[KeyProperty(0x0500004A, typeof(BRIRERELFileInfoParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemPushFile,
		[KeyProperty(0x0500004B, typeof(BRIRERELPlaySoundCtrlParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterSystemPlaySound,
		[KeyProperty(0x0500004C, typeof(BRIRERELPlaySoundStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemPlaySoundStatus,
		/// <summary>
		/// Total mileage and total driving time are read-only longs. They are the last keys in the
		/// 0x05 group.
		/// </summary>
		[KeyProperty(0x0500004D, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemTotalMileage,

		[KeyProperty(0x0500004E, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterSystemTotalDrivingTime,

		/// <summary>
		/// The 0x06 group runs without gaps from 0x06000001 to 0x06000010, 16 keys.
		/// </summary>
		[KeyProperty(0x06000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELVisionFirmwareVersion,

		[KeyProperty(0x06000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELVisionTrackingAutoLockTarget,

		/// <summary>
		/// This is the only key declared with typeof(object). The attribute gives no concrete param
		/// type to build or cast to, so its payload has to be handled apart from every other key.
		/// </summary>
		[KeyProperty(0x06000003, typeof(object), KeyAccessType.AccessType_Read)]
			BRIRERELVisionARParameters,

		[KeyProperty(0x06000004, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELVisionARTagEnabled,
		[KeyProperty(0x06000005, typeof(BRIRERELVisionDebugRectParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELVisionDebugRect,
		[KeyProperty(0x06000006, typeof(BRIRERELLaserPositionParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELVisionLaserPosition,
		[KeyProperty(0x06000007, typeof(BRIRERELDetectionEnableParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELVisionDetectionEnable,
		/// <summary>
		/// Five read-only keys share one running-status type. The key alone tells which function
		/// the status belongs to.
		/// </summary>
		[KeyProperty(0x06000008, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELVisionMarkerRunningStatus,
		[KeyProperty(0x06000009, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELVisionTrackingRunningStatus,

		[KeyProperty(0x0600000A, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELVisionAimbotRunningStatus,

		[KeyProperty(0x0600000B, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELVisionHeadAndShoulderStatus,

		[KeyProperty(0x0600000C, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELVisionHumanDetectionRunningStatus,

		/// <summary>
		/// Confirm and cancel are actions that carry a long. The tracking rect and tracking
		/// distance after them are write-only, so neither can be read back.
		/// </summary>
		[KeyProperty(0x0600000D, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELVisionUserConfirm,

		[KeyProperty(0x0600000E, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELVisionUserCancel,

		[KeyProperty(0x0600000F, typeof(BRIRERELTrackingRectParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELVisionUserTrackingRect,

		[KeyProperty(0x06000010, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELVisionTrackingDistance,


		/// <summary>
		/// The 0x0B group is declared before the 0x0C and 0x08 groups. This is where enum order and
		/// identifier order visibly diverge.
		/// </summary>
		[KeyProperty(0x0B000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELPerceptionFirmwareVersion,

		[KeyProperty(0x0B000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELPerceptionMarkerEnable,

		[KeyProperty(0x0B000003, typeof(BRIRERELPerceptionMarkerResultParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELPerceptionMarkerResult,


		/// <summary>
		/// Members in this group use the BRIREREL prefix, not BRIREREL. Renaming them changes
		/// source names only, but the names must still stay unique within the enum.
		/// </summary>
		[KeyProperty(0x0C000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			DJIESCFirmwareVersion1,
		/// <summary>
		/// The ESC firmware versions follow the rule that version n has identifier 0x0C000000 + n.
		/// For example, version 2 is 0x0C000002.
		/// </summary>
		[KeyProperty(0x0C000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			DJIESCFirmwareVersion2,
		[KeyProperty(0x0C000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			DJIESCFirmwareVersion3,
		[KeyProperty(0x0C000004, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			DJIESCFirmwareVersion4,


		/// <summary>
		/// These four motor info keys share BRIRERELChassisEscParamValue. The number suffix 1 to 4
		/// matches the low byte 5 to 8 minus four, so ESC n is 0x0C000004 + n.
		/// </summary>
		[KeyProperty(0x0C000005, typeof(BRIRERELChassisEscParamValue), KeyAccessType.AccessType_Read)]
			DJIESCMotorInfomation1,
		[KeyProperty(0x0C000006, typeof(BRIRERELChassisEscParamValue), KeyAccessType.AccessType_Read)]
			DJIESCMotorInfomation2,
		[KeyProperty(0x0C000007, typeof(BRIRERELChassisEscParamValue), KeyAccessType.AccessType_Read)]
			DJIESCMotorInfomation3,
		[KeyProperty(0x0C000008, typeof(BRIRERELChassisEscParamValue), KeyAccessType.AccessType_Read)]
			DJIESCMotorInfomation4,



		/// <summary>
		/// The 0x08 group runs without gaps from 0x08000001 to 0x0800000C and is declared after the
		/// higher 0x0C group.
		/// </summary>
		[KeyProperty(0x08000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELWiFiLinkFirmwareVersion,

		[KeyProperty(0x08000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELWiFiLinkDebugInfo,
		
		[KeyProperty(0x08000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELWiFiLinkMode,

		[KeyProperty(0x08000004, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELWiFiLinkSSID,

		/// <summary>
		/// The password is a readable and writable string key like the SSID. Its value travels in
		/// the same BRIRERELStringParamValue wrapper.
		/// </summary>
		[KeyProperty(0x08000005, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELWiFiLinkPassword,

		/// <summary>
		/// The available channels are read through their own type. The current channel and the
		/// selection mode are long Read|Write keys.
		/// </summary>
		[KeyProperty(0x08000006, typeof(BRIRERELWiFiChannelsParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELWiFiLinkAvailableChannelNumbers,

		[KeyProperty(0x08000007, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELWiFiLinkCurrentChannelNumber,

		/// <summary>
		/// The SNR is read through a dedicated type, while the push switch at 0x08000009 is a
		/// write-only bool. Whether pushes are enabled cannot be read back.
		/// </summary>
		[KeyProperty(0x08000008, typeof(BRIRERELWiFiSNRParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELWiFiLinkSNR,

		[KeyProperty(0x08000009, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELWiFiLinkSNRPushEnabled,
		/// <summary>
		/// Rebooting is a void action, and interference at 0x0800000C is a read-only long.
		/// </summary>
		[KeyProperty(0x0800000A, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELWiFiLinkReboot,
		[KeyProperty(0x0800000B, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELWiFiLinkChannelSelectionMode,
		[KeyProperty(0x0800000C, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELWiFiLinkInterference,


		/// <summary>
		/// The 0x10 group uses a different SNR payload type from the one in the 0x08 group. The two
		/// SNR keys cannot share a value object.
		/// </summary>
		[KeyProperty(0x10000001, typeof(DJISDRSNRParamValue), KeyAccessType.AccessType_Read)]
			DJISDRLinkSNR,

		/// <summary>
		/// Bandwidth, channel selection mode, frequency point and frequency band are long
		/// Read|Write keys. The dual-frequency support flag is read-only, and applying configs is a
		/// void action at 0x10000007.
		/// </summary>
		[KeyProperty(0x10000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			DJISDRLinkBandwidth,
		[KeyProperty(0x10000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			DJISDRLinkChannelSelectionMode,
		[KeyProperty(0x10000004, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			DJISDRLinkCurrentFreqPoint,
		[KeyProperty(0x10000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			DJISDRLinkCurrentFreqBand,
		[KeyProperty(0x10000006, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			DJISDRLinkIsDualFreqSupported,
		[KeyProperty(0x10000007, typeof(void), KeyAccessType.AccessType_Action)]
			DJISDRLinkUpdateConfigs,



		/// <summary>
		/// The country code is write-only and has its own type. The read-only bool at 0x07000004 is
		/// where the update shows up, so writing a code and confirming it take two different keys.
		/// </summary>
		[KeyProperty(0x07000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELAirLinkConnection,
		[KeyProperty(0x07000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELAirLinkSignalQuality,
		[KeyProperty(0x07000003, typeof(BRIRERELCountryCodeParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELAirLinkCountryCode,
		[KeyProperty(0x07000004, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELAirLinkCountryCodeUpdated,

		/// <summary>
		/// Armor firmware version n has identifier 0x09000000 + n for n from 1 to 6. For example,
		/// version 4 is 0x09000004.
		/// </summary>
		[KeyProperty(0x09000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELArmorFirmwareVersion1,
		[KeyProperty(0x09000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELArmorFirmwareVersion2,
		[KeyProperty(0x09000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELArmorFirmwareVersion3,
		[KeyProperty(0x09000004, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELArmorFirmwareVersion4,
		[KeyProperty(0x09000005, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELArmorFirmwareVersion5,
		[KeyProperty(0x09000006, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELArmorFirmwareVersion6,

		[KeyProperty(0x09000007, typeof(BRIRERELArmorUnderAttackParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELArmorUnderAttack,

		/// <summary>
		/// Resetting IDs uses three void actions (enter, cancel, skip current), and progress is
		/// read through the long status key at 0x0900000B.
		/// </summary>
		[KeyProperty(0x09000008, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELArmorEnterResetID,
		[KeyProperty(0x09000009, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELArmorCancelResetID,
		[KeyProperty(0x0900000A, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELArmorSkipCurrentID,
		[KeyProperty(0x0900000B, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELArmorResetStatus,

		[KeyProperty(0x0A000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterWaterGunFirmwareVersion,

		/// <summary>
		/// Firing once carries a bool, while firing several times carries a long. These are two
		/// different payload types for related actions.
		/// </summary>
		[KeyProperty(0x0A000002, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterWaterGunWaterGunFire,
		[KeyProperty(0x0A000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterWaterGunWaterGunFireWithTimes,
		[KeyProperty(0x0A000004, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterWaterGunShootSpeed,
		[KeyProperty(0x0A000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterWaterGunShootFrequency,

		/// <summary>
		/// The 0x12 group is declared between the 0x0A and 0x0D groups, out of identifier order.
		/// </summary>
		[KeyProperty(0x12000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterInfraredGunConnection,

		[KeyProperty(0x12000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterInfraredGunFirmwareVersion,

		/// <summary>
		/// Fire is an action with a bool payload, like the water-gun fire key at 0x0A000002. The
		/// shoot frequency after it is read-only.
		/// </summary>
		[KeyProperty(0x12000003, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterInfraredGunInfraredGunFire,

		[KeyProperty(0x12000004, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterInfraredGunShootFrequency,

		/// <summary>
		/// Battery readings at 0x0D000002 to 0x0D000005 are read-only longs. Shutdown and reboot
		/// are void actions.
		/// </summary>
		[KeyProperty(0x0D000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterBatteryFirmwareVersion,
		[KeyProperty(0x0D000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterBatteryPowerPercent,
		[KeyProperty(0x0D000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterBatteryVoltage,
		[KeyProperty(0x0D000004, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterBatteryTemperature,
		[KeyProperty(0x0D000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterBatteryCurrent,
		[KeyProperty(0x0D000006, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterBatteryShutdown,
		[KeyProperty(0x0D000007, typeof(void), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterBatteryReboot,


		[KeyProperty(0x0E000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadConnection,
		[KeyProperty(0x0E000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadFirmwareVersion,

		[KeyProperty(0x0E000003, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadHasMouse,
		[KeyProperty(0x0E000004, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadHasKeyboard,

		/// <summary>
		/// The eight sensitivity values at 0x0E000005 to 0x0E00000C are write-only floats. None of
		/// them can be read back, so callers must track what they last wrote.
		/// </summary>
		[KeyProperty(0x0E000005, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadCtrlSensitivityX,
		[KeyProperty(0x0E000006, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadCtrlSensitivityY,
		[KeyProperty(0x0E000007, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadCtrlSensitivityYaw,
		[KeyProperty(0x0E000008, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadCtrlSensitivityYawSlop,
		[KeyProperty(0x0E000009, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadCtrlSensitivityYawDeadZone,
		[KeyProperty(0x0E00000A, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadCtrlSensitivityPitch,
		[KeyProperty(0x0E00000B, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadCtrlSensitivityPitchSlop,
		[KeyProperty(0x0E00000C, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadCtrlSensitivityPitchDeadZone,

		/// <summary>
		/// The button and warning flags at 0x0E00000D to 0x0E000015 are read-only bools, and the
		/// battery percent after them is a read-only long.
		/// </summary>
		[KeyProperty(0x0E00000D, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadMouseLeftButton,
		[KeyProperty(0x0E00000E, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadMouseRightButton,
		[KeyProperty(0x0E00000F, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadC1,
		[KeyProperty(0x0E000010, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadC2,
		[KeyProperty(0x0E000011, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadFire,
		[KeyProperty(0x0E000012, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadFn,
		[KeyProperty(0x0E000013, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadNoCalibrate,
		[KeyProperty(0x0E000014, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadNotAtMiddle,
		[KeyProperty(0x0E000015, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadBatteryWarning,

		[KeyProperty(0x0E000016, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterGamePadBatteryPercent,

		/// <summary>
		/// The activation settings are Read|Write with their own type, while the control-enabled
		/// flag at 0x0E000018 is write-only.
		/// </summary>
		[KeyProperty(0x0E000017, typeof(BRIRERELGamePadActivationSettingsParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadActivationSettings,

		[KeyProperty(0x0E000018, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Write)]
			BRIRERELRobomasterGamePadControlEnabled,

		[KeyProperty(0x0F000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterClawConnection,

		[KeyProperty(0x0F000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterClawFirmwareVersion,

		/// <summary>
		/// The claw is driven by an action with its own control type, and its state is read through
		/// a separate status type at 0x0F000004.
		/// </summary>
		[KeyProperty(0x0F000003, typeof(BRIRERELClawControlParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterClawCtrl,
		[KeyProperty(0x0F000004, typeof(BRIRERELClawStatusParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterClawStatus,

		[KeyProperty(0x11000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
			BRIRERELRobomasterArmConnection,

		[KeyProperty(0x11000002, typeof(BRIRERELArmControlParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterArmCtrl,

		/// <summary>
		/// The arm mode is set through an action carrying a long, not through a writable key. It
		/// has no matching read key.
		/// </summary>
		[KeyProperty(0x11000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
			BRIRERELRobomasterArmCtrlMode,

		/// <summary>
		/// BRIRERELKeysCount has no attribute, so attribute lookups find nothing here, just as for
		/// BRIRERELKeyNone. Its value equals the number of members before it: zero plus 282 keyed
		/// members gives 283. An array indexed by enum value therefore needs 283 slots, 0 through
		/// 282.
		/// </summary>
		BRIRERELKeysCount
	}
	// C# allows a semicolon after a type's closing brace, and it declares nothing.
	;
}
