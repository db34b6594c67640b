using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// Coordinates start at the bottom-left corner. The maximum is the screen size minus 1, for
    /// example 1920 - 1 = 1919.
    /// </summary>
    public class BRIRERELForesightPositionParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 小弹丸落点X坐标，屏幕左下角为零点，右方向X轴正方向。
        /// 取值 0～1919，屏宽1920。
        /// </summary>
        [JsonProperty]
        public UInt16 zoomInPositionX { get; set; }

        /// <summary>
        /// 小弹丸落点Y坐标，屏幕左下角为零点，上方向Y轴正方向。
        /// 取值 0～1079，屏高1080。
        /// </summary>
        [JsonProperty]
        public UInt16 zoomInPositionY { get; set; }
       
        /// <summary>
        /// 大弹丸落点X坐标，屏幕左下角为零点，右方向X轴正方向。
        /// 取值 0～1919，屏宽1920。
        /// </summary>
        [JsonProperty]
        public UInt16 zoomOutPositionX { get; set; }

        /// <summary>
        /// 大弹丸落点Y坐标，屏幕左下角为零点，上方向Y轴正方向。
        /// 取值 0～1079，屏高1080。
        /// </summary>
        [JsonProperty]
        public UInt16 zoomOutPositionY { get; set; }
    }
}
