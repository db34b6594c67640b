using UnityEngine;

namespace Base.CONTROL
{
    /// <summary>
    /// Hands out the robot controller for a connect mode.
    /// </summary>
    public static class ControllerFactory
    {
        /// <summary>
        /// Real: the RealController, a component on its own persistent GameObject, created on the
        /// first request and kept for the program's life. UnReal (the simulator) has no
        /// controller yet and gets null, as does None.
        /// </summary>
        public static IControl GetControl(ConnectMode mode)
        {
            switch (mode)
            {
                case ConnectMode.Real:
                    return GetRealController();
                default:
                    return null;
            }
        }

        private static IControl GetRealController()
        {
            if (RealController.Instance == null)
            {
                GameObject host = new GameObject("RealController");
                Object.DontDestroyOnLoad(host);
                host.AddComponent<RealController>();
            }
            return RealController.Instance;
        }
    }
}
