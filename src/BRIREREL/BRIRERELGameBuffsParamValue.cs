using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// Buff数据列表
    /// </summary>
    public class BRIRERELGameBuffsParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Buff数据
        /// </summary>
        [JsonProperty]
        public List<BRIRERELBuffInfoParamValue> Buffs { get; set; }

    }

}
