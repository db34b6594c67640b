/*
 * Simulates a robot's state without a scene: HP, bullets, role, team, LED colour, the last move
 * and the camera zoom. Changes that the real robot would report (HP, total HP, hits, shots) go out
 * through one RobotListener under the matching BRIRERELKeys. BattleBegin sets the role and team
 * count and refills HP and bullets, and TeamID reuses IControl.GetTeamID so both sides count teams
 * the same way.
 */
using System;
using UnityEngine;
using BRIREREL;

namespace Base.CONTROL
{
    /// <summary>
    /// A robot in the simulator scene: it keeps its HP, bullets, role and colours, takes the moves
    /// it is given and reports hits and HP to its listener as the robot's keys. Nothing here moves
    /// it in a scene (the program never runs the simulator).
    /// </summary>
    public class VirtualRobot : MonoBehaviour, IVirtualRobot
    {
        /// <summary>
        /// HP changes, hits and shots all go out through this one listener, each tagged with its
        /// BRIRERELKeys key.
        /// </summary>
        private readonly RobotListener mListener = new RobotListener();
        /// <summary>
        /// HP and MaxHP both start at 100, before any MaxHP is set.
        /// </summary>
        private float mHP = 100;
        private float mMaxHP = 100;
        private Color mLEDColor = Color.white;

        public bool IsControlSelf { get; set; }
        /// <summary>
        /// Bullets drop by one per accepted Fire and are refilled to MaxBullets at BattleBegin;
        /// MaxBullets is 0 until set, which leaves Bullets at 0 after a refill.
        /// </summary>
        public ushort Bullets { get; set; }
        public ushort MaxBullets { get; set; }
        public int RoleID { get; set; }
        public int TeamNum { get; set; }
        // 底盘移动量、横程、纵程、旋转速度
        public float Throttle { get; private set; }
        public float Roll { get; private set; }
        public float Pitch { get; private set; }
        public float Yaw { get; private set; }
        public UnderpanMode UnderpanMode { get; private set; }
        /// <summary>
        /// 100 until a zoom is sent.
        /// </summary>
        public long CameraDigitalZoom { get; private set; } = 100;

        public RobotListener Listener
        {
            get { return mListener; }
        }

        public float HP
        {
            get { return mHP; }
            set
            {
                // Clamping first keeps the sent value within 0..mMaxHP: with a max of 100, setting
                // 130 sends 100 and setting -20 sends 0. The key is sent on every set, even when
                // the value is unchanged.
                mHP = Mathf.Clamp(value, 0, mMaxHP);
                mListener.Send(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, mHP);
            }
        }

        public float MaxHP
        {
            get { return mMaxHP; }
            set
            {
                // Neither MaxHP nor HP is clamped here, so lowering MaxHP below the current HP
                // leaves HP above it until HP is next set.
                mMaxHP = value;
                mListener.Send(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, mMaxHP);
            }
        }

        public int TeamID
        {
            // Example: TeamNum 2 and RoleID 9 give a block of 16 / 2 = 8, so team 1.
            get { return IControl.GetTeamID(TeamNum, RoleID); }
        }

        public Color LEDColor
        {
            get { return mLEDColor; }
        }

        public void Move(float throttle, float roll, float pitch, float yaw, UnderpanMode underpanMode)
        {
            Throttle = throttle;
            Roll = roll;
            Pitch = pitch;
            Yaw = yaw;
            UnderpanMode = underpanMode;
        }

        /// <summary>
        /// Stopping and resetting the gimbal both only zero Yaw; Throttle, Roll and Pitch stay as
        /// they were.
        /// </summary>
        public void StopGimbal()
        {
            Yaw = 0;
        }

        public void ResetGimbal()
        {
            Yaw = 0;
        }

        public void StopUnderpan()
        {
            // Leaves Yaw and UnderpanMode as they were.
            Throttle = 0;
            Roll = 0;
            Pitch = 0;
        }

        public void SendInfraredRay(int abilities, int device)
        {
        }

        public void InfraredRayTrigger(int abilities, int device)
        {
            // Reports the device, the abilities and the HP truncated to int, but does not change
            // HP itself.
            mListener.Send(BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack, device, abilities, (int)mHP);
        }

        public void SendBuffActive(int senderID, int abilities)
        {
        }

        public void SendCameraDigitalZoom(long zoom, bool isSmooth)
        {
            CameraDigitalZoom = zoom;
        }

        public void Fire(int value)
        {
            // A value of zero or less, or an empty magazine, sends nothing, and the check keeps
            // the ushort from wrapping below 0: with 3 bullets, three Fire(1) calls send three
            // messages and the fourth sends none.
            if (value > 0 && Bullets > 0)
            {
                Bullets--;
                mListener.Send(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, value);
            }
        }

        public void ArmorBeHited(int ID, int value, int attackID)
        {
            // Goes through the HP setter, so the HP key is sent and clamped before the armour
            // message: a hit of 30 at 20 HP sends HP 0, then the armour key with HP 0.
            HP = mHP - value;
            mListener.Send(BRIRERELKeys.BRIRERELArmorUnderAttack, ID, value, (int)mHP);
        }

        public void SendRobotColor(Color color)
        {
            mLEDColor = color;
        }

        public void SendLEDColor(DJILEDDeviceIDMask deviceID, UInt16 time, Color color)
        {
            mLEDColor = color;
        }

        public void SendLEDClose(DJILEDDeviceIDMask deviceID)
        {
            // Closing stores black and a reset stores white, the colour the robot starts with.
            mLEDColor = Color.black;
        }

        public void SendLEDReset()
        {
            mLEDColor = Color.white;
        }

        public void BattleBegin(int teamCount, int playerID)
        {
            TeamNum = teamCount;
            RoleID = playerID;
            // Set through the setter, so the listener gets the full HP at each battle start.
            HP = mMaxHP;
            Bullets = MaxBullets;
        }
    }
}
