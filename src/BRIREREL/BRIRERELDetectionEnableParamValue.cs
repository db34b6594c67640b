using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Vision functions switched on.
    /// </summary>
    public class BRIRERELDetectionEnableParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELDetectionType type { get; set; }
    }
}
