// Stand-in for the Unity engine: Input (keys and mouse driven by hooks, gyro, location) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Nothing is read from a device. PressKey / SetMouseButtonDown make the key or button go down
    /// for the next frame (GetKeyDown and GetKey true then) and up the frame after (GetKeyUp).
    /// </summary>
    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> sDownFrame = new Dictionary<KeyCode, int>();

        public static void PressKey(KeyCode key)
        {
            sDownFrame[key] = EngineLoop.InFrame ? Time.frameCount + 1 : Time.frameCount;
        }

        public static void SetMouseButtonDown(int button)
        {
            PressKey(KeyCode.Mouse0 + button);
        }

        public static bool GetKeyDown(KeyCode key) => sDownFrame.TryGetValue(key, out int f) && f == Time.frameCount;
        /// <summary>
        /// Only true in the frame the key goes down, since no hold is tracked; in Unity GetKey
        /// stays true every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => GetKeyDown(key);
        public static bool GetKeyUp(KeyCode key) => sDownFrame.TryGetValue(key, out int f) && f + 1 == Time.frameCount;
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Always false here; Unity reports whether the device supports touch pressure.
        /// </summary>
        public static bool touchPressureSupported => false;
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static LocationService location { get; } = new LocationService();

        internal static void Clear()
        {
            sDownFrame.Clear();
            mousePosition = Vector3.zero;
            gyro.enabled = false;
            gyro.attitude = Quaternion.identity;
            gyro.rotationRate = Vector3.zero;
        }
    }

    /// <summary>Holds whatever values are set on it.</summary>
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public Vector3 rotationRate { get; set; }
        public float updateInterval { get; set; } = 0.0167f;
    }

    public enum LocationServiceStatus
    {
        Stopped = 0,
        Initializing = 1,
        Running = 2,
        Failed = 3,
    }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
    }

    /// <summary>Not enabled by the user (settable); Start then fails, as on a device without GPS.</summary>
    public class LocationService
    {
        public bool isEnabledByUser { get; set; }
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; set; }

        public void Start()
        {
            // Goes straight to Running or Failed; in Unity the status passes through Initializing
            // first, and that can last several frames.
            status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
