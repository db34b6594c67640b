using UnityEngine;
using BRIREREL;
using System;
namespace Base.CONTROL
{
    // 连接模式
    public enum ConnectMode
    {
        /// <summary>
        /// None is 0 and so is the default value of a ConnectMode field.
        /// </summary>
        None,
        Real,           // 使用真实机器人模式
        UnReal,         // 使用虚拟机器人模式
    }
    // 摄像模式
    public enum CameraMode
    {
        /// <summary>
        /// Implicit values make None equal to 3.
        /// </summary>
        FPV,
        TPV,
        Fix,
        None
    }

    // 联通链路
    public enum LinkMode
    {
        AP,
        SDR,
        Station,
        /// <summary>
        /// None is pinned to 4, so no member has the value 3.
        /// </summary>
        None = 4
    }
    
    // 虚拟机器人接口
    public interface IVirtualRobot
    {
        // 控制权限
        bool IsControlSelf { get; set; }
        // 血量
        float HP { get; set; }
        float MaxHP { get; set; }
        // 子弹量
        ushort Bullets { get; set; }
        ushort MaxBullets { get; set; }
        // 角色ID
        int RoleID { get; set; }
        // 阵营队名
        int TeamNum { get; set; }
        // 当前队伍ID
        int TeamID { get; }
        // 机身颜色
        Color LEDColor { get; }
        // 底盘移动速度(底盘移动量，横程(左右)，纵程(前后)，底盘旋转速度，shader模式)
        void Move(float throttle, float roll, float pitch, float yaw, UnderpanMode underpanMode);
        // 停止云台移动
        void StopGimbal();
        // 重置云台姿态
        void ResetGimbal();
        // 停止移动
        void StopUnderpan();

        // 发送红外脉冲激励
        void SendInfraredRay(int abilities,int device);
        // 被红外脉冲激励
        void InfraredRayTrigger(int abilities, int device);
        // 商店购买增益
        void SendBuffActive(int senderID,int abilities);
        // 数字变焦
        void SendCameraDigitalZoom(long zoom, bool isSmooth);
        //发射
        void Fire(int value);

        // 被攻击
        void ArmorBeHited(int ID, int value, int attackID);
        // 发送机身颜色
        void SendRobotColor(Color color);
        //发送LED颜色
        void SendLEDColor(DJILEDDeviceIDMask deviceID, UInt16 time, Color color);
        // 发送LED关闭
        void SendLEDClose(DJILEDDeviceIDMask deviceID);
        // 发送LED重置
        void SendLEDReset();
        

        // 开始比赛
        void BattleBegin(int teamCount,int playerID);
        
        /// <summary>
        /// Read-only; implementers supply the listener for this robot.
        /// </summary>
        RobotListener Listener { get; }
    }
    
    /// <summary>
    /// Relays robot values to the callbacks added per key: Send calls each callback of the key
    /// with the values, in the order they were added.
    /// </summary>
    public class RobotListener
    {
        private readonly Base.TOOL.BaseEventMachine mMachine = new Base.TOOL.BaseEventMachine();

        public void Add(Enum key, Base.TOOL.BaseEventMachine.OnEvent callback)
        {
            mMachine.Register(key, callback);
        }

        public void Remove(Enum key, Base.TOOL.BaseEventMachine.OnEvent callback)
        {
            mMachine.Unregister(key, callback);
        }

        public void Send(Enum key, params object[] args)
        {
            mMachine.SendEvent(key, args);
        }
    }
}
