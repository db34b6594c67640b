using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Current chassis follow mode.
    /// </summary>
    public class BRIRERELChassisModeParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public ChassisMode mode { get; set; }
    }
}
