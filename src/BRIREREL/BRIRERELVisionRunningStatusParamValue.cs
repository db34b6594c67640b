using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// State of one vision function and the rectangles it currently sees.
    /// </summary>
    public class BRIRERELVisionRunningStatusParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELVisionRunningStatus Status { get; set; }

        /// <summary>
        /// 0, or why the function could not pick its target.
        /// </summary>
        [JsonProperty]
        public int ExceptionCode { get; set; }

        [JsonProperty]
        public List<BRIRERELVisionRect> Rects { get; set; }

        public BRIRERELVisionRunningStatusParamValue()
        {
            Rects = new List<BRIRERELVisionRect>();
        }
    }
}
