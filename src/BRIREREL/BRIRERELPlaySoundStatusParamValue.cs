using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{

    /// <summary>
    /// 播放状态参数值
    /// </summary>
    public class BRIRERELPlaySoundStatusParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 音频ID
        /// </summary>
        [JsonProperty]
        public UInt32 SoundID { get; set; }
        /// <summary>
        /// 播放进度
        /// </summary>
        [JsonProperty]
        public UInt32 PlayProgress { get; set; }
        /// <summary>
        /// 播放状态
        /// </summary>
        [JsonProperty]
        public bool IsPlaying { get; set; }
    }
}
