using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Gimbal rotation speed per axis in 0.1 degree/s.
    /// </summary>
    public class BRIRERELGimbalSpeedRotationParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public short pitch { get; set; }

        [JsonProperty]
        public short yaw { get; set; }

        [JsonProperty]
        public short roll { get; set; }
    }
}
