/*
 * Single-player event ids.
 */
namespace Module.SinglePlayer
{
    /// <summary>
    /// Numbered 1 to 23 without gaps, with hex and decimal literals mixed; 0 has no name, so
    /// default(SPEventID) names no event.
    /// </summary>
    public enum SPEventID
    {
        /// <summary>
        /// Event_StateReady 1 and Event_StatePlay 2 share both name and number with LABEventID; the
        /// other ids differ.
        /// </summary>
        Event_StateReady = 1,
        Event_StatePlay = 0x2,
        //运行时ui更新控制信息
        Event_UIControl = 0x3,
        //运行时ui更新视野扩展信息
        Event_UIVisionDistance = 0x4,
        //ui结束播放
        Event_UIEnd = 5,
        //机器人复活
        Event_RobotRevied = 6,
        //机器人技能更新
        Event_RobotUpdateCustomSkill = 7,
        //追踪目标丢失
        Event_RobotPickUpTrackingTargetFaile = 8,
        //血量条开闭
        Event_BloodEnable = 0x9,
        //辅助驾驶模式
        Event_AssistedDrivingEnable = 10,
        //自动跟随模式更新状态
        Event_RobotAutoFollowStateChange = 11,
        //受到buff
        Event_RobotBuff = 12,
        // 关闭自动跟随模式
        Event_CloseAutoFollow = 13,
        // UI请求启用辅助驾驶
        Event_UI2RobotCameraMode = 14,
        // 电竞模式UI请求驱动技能
        Event_UI2RobotCustomSkill = 15,
        // 电竞模式UI请求驱动视野拉远拉近
        Event_UI2RobotCameraDigitalZoom = 16,
        // 电竞模式UI请求保险
        Event_UI2ManualSafety = 17,
        // 电竞模式UI自动跟随
        Event_UI2AutoFollow = 18,
        // 电竞模式UI请求暂停游戏
        Event_UI2Pause = 19,
        // 电竞模式 发射技能
        Event_StartCustomSkillReturn = 20,
        // 电竞模式 停止技能
        Event_UIStopCustomSkill = 21,
        // 电竞模式 技能状态
        Event_CustomSkillState = 22,
        /// <summary>
        /// The last member, 23, so the next id is 24.
        /// </summary>
        Event_UI2RobotControlClaw = 23
    }
}
