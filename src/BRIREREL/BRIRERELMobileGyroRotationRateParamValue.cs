using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// 移动端角速度信息参数值
    /// </summary>
    public class BRIRERELMobileGyroRotationRateParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// X轴角速度
        /// </summary>
        [JsonProperty]
        public float X { get; set; }

        /// <summary>
        /// Y轴角速度
        /// </summary>
        [JsonProperty]
        public float Y { get; set; }

        /// <summary>
        /// Z轴角速度
        /// </summary>
        [JsonProperty]
        public float Z { get; set; }
    }
}
