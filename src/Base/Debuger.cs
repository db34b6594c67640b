using UnityEngine;

namespace Base
{
    /// <summary>
    /// The app's log calls, passed on to the engine's log.
    /// </summary>
    public static class Debuger
    {
        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            Debug.LogWarning(message);
        }

        public static void LogError(object message)
        {
            Debug.LogError(message);
        }
    }
}
