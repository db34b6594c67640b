namespace Module.Battle.System
{
    /// <summary>
    /// The stages of a match the judge announces to every player (EventID_JudgeStateChange).
    /// </summary>
    public static class JudgeStage
    {
        // 比赛信息已下发
        public const int BattleInfoInjected = 1;
        // 比赛开始, 机器人进入比赛
        public const int BattleStart = 2;
        // 比赛进行, 解除控制锁定
        public const int AdjustBattle = 3;
        // 比赛中断(暂停/结束), 锁定控制
        public const int GermBreak = 4;
    }
}
