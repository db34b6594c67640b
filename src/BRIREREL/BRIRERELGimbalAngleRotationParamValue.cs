using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Gimbal rotation by an angle (0.1 degree) within a time (ms).
    /// </summary>
    public class BRIRERELGimbalAngleRotationParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public short pitch { get; set; }

        [JsonProperty]
        public short yaw { get; set; }

        [JsonProperty]
        public short time { get; set; }
    }
}
