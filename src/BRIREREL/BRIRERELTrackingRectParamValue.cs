using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Area of the video image the user picked for tracking.
    /// </summary>
    public class BRIRERELTrackingRectParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float X { get; set; }

        [JsonProperty]
        public float Y { get; set; }

        [JsonProperty]
        public float Width { get; set; }

        [JsonProperty]
        public float Height { get; set; }
    }
}
