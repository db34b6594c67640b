/*
 * Event ids for the arena and race battle modes, each numbered from 0 with no gaps. The two enums
 * share names, but the same name can carry a different number: EventID_ShowFinalRankUI is 11 in
 * the arena and 6 in the race.
 */
namespace Module.Battle.System
{
    public enum BattleArenaEventID
    {
        EventID_SetRoomInfo = 0,
        EventID_UpdateRoomUI = 1,
        EventID_SomeOneEnterRoom = 2,
        EventID_InitTimeUI = 3,
        EventID_InitArmorUI = 4,
        EventID_RobotDead = 5,
        EventID_BadInjuredCD = 6,
        EventID_RobotRevive = 7,
        EventID_UpdateRank = 8,
        EventID_UpdateRankUI = 9,
        EventID_KillSuccess = 10,
        EventID_ShowFinalRankUI = 11
    }

    public enum BattleRaceEventID
    {
        EventID_SetRoomInfo = 0,
        EventID_UpdateRoomUI = 1,
        EventID_GetChekcPointUI = 2,
        EventID_GetWrongChekcPointUI = 3,
        EventID_ShowLapNumUI = 4,
        EventID_FinalCountDown = 5,
        EventID_ShowFinalRankUI = 6,
        EventID_InitCheckPointUI = 7,
        EventID_InitLapNumUI = 8,
        EventID_InitRealTimeRankUI = 9,
        EventID_UpdateRealTimeRankUI = 10,
        /// <summary>
        /// EventID_SomeOneEnterRoom is 11 here but 2 in BattleArenaEventID.
        /// </summary>
        EventID_SomeOneEnterRoom = 11
    }
}
