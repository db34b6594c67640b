using System;

using UnityEngine;

using BRIREREL;

using LOGIC;
using RobotStandIn;
using UI;

/// <summary>
/// Does what the first scene did: creates the root objects, then runs the frame loop and reads
/// typed commands from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        ServerStandIn.Servers.Start();
        ServerStandIn.FirmwareServer.Start();
        Boot();
        EngineConsole.Run(Console.In, Console.Out);
    }

    /// <summary>
    /// The first scene's objects: the logic root, the UI root canvas and the robot bridge, with the
    /// robot stand-in attached to the bridge's native library. The maker's servers are stood in for
    /// on this machine (ROBOT_SERVER_URL).
    /// </summary>
    public static void Boot()
    {
        Robot.Attach();
        GameObject logic = new GameObject("LogicRoot");
        logic.AddComponent<LogicRoot>();
        logic.AddComponent<AnalyticManager>();
        GameObject canvas = new GameObject("UIViewRoot", typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler));
        canvas.AddComponent<UIViewRoot>();

        GameObject bridge = new GameObject("BRIRERELBridge");
        bridge.AddComponent<BRIRERELUnityBridge>();
        bridge.AddComponent<BRIRERELCommandController>();
        bridge.AddComponent<BRIRERELControllerManager>();
        bridge.AddComponent<BRIRERELConnectionController>();
        bridge.AddComponent<BRIRERELVideoController>();
        bridge.AddComponent<BRIRERELAudioController>();
        bridge.AddComponent<BRIRERELSubscribeController>();
        bridge.AddComponent<BRIREREL.Features.BRIRERELBulletinManager>();
        EngineLoop.Step();
    }
}
