/*
 * Enums for controller kind, FPV tool entry, prompt style, reticle shape, skill slot, statistic
 * step and toast choices. Each member has an explicit number, so reordering the lines leaves
 * stored or sent values unchanged.
 */
namespace COMMON
{
    /// <summary>
    ///     控制器类型
    /// </summary>
    public enum ControllerType
    {
        CT_Touchscreen = 0,
        CT_BluetoothJoystick = 1,
        CT_MouseKeyboard = 2,
        CT_GamepPad = 3,
    }

    /// <summary>
    ///     打开FPV工具的方式
    /// </summary>
    public enum OpenFPVToolType
    {
        EReticleSettingView = 0,
        EOther = 1,
    }

    /// <summary>
    ///     提示类型
    /// </summary>
    public enum PromptType
    {
        Normal = 0,
        Select = 1,
        MultiSelect = 2,
    }

    /// <summary>
    ///     准心类型
    /// </summary>
    public enum ReticleType
    {
        RT_Round = 0,
        RT_Cross = 1,
    }

    /// <summary>
    ///     技能类型
    /// </summary>
    public enum SkillType
    {
        /// <summary>
        /// Zero is this enum's default, so an unset field reads as no skill. This type is separate
        /// from Base.CONTROL.SkillType, whose values 1 to 4 carry other names, so a cast between
        /// them keeps only the number.
        /// </summary>
        SkillTypeNone = 0,
        SkillTypeA = 1,
        SkillTypeB = 2,
        SkillTypeC = 3,
        SkillTypeD = 4,
    }

    /// <summary>
    ///     统计类型
    /// </summary>
    public enum StatisticType
    {
        GuidanceStep = 0,
        EnterSinglePlayer = 1,
        SinglePlayerNotConnected = 2,
        SinglePlayerConnected = 3,
        SingleMoveAndControl = 4,
        SingleShootInfrared = 5,
        SingleShootWaterGun = 6,
        SingleTracking = 7,
        SingleCustomSkill = 8,
        SingleChallengeShootGuide = 9,
        SingleChallengeRaceGuide = 10,
        BattleRaceGuide = 11,
        BattleArenaGuide = 12,
        BattleTeamGuide = 13,
        GamePadConnect = 14,
        EnterBattle = 15,
        EnterLab = 16,
        EnterMenuPatch = 17,
        PrivacyRequest = 18,
        ResetNoviceGuide = 19,
        ResetNoviceProgram = 20,
        AudioRecordLongPressGuide = 21,
        /// <summary>
        /// Values run from 0 with no gaps, so a new entry at 23 keeps every existing number.
        /// </summary>
        AudioRecordClickGuide = 22,
    }

    /// <summary>
    ///     通知事件
    /// </summary>
    public enum ToastEvent
    {
        ClearResidentToast = 0,
        HideResidentToast = 1,
    }

    /// <summary>
    ///     通知图标类型
    /// </summary>
    public enum ToastIconType
    {
        /// <summary>
        /// None takes 0, so a default value of this enum is None.
        /// </summary>
        None = 0,
        Sucess = 1,
        Warning = 2,
        Error = 3,
    }

    /// <summary>
    ///     通知样式
    /// </summary>
    public enum ToastSheme
    {
        /// <summary>
        /// Names match ToastIconType but numbers do not: casting ToastIconType.Warning (2) to this
        /// enum gives Error (2).
        /// </summary>
        Sucess = 0,
        Warning = 1,
        Error = 2,
        Normal = 3,
    }
}
