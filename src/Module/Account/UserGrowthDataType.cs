namespace Module.Account
{
    /// <summary>
    /// Values are explicit from 0 to 5, so reordering the growth statistics keeps each number
    /// unchanged.
    /// </summary>
    public enum UserGrowthDataType
    {
        /// <summary>
        /// 驾驶里程
        /// </summary>
        DrivingMileage = 0,
        /// <summary>
        /// 驾驶时长
        /// </summary>
        DrivingDuration = 1,
        /// <summary>
        /// 编写代码行数
        /// </summary>
        WriteCodeLineNumber = 2,
        /// <summary>
        /// 编写代码时长
        /// </summary>
        CodeDuration = 3,
        /// <summary>
        /// 挑战目标射击妙计数
        /// </summary>
        ChallengeTargetPracticeScore = 4,
        /// <summary>
        /// 武道之路通关关数
        /// </summary>
        MasterRoadCompleteLevel = 5
    }
}
