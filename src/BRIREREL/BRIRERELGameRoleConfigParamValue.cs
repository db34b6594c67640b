/*
 * Serializable player-role settings for a match: maximum player count, number of teams and the own
 * player's ID. maxPlayer starts at 16, and the other two start at zero until they are set.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{

    /// <summary>
    /// 玩家角色配置参数构建类
    /// </summary>
    public class BRIRERELGameRoleConfigParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Only an initial value for maxPlayer; a caller or incoming JSON can overwrite it.
        /// </summary>
        private const int MaxPlayersSupported = 16;

        /// <summary>
        /// 最大玩家数量
        /// </summary>
        [JsonProperty]
        public Int32 maxPlayer { get; set; }
        /// <summary>
        /// 阵营数量
        /// </summary>
        [JsonProperty]
        public Int32 numberOfTeams { get; set; }
        /// <summary>
        /// 己方玩家ID
        /// </summary>
        [JsonProperty]
        public Int32 playerID { get; set; }



        /// <summary>
        /// BRIRERELGameRoleConfigParamValue构造器
        /// </summary>
        public BRIRERELGameRoleConfigParamValue()
        {
            // 默认设置最大玩家数量
            maxPlayer = MaxPlayersSupported;
        }
        
    }

}
