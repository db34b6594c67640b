/*
 * Collects per-player skill configurations and copies them into unmanaged memory for native code.
 * AddPlayer appends configs in order. EncodeStruct then writes a 2-byte header (player count,
 * skill count), one 6-byte block per player, and a table of n+1 pointers to these blocks, which it
 * returns.
 */
using BRIREREL.Activation;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BRIREREL
{
    /// <summary>
    /// 某个玩家的技能配置信息
    /// </summary>
    public class BRIRERELPlayerSkillConfigs
    {
        /// <summary>
        /// 玩家Id
        /// </summary>
        public int PlayerID { get; internal set; }

        /// <summary>
        /// 玩家所在队伍Id
        /// </summary>
        public int TeamID { get; internal set; }

        /// <summary>
        /// 技能A
        /// </summary>
        public BRIRERELSkillID SkillA { get; set; }

        /// <summary>
        /// 技能B
        /// </summary>
        public BRIRERELSkillID SkillB { get; set; }

        public BRIRERELPlayerSkillConfigs(int playerId, int teamId)
        {
            PlayerID = playerId;
            TeamID = teamId;
        }
    }



    /// <summary>
    /// 技能配置列表信息
    /// </summary>
    public class BRIRERELSkillTableParamValue : BRIRERELParamValue
    {
        private List<BRIRERELPlayerSkillConfigs> m_Configs;

        /// <summary>
        /// Written to the header's skillCount; each player block carries exactly this many skill
        /// fields, A and B.
        /// </summary>
        public const int NumbersOfSkill = 2; // Max Slots

        public BRIRERELSkillTableParamValue() : base()
        {
            // Selects struct encoding, which the EncodeStruct override below provides.
            EncodeType = BRIRERELParamValueType.Struct;
            m_Configs = new List<BRIRERELPlayerSkillConfigs>();
        }


        /// <summary>
        /// 增加玩家技能配置
        /// </summary>
        /// <param name="cfg">技能配置信息/param>
        public void AddPlayer(BRIRERELPlayerSkillConfigs cfg)
        {
            m_Configs.Add(cfg);
        }


        public override IntPtr EncodeStruct()
        {
            int n = m_Configs.Count;

            IntPtr[] infoArray = new IntPtr[n + 1];

            BRIRERELPlayerHeaders header;
            // The byte cast wraps counts above 255; for example, 256 players would be encoded as
            // 0.
            header.playerCount = (byte)n;
            header.skillCount = NumbersOfSkill;
            // With Pack=1 and explicit offsets 0 and 1, the header is 2 bytes.
            int size0 = Marshal.SizeOf(header);
            infoArray[0] = Marshal.AllocHGlobal(size0);
            Marshal.StructureToPtr(header, infoArray[0], false);

            for (int i = 0; i < n; i++)
            {
                BRIRERELPlayerSkillConfigs src = m_Configs[i];

                BRIRERELPlayerSkillInfo dest;
                // IDs are truncated to a byte and skills to ushort; for example, PlayerID 300
                // becomes 44.
                dest.playerId = (byte)src.PlayerID;
                dest.teamId = (byte)src.TeamID;
                dest.skillA = (ushort)src.SkillA;
                dest.skillB = (ushort)src.SkillB;
                // Offsets 0, 1, 2 and 4 with 2-byte skill fields give 6 bytes per player.
                int size = Marshal.SizeOf(dest);
                infoArray[i + 1] = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(dest, infoArray[i + 1], false);
            }

            // Slot 0 points to the header and slot i+1 to player i; for 3 players in a 64-bit
            // process the table takes 4 × 8 = 32 bytes.
            IntPtr result = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)) * (n + 1));
            Marshal.Copy(infoArray, 0, result, n + 1);

            // Nothing here frees the header, the player blocks or the table, so all of them stay
            // allocated for whoever receives this pointer.
            return result;
        }

        /// <summary>
        /// 玩家技能头信息
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct BRIRERELPlayerHeaders
        {
            /// <summary>
            /// 玩家数量
            /// </summary>
            [FieldOffset(0)]
            public byte playerCount;

            /// <summary>
            /// 技能数量
            /// </summary>
            [FieldOffset(1)]
            public byte skillCount;
        }

        /// <summary>
        /// 玩家技能信息
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct BRIRERELPlayerSkillInfo
        {
            /// <summary>
            /// 玩家ID
            /// </summary>
            [FieldOffset(0)]
            public byte playerId;

            /// <summary>
            /// 战队ID
            /// </summary>
            [FieldOffset(1)]
            public byte teamId;

            /// <summary>
            /// 技能A ID
            /// </summary>
            [FieldOffset(2)]
            public UInt16 skillA;

            /// <summary>
            /// 技能B ID
            /// </summary>
            [FieldOffset(4)]
            public UInt16 skillB;
        }
    }
}
