using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Where the laser points in the video image.
    /// </summary>
    public class BRIRERELLaserPositionParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float X { get; set; }

        [JsonProperty]
        public float Y { get; set; }
    }
}
