/*
 * Serializable skill status: a list of skill IDs, each paired with its cooldown time, sent as a
 * parameter value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace  BRIREREL
{
    /// <summary>
    /// 技能信息
    /// </summary>
    public class BRIRERELSkillInfo
    {
        /// <summary>
        /// 技能ID
        /// </summary>
        [JsonProperty]
        public int skillID { get; set; }

        /// <summary>
        /// 技能冷却时间
        /// </summary>
        [JsonProperty]
        public int skillCD { get; set; }
    }

    /// <summary>
    /// 技能状态Param值
    /// </summary>
    public class BRIRERELSkillStatusParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 技能状态
        /// </summary>
        [JsonProperty]
        public List<BRIRERELSkillInfo> skillStatus { get; set; }

        /// <summary>
        /// The list starts empty rather than null, so callers can add entries at once and an
        /// unfilled status serializes as an empty array.
        /// </summary>
        public BRIRERELSkillStatusParamValue()
        {
            skillStatus = new List<BRIRERELSkillInfo>();
        }
    }
}
