using UnityEngine;
using Base.TOOL;

namespace Base.CONTROL
{
    /// <summary>
    /// The simulator's camera (tagged "VirtualCamera", FPVScreen shows what it sees): it follows the
    /// robot object named SearchName, from the robot (FPV), above and behind it (TPV) or from where
    /// it stands (Fix).
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class VirtualCamera : U3DSingleton<VirtualCamera>
    {
        private static readonly Vector3 TPVOffset = new Vector3(0, 1.5f, -3f);

        public string SearchName { get; set; }
        public CameraMode Mode { get; set; } = CameraMode.FPV;

        private Transform mTarget;

        private void Awake()
        {
            gameObject.tag = "VirtualCamera";
        }

        private void LateUpdate()
        {
            if (string.IsNullOrEmpty(SearchName))
            {
                return;
            }
            if (mTarget == null || mTarget.name != SearchName)
            {
                GameObject target = GameObject.Find(SearchName);
                mTarget = target != null ? target.transform : null;
            }
            if (mTarget == null)
            {
                return;
            }
            switch (Mode)
            {
                case CameraMode.FPV:
                    transform.position = mTarget.position;
                    transform.rotation = mTarget.rotation;
                    break;
                case CameraMode.TPV:
                    transform.position = mTarget.position + TPVOffset;
                    transform.rotation = mTarget.rotation;
                    break;
            }
        }
    }
}
