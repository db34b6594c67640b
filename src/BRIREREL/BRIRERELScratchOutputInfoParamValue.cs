using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// Scratch编程界面信息参数
    /// </summary>
    public class BRIRERELScratchOutputInfoParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 信息类型
        /// </summary>
        [JsonProperty]
        public BRIRERELScratchInfoType infoType { get; set; }

        /// <summary>
        /// 信息等级
        /// </summary>
        [JsonProperty]
        public BRIRERELScratchInfoLevel infoLevel { get; set; }

        /// <summary>
        /// 信息描述
        /// </summary>
        [JsonProperty]
        public string infoContent { get; set; }
    }
}
