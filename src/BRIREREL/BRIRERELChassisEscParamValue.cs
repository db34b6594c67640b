using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// State of one chassis motor ESC.
    /// </summary>
    public class BRIRERELChassisEscParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Speed in rpm.
        /// </summary>
        [JsonProperty]
        public int speed { get; set; }

        /// <summary>
        /// Angle in degrees.
        /// </summary>
        [JsonProperty]
        public float degree { get; set; }
    }
}
