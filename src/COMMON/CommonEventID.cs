/*
 * Numbers event ids in blocks by thousands. Low ids, 0 to 53, cover robot, game pad and general
 * app events. Logic events start at 1000, UI views at 2000, and effects plus other app-wide events
 * at 3000. Each higher block opens with a bare base id (Event_Logic, Event_UI, Event_Effect), and
 * its members count up by one from it. New ids keep their meaning only if they go inside the right
 * block's free range.
 */
namespace COMMON {
    public enum CommonEventID {
        Event_Common = 0,
        Event_Robot = 1,
        Event_GetRobotVideo = 2,
        Event_SetRobotCameraMode = 3,
        Event_RobotBeHited = 4,
        Event_RobotFire = 5,
        Event_RobotIsConnect = 6,
        Event_GamePadIsConnect = 7,
        Event_GetRobotIsConnect = 8,
        Event_SignalQuality = 9,
        Event_RobotCameraDigitalZoom = 10,
        Event_RobotInfraredRay = 11,
        Event_RobotTrackingAutoLock = 12,
        Event_RobotDigitalZoomFator = 13,
        Event_RobotInfraredRayHited = 14,
        Event_RobotInterference = 15,
        Event_RobotCustomSkill = 16,
        Event_RobotTrackingRect = 17,
        Event_RobotLaserPosition = 18,
        Event_RobotTakePhoto = 19,
        Event_RobotVoice = 20,
        Event_RobotRecordVideo = 21,
        Event_RecordVideoTimeUpdate = 22,
        Event_FetchThumbnailSuceed = 23,
        Event_RobotClawConnect = 24,
        Event_RobotDeviceCfg = 25,
        Event_RobotInfraredRaySkillCD = 26,
        Event_RobotOverheatCoolDown = 27,
        Event_RobotHPChange = 28,
        Event_RobotCatchMarker = 29,
        Event_RobotSDCardExist = 30,
        Event_RobotSDCardHasError = 31,
        Event_RobotSDCardAvailablePhotoCount = 32,
        Event_RobotSDCardAvailableRecordingTimeInSeconds = 33,
        Event_RobotLockControl = 34,
        Event_RobotEnterFPV = 35,
        Event_RobotLockHP = 36,
        Event_RobotLockGun = 37,

        /// <summary>
        /// Game pad button ids continue the low block at 38 rather than opening a block of their
        /// own.
        /// </summary>
        Event_GamePadMouseLeftButton = 38,
        Event_GamePadMouseRightButton = 39,
        Event_GamePadC1 = 40,
        Event_GamePadC2 = 41,
        Event_GamePadFire = 42,
        Event_GamePadFn = 43,

        Event_MessageCenterBlackList = 44,

        Event_ResetTutorial = 45,
        Event_PrivicayRequest = 46,
        Event_CheckHasQuestionnaire = 47,
        Event_TryShowQuestionnairePanel = 48,
        Event_CheckFunctionVersionIsVaild = 49,
        Event_PlayRecordAudio = 50,

        Event_StartRecordAudio = 51,
        Event_StopRecordAudio = 52,
        Event_RecordAudio_OpenMsgPanel = 53,

        /// <summary>
        /// Logic ids 1001 to 1013 follow this base, so the next free logic id is 1014, far below
        /// the UI base at 2000.
        /// </summary>
        Event_Logic = 1000,
        Event_Logic_LoginSucess = 1001,
        Event_Logic_Logout = 1002,
        Event_Logic_TokenInvalid = 1003,
        Event_Logic_Guidance = 1004,
        Event_Logic_EnterGuidance = 1005,
        Event_Logic_FirmwareUpgrade = 1006,
        Event_Logic_VersionComparison = 1007,
        Event_Logic_VersionComparisonInfoShow = 1008,
        Event_Logic_EnterFirmwareUpgrade = 1009,
        Event_Logic_EnterMenu = 1010,
        Event_Logic_EnterModule = 1011,
        Event_Logic_WebViewHide = 1012,
        Event_Logic_StateEnter = 1013,
        
        /// <summary>
        /// UI ids 2001 to 2013 follow this base with no gaps, so a new UI id would take 2014.
        /// </summary>
        Event_UI = 2000,
        Event_UIView_Open = 2001,
        Event_UIView_Close = 2002,
        Event_UIView_Loading = 2003,
        Event_UIView_InfoShow = 2004,
        Event_UIView_Toast = 2005,
        Event_UIView_Watting = 2006,
        Event_UIView_Drawrect = 2007,
        Event_UIView_Pointrect = 2008,
        Event_UIFPVTools_Type = 2009,
        Event_UIView_MarkerDebugrect = 2010, //  用来透传Marker识别矩阵
        Event_UIView_DrawMarkerRect = 2011, //  用来设置是否要更新数据
        Event_UIView_DrawRectFinish = 2012, //  准心绘制完成

        /// <summary>
        /// This device upgrade notice sits in the UI block, after the reticle drawing ids, not in
        /// the logic block with the firmware upgrade ids.
        /// </summary>
        Event_UIView_DeviceRequestUpgrade = 2013, //  收到设备升级通知
        
        /// <summary>
        /// Ids from 3002 on lack the Effect prefix but still count up from this base, through 3012.
        /// Two of them use an EventID_ prefix instead of Event_.
        /// </summary>
        Event_Effect = 3000,
        Event_Effect_FPVFnuzzy = 3001,
        EventID_InBackground = 3002,
        EventID_WifiSSIDChange = 3003,

        Event_ModuleTutorial = 3004,

        Event_Guidance = 3005,

        Event_ReticleTypeChange = 3006,

        Event_GuidanceStep = 3007,

        Event_NeedDeviceAction = 3008,
        
        Event_Exception = 3009,

        Event_Analytic = 3010,

        Event_AnalyticEventWithDict = 3011,

        Event_AnalyticEventBeginOrEnd = 3012,
    }
}
