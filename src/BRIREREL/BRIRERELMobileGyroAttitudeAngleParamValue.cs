using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// 移动端姿态角信息参数值
    /// </summary>
    public class BRIRERELMobileGyroAttitudeAngleParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 航向角
        /// </summary>
        [JsonProperty]
        public float X { get; set; }

        /// <summary>
        /// 俯仰角
        /// </summary>
        [JsonProperty]
        public float Y { get; set; }

        /// <summary>
        /// 横滚角
        /// </summary>
        [JsonProperty]
        public float Z { get; set; }

    }
}
