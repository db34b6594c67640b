using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Speed of each chassis wheel in rpm.
    /// </summary>
    public class BRIRERELChassisWheelSpeedParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public int frontLeft { get; set; }

        [JsonProperty]
        public int frontRight { get; set; }

        [JsonProperty]
        public int backLeft { get; set; }

        [JsonProperty]
        public int backRight { get; set; }
    }
}
