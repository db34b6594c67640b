/*
 * Serializable landing-point coordinates for the small and large projectile, measured from the
 * screen centre, so values are signed. A point at the lower-left edge is about (-940, -530), and
 * the centre is (0, 0).
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    public class BRIRERELSightBeadPositionParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 小弹丸落点X坐标，屏幕中心为零点，右方向X轴正方向。
        /// 取值－940～940，屏宽1880。
        /// </summary>
        [JsonProperty]
        public int zoomInSightBeadPositionX { get; set; }

        /// <summary>
        /// 小弹丸落点Y坐标，屏幕中心为零点，上方向Y轴正方向。
        /// 取值－530～530，屏高1060。
        /// </summary>
        [JsonProperty]
        public int zoomInSightBeadPositionY { get; set; }
       
        /// <summary>
        /// 大弹丸落点X坐标，屏幕中心为零点，右方向X轴正方向。
        /// 取值－940～940，屏宽1880。
        /// </summary>
        [JsonProperty]
        public int zoomOutSightBeadPositionX { get; set; }

        /// <summary>
        /// 大弹丸落点Y坐标，屏幕中心为零点，上方向Y轴正方向。
        /// 取值－530～530，屏高1060。
        /// </summary>
        [JsonProperty]
        public int zoomOutSightBeadPositionY { get; set; }
    }    
}
