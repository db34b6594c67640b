/*
 * Turns control-domain page messages into VirtualControlEvent events. The message path picks the
 * event. Two events are raised per message: the specific one carrying the message, and All
 * carrying both the chosen event and the message. Listeners can therefore take one kind of event
 * or every kind.
 */
using COMMON;
using BRIREREL;
using UnityEngine;
using Base.CONTROL;
using Base.TOOL;

namespace Virtual
{
    public class VisualControlAbstraction : VirtualMessageAbstraction
    {
        /// <summary>
        /// Control messages leave nothing running, so there is nothing to stop.
        /// </summary>
        public override void Stop(params object[] args)
        {
        }
        
        public override void OnReceivedMessage(VirtualWebMessage msg)
        {
            // Starting at Start means any path not listed below, such as an unknown one, is raised
            // as Start.
            var control = VirtualControlEvent.Start;
            switch (msg.Path)
            {
                case "start":
                    control = VirtualControlEvent.Start;
                    break;
                case "complete":
                    control = VirtualControlEvent.Complete;
                    break;
                case "stop":
                    control = VirtualControlEvent.Stop;
                    break;
                case "save":
                    control = VirtualControlEvent.Save;
                    break;
                case "python":
                    control = VirtualControlEvent.PythonCode;
                    break;
                case "runBlock":
                    control = VirtualControlEvent.RunBlock;
                    break;
                case "goMenu":
                    control = VirtualControlEvent.GoProgramListMenu;
                    break;
                case "bookBattery":
                    control = VirtualControlEvent.StartPushBatteryPercent;
                    break;
                case "closeBattery":
                    control = VirtualControlEvent.StopPushBatteryPercent;
                    break;
                case "bookWifiSignal":
                    control = VirtualControlEvent.StartPushWifiQuality;
                    break;
                case "closeWifiSignal":
                    control = VirtualControlEvent.StopPushWifiQuality;
                    break;
                case "bookCarStatus":
                    control = VirtualControlEvent.StartPushScratchState;
                    break;
                case "closeCarStatus":
                    control = VirtualControlEvent.StopPushScratchState;
                    break;
                case "bookConnectStatus":
                    control = VirtualControlEvent.StartPushConnectionStatus;
                    break;
                case "closeConnectionStatus":
                    control = VirtualControlEvent.StopPushConnectionStatus;
                    break; 
                case "toggleWebPageFullScreen":
                    control = VirtualControlEvent.toggleWebPageFullScreen;
                    break; 
                case "connectCar":
                    control = VirtualControlEvent.GoConnectCar;
                    break; 
                case "playAudio":
                    control = VirtualControlEvent.PlayAudio;
                    break;
                case "goHome":
                    control = VirtualControlEvent.GoHome;
                    break;
                case "loginExpired":
                    control = VirtualControlEvent.loginExpired;
                    break;
                case "goProgramEditPage":
                    control = VirtualControlEvent.GoProgramEditPage;
                    break;
                case "goGuideMenu":
                    control = VirtualControlEvent.GoGuideMenu;
                    break;
            }
            // Listeners of a single event receive only the message.
            EventMachine.SendEvent(control, msg);
            // All receives the chosen event first, so one listener can tell the kinds apart.
            EventMachine.SendEvent(VirtualControlEvent.All, control, msg);
        }
    }
}
