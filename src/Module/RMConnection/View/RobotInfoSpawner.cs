/*
 * On Awake, hides the placeholder and loads the RobotInfo prefab from Resources as a child,
 * resetting its scale, position and name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Module.RMConnection.View
{
    public class RobotInfoSpawner : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.transform.Find("PlaceHolderImage").gameObject.SetActive(false);
            GameObject go = Instantiate(Resources.Load<GameObject>("RobotInfo"), gameObject.transform) as GameObject;
            go.transform.localScale = Vector3.one;
            go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            go.name = "RobotInfo";
        }
    }
}
