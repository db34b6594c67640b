using Base.CONTROL;
using COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Setting.View
{
    /// <summary>
    /// The robot's Wi-Fi details beside the connection page: the Info page shows the robot's
    /// network name and password, the Edit page changes them. Saving sends both to the robot and
    /// restarts its Wi-Fi so they take effect.
    /// </summary>
    public class WifiInfoView : MonoBehaviour
    {
        private IControl mControl;

        private void Awake()
        {
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
        }

        /// <summary>
        /// The robot's current values, as it reports them.
        /// </summary>
        public void SetSSIDAndPassword(string ssid, string password)
        {
            transform.Find("Info/SSID").GetComponent<Text>().text = ssid;
            transform.Find("Info/Password").GetComponent<Text>().text = password;
        }

        /// <summary>
        /// Opens the Edit page filled with the robot's current values.
        /// </summary>
        public void SetInitSSIDAndPassword(string ssid, string password)
        {
            SetSSIDAndPassword(ssid, password);
            transform.Find("Info").gameObject.SetActive(false);
            transform.Find("Edit").gameObject.SetActive(true);
            transform.Find("Edit/SSID").GetComponent<InputField>().text = ssid;
            transform.Find("Edit/Password").GetComponent<InputField>().text = password;
        }

        /// <summary>
        /// Opens the Info page.
        /// </summary>
        public void OnChannelSelect()
        {
            transform.Find("Edit").gameObject.SetActive(false);
            transform.Find("Info").gameObject.SetActive(true);
        }

        public void OnSave()
        {
            string ssid = transform.Find("Edit/SSID").GetComponent<InputField>().text;
            string password = transform.Find("Edit/Password").GetComponent<InputField>().text;
            mControl.SendWifiSSID(ssid);
            mControl.SendWifiPassword(password);
            mControl.SendWifiReboot();
            gameObject.SetActive(false);
        }

        public void OnClose()
        {
            gameObject.SetActive(false);
        }
    }
}
