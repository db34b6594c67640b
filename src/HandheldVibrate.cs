using COMMON;
using UnityEngine;

/// <summary>
/// Vibrates the device when the "Control/HandheldVibrate" setting is on. The engine offers one
/// vibration, so the three levels (light, medium, strong) all use it.
/// </summary>
public static class HandheldVibrate
{
    public static void CreateVibrateLevel1()
    {
        Vibrate();
    }

    public static void CreateVibrateLevel2()
    {
        Vibrate();
    }

    public static void CreateVibrateLevel3()
    {
        Vibrate();
    }

    private static void Vibrate()
    {
        if (SettingManager.GetValue<bool>("Control", "HandheldVibrate"))
        {
            Handheld.Vibrate();
        }
    }
}
