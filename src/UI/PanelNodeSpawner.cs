/*
 * When the component wakes, loads the prefab at PathAndName from Resources and spawns it as a
 * child of this object. It logs an error if the path is empty or the prefab is not found.
 */
using UnityEngine;

namespace UI
{
    public class PanelNodeSpawner : MonoBehaviour
    {

        [Header("Perfab Path And Name That You Want To Spawn")]
        public string PathAndName;
        public bool isActiveAfterSpawn = true;

        void Awake()
        {
            if (string.IsNullOrEmpty(PathAndName))
            {
                Debug.LogError("PathAndName can not be empty");
                return;
            }


            GameObject OriginalPanelPerfab = Resources.Load<GameObject>(PathAndName);


            if (OriginalPanelPerfab != null)
            {
                var instance = Instantiate<GameObject>(OriginalPanelPerfab, transform);
                instance.transform.localScale = Vector3.one;
                instance.transform.localPosition = Vector3.zero;
                // The instance is named after the last path segment, which drops the clone suffix:
                // "Panels/Shop" gives "Shop".
                string[] strs = PathAndName.Split('/');
                instance.name = strs[strs.Length - 1];
                instance.SetActive(isActiveAfterSpawn);
                AfterAwakeMethod();
            }
            else
            {
                Debug.LogError(PathAndName + " can not be found");
                return;
            }
        }

        /// <summary>
        /// Hook for subclasses, called only after a successful spawn.
        /// </summary>
        protected virtual void AfterAwakeMethod() { }


    }
}
