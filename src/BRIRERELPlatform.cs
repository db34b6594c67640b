using UnityEngine;

/// <summary>
/// The platform the app runs on, as the robot link and the servers name it.
/// </summary>
public static class BRIRERELPlatform
{
    public static bool Windows
    {
        get
        {
            return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
        }
    }

    public static bool MacOS
    {
        get
        {
            return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor;
        }
    }

    /// <summary>
    /// "ios", "android", "mac", "windows", or the engine's platform name in lower case.
    /// </summary>
    public static string CurrentPlatform()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return "ios";
            case RuntimePlatform.Android:
                return "android";
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                return "mac";
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                return "windows";
            default:
                return Application.platform.ToString().ToLowerInvariant();
        }
    }
}
