using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Country the Wi-Fi link follows the rules of.
    /// </summary>
    public class BRIRERELCountryCodeParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public string countryCode { get; set; }

        [JsonProperty]
        public bool isSupport5G { get; set; }
    }
}
