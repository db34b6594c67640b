using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Signal quality of one Wi-Fi channel.
    /// </summary>
    public class BRIRERELWiFiChannelSNR
    {
        [JsonProperty]
        public int channel;

        /// <summary>
        /// Signal in dBm, about -100..-30; above -70 is busy.
        /// </summary>
        [JsonProperty]
        public int value;
    }

    /// <summary>
    /// Signal quality of each Wi-Fi channel.
    /// </summary>
    public class BRIRERELWiFiSNRParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public List<BRIRERELWiFiChannelSNR> channels { get; set; }

        public BRIRERELWiFiSNRParamValue()
        {
            channels = new List<BRIRERELWiFiChannelSNR>();
        }
    }
}
