/*
 * Gets the shared controller for simulator or real mode when the component wakes, and does nothing
 * else with it.
 */
using UnityEngine;
using Base.TOOL;
using COMMON;
using BRIREREL;
using LOGIC;
using UnityEngine.UI;
using Base.CONTROL;

namespace Module.Setting.View
{
    public class DeviceSNView : MonoBehaviour
    {
        IControl mControl;

        void Awake()
        {
            mControl = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
        }

        void OnDestroy()
        {
        }
    }
}
