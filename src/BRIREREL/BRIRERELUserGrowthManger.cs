using System;
using Base.CONTROL;
using COMMON;

namespace BRIREREL
{
    /// <summary>
    /// The robot's driving totals: distance in meters and time in seconds, as the robot reports
    /// them. The test values set from the inner tools (GlobeTestValue), when not 0, are shown
    /// instead.
    /// </summary>
    public class BRIRERELUserGrowthManger
    {
        private static BRIRERELUserGrowthManger mInstance;

        private long mRobotDriveMileage;
        private long mRobotDriveDuration;

        public event Action<long> OnRobotDriveMileageChange;
        public event Action<long> OnRobotDriveDurationChange;

        public static BRIRERELUserGrowthManger defaultManager()
        {
            if (mInstance == null)
            {
                mInstance = new BRIRERELUserGrowthManger();
            }
            return mInstance;
        }

        private BRIRERELUserGrowthManger()
        {
            IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            control.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalMileage, OnRobotTotalMileage, this);
            control.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalDrivingTime, OnRobotTotalDrivingTime, this);
        }

        public long GetRobotDriveMileage()
        {
            return GlobeTestValue.SettingPageTestMileage != 0 ? GlobeTestValue.SettingPageTestMileage : mRobotDriveMileage;
        }

        public long GetRobotDriveDuration()
        {
            return GlobeTestValue.SettingPageTestDrivingTime != 0 ? GlobeTestValue.SettingPageTestDrivingTime : mRobotDriveDuration;
        }

        private void OnRobotTotalMileage(params object[] args)
        {
            mRobotDriveMileage = (long)args[0];
            if (OnRobotDriveMileageChange != null)
            {
                OnRobotDriveMileageChange(GetRobotDriveMileage());
            }
        }

        private void OnRobotTotalDrivingTime(params object[] args)
        {
            mRobotDriveDuration = (long)args[0];
            if (OnRobotDriveDurationChange != null)
            {
                OnRobotDriveDurationChange(GetRobotDriveDuration());
            }
        }
    }
}
