/*
 * Shows the firmware upgrade's progress by listening to the upgrade system's events and writing
 * each event's first argument into a named child Text: State, DeviceVersion, Version, Tips or
 * Progress. Awake registers the handlers, Start then asks for the current state, and OnDestroy
 * removes the same handler pairs. The buttons only send argument-less click events, and the
 * upgrade system decides what they do.
 */
using UnityEngine;
using UnityEngine.UI;

using COMMON;
using UI;

namespace Module.FirmwareUpgrade.View
{
    /// <summary>
    /// Placeholder of the firmware upgrade page: shows the robot's version, the upgrade's state text
    /// and the version, progress and tips that go with it, and hands its buttons to the upgrade system.
    /// </summary>
    public class ViewFirmwareUpgrade : UIView
    {
        void Awake()
        {
            // Handlers are registered in Awake, before Start sends its request, so whatever is
            // sent back can already reach them.
            EventMachine.Register(FUEventID.Event_UIChangeState, OnChangeState);
            EventMachine.Register(FUEventID.Event_ReceiveDeviceCfg, OnDeviceVersion);
            EventMachine.Register(FUEventID.Event_UILastVersionInfo, OnVersionInfo);
            // Three events share OnVersionInfo and write the same Version text, so the one sent
            // last is what shows.
            EventMachine.Register(FUEventID.Event_UIUpdateWaitDownInfo, OnVersionInfo);
            EventMachine.Register(FUEventID.Event_UIUpdateWaitInstallInfo, OnVersionInfo);
            EventMachine.Register(FUEventID.Event_UIUpdateWaitDownTips, OnTips);
            // Download, upload and upgrade progress share one Progress text, so it shows whichever
            // phase reported last.
            EventMachine.Register(FUEventID.Event_DownlaodProgress, OnProgress);
            EventMachine.Register(FUEventID.Event_UploadProgress, OnProgress);
            EventMachine.Register(FUEventID.Event_UpgradeProgress, OnProgress);
        }

        void Start()
        {
            // Asks the upgrade system for its current state, so a page opened partway through an
            // upgrade still gets filled.
            EventMachine.SendEvent(FUEventID.Event_GetCurrentState);
        }

        void OnDestroy()
        {
            // Each Unregister must pass the same event and handler pair that Awake registered.
            EventMachine.Unregister(FUEventID.Event_UIChangeState, OnChangeState);
            EventMachine.Unregister(FUEventID.Event_ReceiveDeviceCfg, OnDeviceVersion);
            EventMachine.Unregister(FUEventID.Event_UILastVersionInfo, OnVersionInfo);
            EventMachine.Unregister(FUEventID.Event_UIUpdateWaitDownInfo, OnVersionInfo);
            EventMachine.Unregister(FUEventID.Event_UIUpdateWaitInstallInfo, OnVersionInfo);
            EventMachine.Unregister(FUEventID.Event_UIUpdateWaitDownTips, OnTips);
            EventMachine.Unregister(FUEventID.Event_DownlaodProgress, OnProgress);
            EventMachine.Unregister(FUEventID.Event_UploadProgress, OnProgress);
            EventMachine.Unregister(FUEventID.Event_UpgradeProgress, OnProgress);
        }

        void OnChangeState(params object[] args)
        {
            // The state argument's text is lowercased to build the language key. For example, a
            // state printing as "Downloading" looks up "firmware_upgrade_state_downloading". The
            // tip is cleared so an old tip does not stay next to a new state.
            transform.Find("State").GetComponent<Text>().text = Languages.GetTextByKey("firmware_upgrade_state_" + args[0].ToString().ToLower());
            transform.Find("Tips").GetComponent<Text>().text = "";
        }

        void OnDeviceVersion(params object[] args)
        {
            // args[0] must be a string, because the cast throws for any other type.
            transform.Find("DeviceVersion").GetComponent<Text>().text = (string)args[0];
        }

        void OnVersionInfo(params object[] args)
        {
            transform.Find("Version").GetComponent<Text>().text = (string)args[0];
        }

        void OnTips(params object[] args)
        {
            // The tip argument is a language key, not the text shown.
            transform.Find("Tips").GetComponent<Text>().text = Languages.GetTextByKey((string)args[0]);
        }

        void OnProgress(params object[] args)
        {
            // args[0] is concatenated as it is, with no rounding, so 42 shows "42%".
            transform.Find("Progress").GetComponent<Text>().text = args[0] + "%";
        }

        public void OnClickDown()
        {
            // These three button handlers send no argument.
            EventMachine.SendEvent(FUEventID.Event_UIClickDown);
        }

        public void OnClickUpdate()
        {
            EventMachine.SendEvent(FUEventID.Event_UIClickUpdate);
        }

        public void OnClickExit()
        {
            EventMachine.SendEvent(FUEventID.Event_UI2Exit);
        }
    }
}
