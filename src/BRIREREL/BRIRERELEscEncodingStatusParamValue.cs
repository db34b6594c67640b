using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{

    /// <summary>
    /// 音频配置参数值
    /// </summary>
    public class BRIRERELEscEncodingStatusParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 进度条状态
        /// </summary>
        [JsonProperty]
        public Int32 state { get; set; }

        /// <summary>
        /// 进度
        /// </summary>
        [JsonProperty]
        public Int32 percent { get; set; }

    }
}
