using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// State of the claw.
    /// </summary>
    public class BRIRERELClawStatusParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public int status { get; set; }
    }
}
