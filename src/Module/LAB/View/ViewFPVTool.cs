using COMMON;

namespace Module.LAB.View
{
    /// <summary>
    /// FPV tool: the robot's video. While it is open the lab's FPV panel is expanded. Opened from the
    /// lab it has a back control; the reticle calibration panel shows it in its own node without
    /// one and closes it itself.
    /// </summary>
    public class ViewFPVTool : UI.UIView
    {
        void Awake()
        {
            // The reticle calibration panel sends the open type right after opening this view.
            EventMachine.Register(CommonEventID.Event_UIFPVTools_Type, OnOpenType);
        }

        void OnEnable()
        {
            EventMachine.SendEvent(LABEventID.ModuleFPVExpand, true);
        }

        void OnDisable()
        {
            EventMachine.SendEvent(LABEventID.ModuleFPVExpand, false);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIFPVTools_Type, OnOpenType);
        }

        private void OnOpenType(params object[] args)
        {
            transform.Find("BackButton").gameObject.SetActive((OpenFPVToolType)args[0] == OpenFPVToolType.EOther);
        }

        public void OnBackButtonClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_FPVTool);
        }
    }
}
