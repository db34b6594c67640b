using System;

using UnityEngine;

using LOGIC;
using UI;

/// <summary>
/// Does what the first scene did: creates the root objects, then runs the frame loop and reads
/// typed commands from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Boot();
        EngineConsole.Run(Console.In, Console.Out);
    }

    /// <summary>
    /// The first scene's objects: the UI root canvas and the logic root.
    /// </summary>
    public static void Boot()
    {
        GameObject canvas = new GameObject("UIViewRoot", typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler));
        canvas.AddComponent<UIViewRoot>();
        new GameObject("LogicRoot").AddComponent<LogicRoot>();
        EngineLoop.Step();
    }
}
