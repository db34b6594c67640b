using UnityEngine;

namespace Base.TOOL
{
    /// <summary>
    /// A MonoBehaviour held once. Instance finds the live one or makes a GameObject named after T
    /// carrying it. IsSingle is true for the instance that holds the place (the first one); later
    /// copies get false and are destroyed by their own Awake.
    /// </summary>
    public class U3DSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<T>();
                }
                if (mInstance == null)
                {
                    // Made inactive first, so the place is taken before the component's Awake asks
                    // IsSingle or Instance.
                    GameObject obj = new GameObject(typeof(T).Name);
                    obj.SetActive(false);
                    DontDestroyOnLoad(obj);
                    mInstance = obj.AddComponent<T>();
                    obj.SetActive(true);
                }
                return mInstance;
            }
        }

        public bool IsSingle
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = this as T;
                }
                return ReferenceEquals(mInstance, this);
            }
        }
    }
}
