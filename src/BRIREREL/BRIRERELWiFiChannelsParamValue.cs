using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// The Wi-Fi channel numbers the robot may use.
    /// </summary>
    public class BRIRERELWiFiChannelsParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public List<int> channels { get; set; }

        public BRIRERELWiFiChannelsParamValue()
        {
            channels = new List<int>();
        }
    }
}
