/*
 * LAB event ids.
 */
namespace Module.LAB
{
    /// <summary>
    /// Numbered 1 to 19 with no gaps; 0 has no name. Event_StateReady 1 and Event_StatePlay 2 match
    /// the same names in SPEventID.
    /// </summary>
    public enum LABEventID
    {
        Event_StateReady = 1,
        Event_StatePlay = 2,
        Event_OpenBlock = 3,
        Event_UpdateScratch = 4,
        Event_DeleteScratch = 5,
        Event_UploadScratch = 6,
        Event_UploadScratchWithProject = 7,
        Event_DidUploadedScratch = 8,
        Event_InstallSkill = 9,
        Event_UninstallSkill = 10,
        Event_InBackground = 11,
        Event_UICloseLab = 12,
        Event_UIOpenCodePage = 13,
        Event_UIOpenSimulatorPage = 14,
        Event_UICloseCodePage = 15,
        Event_UICloseSimulatorPage = 16,
        /// <summary>
        /// These three drop the Event_ prefix but continue the same numbering.
        /// </summary>
        ModuleFPVExpand = 17,
        ModuleWebPageExpand = 18,
        EnterProgramList = 19
    }
}
