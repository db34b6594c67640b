/*
 * Defines the numeric codes for debug modules, app lifecycle states, frontend messages, message
 * types and a set of recording and playback test IDs. Most enum members carry explicit values. In
 * the message-type enum, members without a value count up from the last explicit base of their
 * block.
 */
using UnityEngine;

namespace BRIREREL
{
    public enum BRIRERELDebugModule
    {
        HwDebug = 1,
        SwDebug = 2,
        SwIntegrateDebug = 3,
        Custom = 100,

    };
    public enum BRIRERELAppState
    {
        EnterForeground = 1,     //app进入前台
        EnterBackground = 2,     //app进入后台
        TerminateBackground = 3, //app杀死后台
    }

    public enum BRIRERELFrontendMsg
    {
        ConnectController = 1,       //app连接controller
        DisconnctController = 2,     //app连接断开
        FrontendCrash = 3,      //app奔溃
        OnlineVersionCheck = 4,    //app检查是否有新版本
        EnvSwitch = 5, //app切换到正式环境或非正式环境
        ConnectCapability = 6,       //app连接capbility
        DisconnectCpability = 7, //app断开capbility
        CapabilityCrash = 8,
    }

    public enum BRIRERELFrontMsgType
    {
        /// <summary>
        /// Members without an initializer count up from the previous member, so kConnect is 0x0506,
        /// kAppState 0x0507 and kFrontendMsg 0x0508.
        /// </summary>
        kBaseOffset = 0x0505, //Base_Message_Offset,
        kConnect,
        kAppState,//BRIRERELAppState
        kFrontendMsg,//BRIRERELFrontendMsg

        /// <summary>
        /// Each statistics group starts on its own base and its Max and Distribute members follow
        /// it; for example kMainLoopMax is 0x0526 and kMainLoopDistribute 0x0527.
        /// </summary>
        kMainLoopStatic = 0x0525,//Time Structure
        kMainLoopMax,
        kMainLoopDistribute,

        kExecLoopStatic = 0x0530,
        kExecLoopMax,
        kExecLoopDistribute,

        kNetworkStatic = 0x0535,
        kNetworkMax,
        kNetworkDistribute,

        kRPCCallbackStatic = 0x0540,
        kRPCCallbackMax,
        kRPCCallbackDistribute,

        kMainLoopExecLoopDelayStatic = 0x0545,
        kMainLoopExecLoopDelayMax,
        kMainLoopExecLoopDelayDistribute,

        kMainLoopNetworkDelayStatic = 0x0550,
        kMainLoopNetworkDelayMax,
        kMainLoopNetworkDelayDistribute,

        kPowerStatic = 0x0555,

        kDowngradeEvent=0x0556,//BRIRERELDowngradeEvent

        kOnlineVersionCheckMsg = 0x0557,

        kEnvSwitch = 0x0558,//buffer

        kInitComplete=0x0559,//statistics_message_t

        /// <summary>
        /// Set explicitly; counting on from kInitComplete would have given 0x055A instead.
        /// </summary>
        kEnvSwitchV2 = 0x0560,

    };

    /// <summary>
    /// The IDs are public static fields rather than constants, so any code can reassign them at run
    /// time.
    /// </summary>
    public sealed class BRIRERELCommonTestID
    {
        public static long StartRecordSound = 0;
        public static long StopRecordSound = 1;
        public static long PlayRecordSound = 2;
        public static long StartRecordVideo = 3;
        public static long StopRecordVideo = 4;
        public static long PlayRecordVideo = 5;
    }
}
