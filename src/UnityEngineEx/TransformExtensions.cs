using UnityEngine;

namespace UnityEngineEx
{
    /// <summary>
    /// Engine shortcuts the app uses on transforms.
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// Shows or hides the transform's GameObject.
        /// </summary>
        public static void SetActive(this Transform transform, bool value)
        {
            transform.gameObject.SetActive(value);
        }
    }
}
