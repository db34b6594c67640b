using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{

    /// <summary>
    /// 比赛增益更新时的参数值
    /// </summary>
    public class BRIRERELBuffInfoParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Buff ID (UserDefined)
        /// </summary>
        [JsonProperty]
        public UInt16 buffID { get; set; }
        /// <summary>
        /// 此Buff的来源：玩家ID
        /// </summary>
        [JsonProperty]
        public UInt16 fromPlayer { get; set; }
        /// <summary>
        /// 此Buff的来源：技能ID
        /// </summary>
        [JsonProperty]
        public UInt16 fromSkill { get; set; }

    }

}
