using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{

    /// <summary>
    /// 阵营颜色参数值
    /// </summary>
    public class BRIRERELGameColorConfigParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 阵营配色R
        /// </summary>
        [JsonProperty]
        public Int32 R { get; set; }
        /// <summary>
        /// 阵营配色G
        /// </summary>
        [JsonProperty]
        public Int32 G { get; set; }
        /// <summary>
        /// 阵营配色B
        /// </summary>
        [JsonProperty]
        public Int32 B { get; set; }

    }
}
