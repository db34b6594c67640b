using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Chassis speed: forward, lateral (m/s) and rotation (degree/s).
    /// </summary>
    public class RMRobomasterChassisSpeedParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float xSpeed { get; set; }

        [JsonProperty]
        public float ySpeed { get; set; }

        [JsonProperty]
        public float zSpeed { get; set; }
    }
}
