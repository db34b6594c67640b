using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{

    /// <summary>
    /// 播放控制参数值
    /// </summary>
    public class BRIRERELPlaySoundCtrlParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 音频ID
        /// </summary>
        [JsonProperty]
        public UInt32 SoundID { get; set; }
        /// <summary>
        /// 播放模式
        /// </summary>
        [JsonProperty]
        public BRIRERELPlaySoundMode PlayMode { get; set; }
        /// <summary>
        /// 播放间隔
        /// </summary>
        [JsonProperty]
        public UInt32 PlayInterval { get; set; }
        /// <summary>
        /// 每次调用，播放循环的次数
        /// </summary>
        [JsonProperty]
        public UInt32 PlayTimes { get; set; }
    }
}
