/*
 * Defines the base for domain handlers, a path-drawing handler and the bridge that routes page
 * messages to handlers by domain. Each handler registers its Stop for VirtualControlEvent.Stop
 * when constructed, so a Stop event reaches every live handler. OnDestroyAbstraction removes that
 * registration. The bridge builds the five handlers, hands them the controller and web view, and
 * calls OnDestroyAbstraction on each in Destroy.
 */
using COMMON;
using BRIREREL;
using UnityEngine;
using System;
using Base.CONTROL;
using Base.AppService;
using Base.TOOL;

namespace Virtual
{
    public class VirtualMessageAbstraction
    {
        /// <summary>
        /// Set by the bridge after construction. Handlers use it to send commands and check the
        /// connection.
        /// </summary>
        public IControl mControl { get; set; }
        public WebViewObject webView { get; set; }

        public VirtualMessageAbstraction()
        {
            // Registration happens in the constructor, so a handler listens for Stop as soon as it
            // exists. Overrides of OnDestroyAbstraction must call the base, as the gimbal handler
            // does, or the registration stays.
            EventMachine.Register(VirtualControlEvent.Stop, Stop);
        }

        public virtual void OnDestroyAbstraction()
        {
            EventMachine.Unregister(VirtualControlEvent.Stop, Stop);
        }

        public virtual void OnReceivedMessage(VirtualWebMessage msg)
        {
        }

        public virtual void Stop(params object[] args)
        {
        }
    }

    /// <summary>
    /// Draws the virtual robot's path. It acts only when the controller's type is exactly
    /// UnRealController, so a subclass is ignored too. Stop ends any drawing.
    /// </summary>
    public class VisualToolsAbstraction : VirtualMessageAbstraction
    {
        public override void Stop(params object[] args)
        {
            if (mControl.GetType() != typeof(UnRealController))
            {
                return;
            }
            VirtualRobot robot = ((UnRealController)mControl).GetVirtualRobot();
            U3DSingleton<PathDrawer>.Instance.StopDrawPath(robot.transform);
        }        
        
        public override void OnReceivedMessage(VirtualWebMessage msg)
        {
            if (mControl.GetType() != typeof(UnRealController))
            {
                return;
            }
            VirtualRobot robot = ((UnRealController)mControl).GetVirtualRobot();
            switch(msg.Path)
            {
                case "startDraw":
                    U3DSingleton<PathDrawer>.Instance.StartDrawPath(robot.transform);
                    break;
                case "stopDraw":
                    U3DSingleton<PathDrawer>.Instance.StopDrawPath(robot.transform);
                    break;
                case "setDrawColor":
                    // Parses "#RRGGBB" into 0..1 channels. For example, "#FF8000" gives r 1, g
                    // about 0.502 and b 0. A colour without "#" is drawn black.
                    string colorStr = msg.Args["color"];
                    float r =0, g = 0, b = 0;
                    if(colorStr.StartsWith("#")){
                    	r = Convert.ToByte("0x" + colorStr.Substring(1, 2), 16) / 255f;
						g = Convert.ToByte("0x" + colorStr.Substring(3, 2), 16) / 255f;
						b = Convert.ToByte("0x" + colorStr.Substring(5, 2), 16) / 255f;
                    }
                    U3DSingleton<PathDrawer>.Instance.SetColorRGB(robot.transform, r, g, b);
                    break;
            }
        }
    }

    /// <summary>
    /// Hands each page message with a domain to the handler of that domain: control, event,
    /// gimbal, judge or tools. The handlers are made with the bridge, drive the page's control and
    /// answer through its web view; Destroy removes them.
    /// </summary>
    public class VisualMessageBridge
    {
        /// <summary>
        /// Keyed by the message domain; lookups are case-sensitive.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, VirtualMessageAbstraction> mHandlers =
            new System.Collections.Generic.Dictionary<string, VirtualMessageAbstraction>();

        public VisualMessageBridge(IControl control, WebViewObject webView)
        {
            Add("control", new VisualControlAbstraction(), control, webView);
            Add("event", new VisualEventAbstraction(), control, webView);
            Add("gimbal", new VisualGimbalAbstraction(), control, webView);
            Add("judge", new VisualJudgeAbstraction(), control, webView);
            Add("tools", new VisualToolsAbstraction(), control, webView);
        }

        /// <summary>
        /// False when no handler takes the message's domain.
        /// </summary>
        public bool OnReceivedMessage(VirtualWebMessage msg)
        {
            VirtualMessageAbstraction handler;
            // The null check comes first because a null key would make TryGetValue throw.
            if (msg.Domain == null || !mHandlers.TryGetValue(msg.Domain, out handler))
            {
                return false;
            }
            handler.OnReceivedMessage(msg);
            return true;
        }

        public void Destroy()
        {
            foreach (VirtualMessageAbstraction handler in mHandlers.Values)
            {
                handler.OnDestroyAbstraction();
            }
            // Emptied after teardown, so any later message returns false.
            mHandlers.Clear();
        }

        private void Add(string domain, VirtualMessageAbstraction handler, IControl control, WebViewObject webView)
        {
            handler.mControl = control;
            handler.webView = webView;
            // The indexer lets a repeated domain replace the earlier handler instead of throwing.
            mHandlers[domain] = handler;
        }
    }
}
