using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// 移动端加速度信息参数值
    /// </summary>
    public class BRIRERELMobileAcceleratorInfoParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// X轴加速度
        /// </summary>
        [JsonProperty]
        public float X { get; set; }

        /// <summary>
        /// Y轴加速度
        /// </summary>
        [JsonProperty]
        public float Y { get; set; }

        /// <summary>
        /// Z轴加速度
        /// </summary>
        [JsonProperty]
        public float Z { get; set; }

    }

}
