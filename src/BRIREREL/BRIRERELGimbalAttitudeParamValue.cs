using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Gimbal attitude in degrees and its angular speeds.
    /// </summary>
    public class BRIRERELGimbalAttitudeParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float pitch { get; set; }

        [JsonProperty]
        public float yaw { get; set; }

        [JsonProperty]
        public float roll { get; set; }

        /// <summary>
        /// Yaw relative to the chassis front.
        /// </summary>
        [JsonProperty]
        public float yawOpposite { get; set; }

        [JsonProperty]
        public float pitchSpeed { get; set; }

        [JsonProperty]
        public float yawSpeed { get; set; }

        [JsonProperty]
        public float rollSpeed { get; set; }
    }
}
