using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Allowed range of one main controller chassis setting.
    /// </summary>
    public class DJIMCConfigParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float minValue { get; set; }

        [JsonProperty]
        public float maxValue { get; set; }
    }
}
