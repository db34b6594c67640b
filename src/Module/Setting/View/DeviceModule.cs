using UnityEngine;

namespace Module.Setting.View
{
    /// <summary>
    /// The robot model shown on the device page: one part per device the page colours (red for a
    /// fault or an offline device).
    /// </summary>
    public class DeviceModule : MonoBehaviour
    {
        public Transform mDeviceCamera;
        public Transform mDeviceChassis;
        public Transform mDeviceBattery;
        public Transform mDeviceESC0;
        public Transform mDeviceESC1;
        public Transform mDeviceESC2;
        public Transform mDeviceESC3;
        public Transform mDeviceGimbal;
        public Transform mDeviceWaterGun;
        public Transform mDeviceBackArmor;
        public Transform mDeviceFrontArmor;
        public Transform mDeviceLeftArmor;
        public Transform mDeviceRightArmor;
        public Transform mDeviceLeftHeadArmor;
        public Transform mDeviceRightHeadArmor;
    }
}
