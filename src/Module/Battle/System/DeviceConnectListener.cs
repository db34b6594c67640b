using COMMON;
using LOGIC;
using UnityEngine;

namespace Module.Battle.System
{
    /// <summary>
    /// While a robot player is in a battle: tells the player when the robot's link goes down.
    /// </summary>
    public class DeviceConnectListener : MonoBehaviour
    {
        void Awake()
        {
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
        }

        void OnRobotIsConnect(params object[] args)
        {
            if (!(bool)args[0])
            {
                Toast.MakeMessage(Languages.GetTextByKey("common_popup_disconect"), ToastSheme.Warning);
            }
        }
    }
}
