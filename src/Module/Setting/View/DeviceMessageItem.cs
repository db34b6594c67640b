using UnityEngine;
using UnityEngine.UI;

namespace Module.Setting.View
{
    /// <summary>
    /// One row of the device page's list: the device's name, the message and the level's icon
    /// (level 2 warning, level 3 error).
    /// </summary>
    public class DeviceMessageItem : MonoBehaviour
    {
        public void SetInfo(int level, string device, string message)
        {
            transform.Find("Device").GetComponent<Text>().text = device;
            transform.Find("Message").GetComponent<Text>().text = message;
            transform.Find("Warning").gameObject.SetActive(level == 2);
            transform.Find("Error").gameObject.SetActive(level == 3);
        }
    }
}
