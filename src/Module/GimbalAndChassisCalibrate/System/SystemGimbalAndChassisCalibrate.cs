/*
 * Tracks the robot's connection state. start picks the simulator or real controller and subscribes
 * to the connection key, each report overwrites IsConnect, and stop unsubscribes, so start must
 * run first.
 */
using UnityEngine;
using Base.TOOL;
using LOGIC;
using COMMON;
using Base.CONTROL;
using BRIREREL;

namespace Module.GimbalAndChassisCalibrate.System
{
    public class SystemGimbalAndChassisCalibrate : ISystem
    {
        IControl mControl;
        bool IsConnect = false;
        public void start()
        {

            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal: ConnectMode.Real );

            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);
        }

        public void stop()
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);
        }

        public void update()
        {

        }

        private void OnRobotIsConnect(params object[] args)
        {
            IsConnect = (bool)args[0];
        }
    }
}
