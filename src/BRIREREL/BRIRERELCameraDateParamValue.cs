/*
 * A parameter value holding a camera's local date and time as six integers, each written and read
 * by Newtonsoft.Json under its own lowercase property name.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Camera date and time, local.
    /// </summary>
    public class BRIRERELCameraDateParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public int year { get; set; }

        [JsonProperty]
        public int month { get; set; }

        [JsonProperty]
        public int day { get; set; }

        [JsonProperty]
        public int hour { get; set; }

        [JsonProperty]
        public int minute { get; set; }

        [JsonProperty]
        public int second { get; set; }
    }
}
