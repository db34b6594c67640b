// Stand-in for the Unity engine: Handheld (device vibration; counts the calls).
namespace UnityEngine
{
    public static class Handheld
    {
        public static int VibrateCount { get; private set; }

        public static void Vibrate()
        {
            VibrateCount++;
        }
    }
}
