using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Signal quality of each SDR frequency point, in dB.
    /// </summary>
    public class DJISDRSNRParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public List<int> value { get; set; }

        public DJISDRSNRParamValue()
        {
            value = new List<int>();
        }
    }
}
