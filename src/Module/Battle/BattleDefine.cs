namespace Module.Battle
{
    /// <summary>
    /// 阵型
    /// </summary>
    public enum ETeamType
    {
        //无
        ENone = -1000,
        //裁判
        EJudge = -1,
        // 蓝色方
        EBlue = 0,
        // 红色方
        ERed = 1
    }

    // 战斗事件
    public enum BattleEventID
    {
        /// <summary>
        /// The UI2 requests take 0 to 16, and the other events continue without gaps up to 51.
        /// </summary>
        EventID_UI2CreateRoom = 0,
        EventID_UI2EnterRoom = 1,
        EventID_UI2EnterLobby = 2,
        EventID_UI2EnterBattle = 3,
        EventID_UI2RoomChangeTeam = 4,
        EventID_UI2RoomReady = 5,
        EventID_UI2ReturnToRoom = 6,
        EventID_UI2BackToMenu = 7,
        // ui操作控制消息
        EventID_UI2Control = 8,
        // ui使用技能
        EventID_UI2RobotCustomSkill = 9,
        // ui打开关闭红外线
        EventID_UI2RobotInfraredRay = 10,
        // ui启用关闭数字变焦
        EventID_UI2RobotCameraDigitalZoom = 11,
        // ui启用自动准心
        EventID_UI2RobotAutoAimed = 12,
        // ui暂停/继续游戏
        EventID_UI2Pause = 13,
        // ui启动配置
        EventID_UIConfigurationDone = 14,
        // ui还原默认配置
        EventID_UIConfigurationRestore = 15,
        // ui清理裁判机数据
        EventID_UI2ClearJudgeData = 16,
        //进入房间
        EventID_EnterRoom = 17,
        //进入大厅
        EventID_EnterLobby = 18,
        //进入战场
        EventID_EnterBattle = 19,
        //断开连接
        EventID_Disconnect = 20,
        //添加房间失败
        EventID_AddRoomFailed = 21,
        //返回房间
        EventID_ReturnToRoom = 22,
        //更新房间信息
        EventID_UpdateRoomInfo = 23,
        //更新房间玩家
        EventID_UpdateLobbyPlayer = 24,
        //房间玩家离开，销毁
        EventID_DestroyLobbyPlayer = 25,
        //房间所有玩家准备完毕
        EventID_RoomAllReady = 26,
        //开始房间进行倒计时
        EventID_StartRoomCountdown = 27,
        //房间玩家准备成功
        EventID_RoomReadySuccess = 28,
        //房间收到其他玩家准备成功
        EventID_RPCRoomReadySuccess = 29,
        //销毁战场玩家
        EventID_DestroyBattlePlayer = 30,
        //更新战场时间
        EventID_BattleTimeChange = 31,
        //战斗结束
        EventID_BattleEnd = 32,
        //同步机器人配置
        EventID_SycnRobotInfo = 33,
        //机器人受到伤害
        EventID_RobotDamageDone = 34,
        //机器人击中别的机器人
        EventID_RobotAttackSuccess = 35,
        // 摧毁目标机器人
        EventID_RobotKillSuccess = 36,
        // 受buff
        EventID_RobotBuff = 37,
        // 同步机器人配置
        EventID_RobotSyncConfiguration = 38,
        // 同步机器人战斗积分
        EventID_RobotSyncBattleInfo = 39,
        // 同步机器人状态
        EventID_JudgeStateChange = 40,
        // rpc同步机器人状态
        EventID_SycnRobotStateInfo = 41,
        // 展开视野
        EventID_FPVPanelExpand = 42,
        /// <summary>
        /// This shares the expand group with 42. The explicit value stays 43 wherever the member
        /// sits.
        /// </summary>
        EventID_FPVPanelExpandUI = 43,
        // 动画某一阶段播放完成
        EventID_StartAnimEnd = 44,
        // ------------------随机技能开始-----------------------
        // 触发随机技能
        EventID_SendRandomSkill = 45,
        // 随机技能展示ui
        EventID_SendRandomSkillUI = 46,
        // 随机技能cdui
        EventID_RandomSKillCDUI = 47,
        // ui获取随机技能
        EventID_GetRandomSkillUI = 48,
        // marker显示隐藏
        EventID_MarkerEnable = 49,
        // ------------------随机技能结束-----------------------

        // ------------------弹幕事件开始-----------------------
        // 向服务器发送弹幕
        EventID_UI2PublicScreenInfo  = 50,
        // 收到服务器弹幕
        EventID_PublicScreenInfo = 51
        // ------------------弹幕事件结束-----------------------
    }

    public enum BattleParamEventID
    {
        UI2SyncBattleParamData = 0,
        SyncBattleParamData = 1
    }

    public enum BattlePublicScreenInfoType
    {
        /// <summary>
        /// The Get and Hit entries keep the same A to D order, so each Hit value is its Get value
        /// plus 4. For example, SkillCHit is 2 + 4, which is 6.
        /// </summary>
        GetSkillA = 0,
        GetSkillB = 1,
        GetSkillC = 2,
        GetSkillD = 3,
        /// <summary>
        /// The last of the types that name one player: types up to it carry one player, the
        /// later ones two.
        /// </summary>
        ArtificeDead = GetSkillD,
        SkillAHit = 4,
        SkillBHit = 5,
        SkillCHit = 6,
        SkillDHit = 7,
        Surpass = 8,
        Kill = 9,
        StrongHoldTake = 10
    }

    // 队伍事件
    public enum BattleTeamEventID
    {
        // 捡到旗子
        EventID_CatchStrongholdMarker = 0,
        // 占领据点
        EventID_HoldStronghold = 1,
        // sdk占领据点返回
        EventID_HoldStrongholdResult = 2,
        // 打dead机器人
        EventID_KillSuccess = 3,
        // 机器人复活
        EventID_RobotRevive = 4,
        // 初始化据点
        EventID_InitStrongholdStatus = 5,
        //机器人死亡
        EventID_RobotDead = 6,
        // Player退出房间
        EventID_PlayerExitRoom = 7,
        //ui切换射击模式
        EventID_UI2ChangeGunTyp = 8,
        //ui切换游戏时间
        EventID_UI2ChangeGameTime = 9,
        //ui切换血量
        EventID_UI2ChangeMaxHp = 10,
        //ui切换速度
        EventID_UI2ChangeSpeed = 11,
        //ui切换是否有复活
        EventID_UI2ChangeReviveEnable = 12,
        //ui切换据点
        EventID_UI2ChangeStronghold = 13,
        //ui房间切换红蓝方
        EventID_UI2RoomChangeIndex = 14,
        //ui房间请求切换红蓝方
        EventID_UI2RoomRequestChangeIndex = 15,
        //房间切换红蓝方结果
        EventID_RoomRequestChangeIndexResult = 16,
        //请求房主切换红蓝方
        EventID_RequestHostJudgeChangeIndex = 17,
        //更新玩家列表
        EventID_UpdateLobbyPlayerInfo = 18,
        //更新裁判机列表
        EventID_UpdateLobbyJudgeInfo = 19,
        //更新tips信息
        EventID_UpdateTips = 20,
        /// <summary>
        /// This continues the explicit run after EventID_UpdateTips. Later members keep their own
        /// explicit numbers.
        /// </summary>
        EventID_UpdateScore = 21,
        //获取据点Id
        EventID_GetStrongholdMarker = 22,
        // 无敌cd
        EventID_InvincibleCD = 23,
        // 被击受损cd
        EventID_BadInjuredCD = 24,
        // 裁判机请求后台修改积分
        EventID_JudgeScore = 25,
        // 裁判机请求开始比赛
        EventID_JudgePlay = 26,
        // UI开始比赛
        EventID_UI2JudgePlay = 27,
    }

    /// <summary>
    /// 玩家类型
    /// </summary>
    public enum PlayerStateInBattle
    {
        //正常
        ENormal = 0,
        //死亡
        EDead = 1,
        //受伤
        BadInjured = 2,
    }

    /// <summary>
    /// 据点编号
    /// </summary>
    public enum EMarkerId
    {
        /// <summary>
        /// Declaration order does not follow value order. Enum.GetValues sorts by value and yields
        /// Reviver (8), 1, 2, A to D, then RandSkill (47). No marker uses 0.
        /// </summary>
        EMarkerId_A = 20,
        EMarkerId_B = 21,
        EMarkerId_C = 22,
        EMarkerId_D = 23,
        EMarkerId_1 = 11,
        EMarkerId_2 = 12,
        //复活点
        EMarkerId_Reviver = 8,
        //技能点
        EMarkerId_RandSkill = 47,
    }
}
