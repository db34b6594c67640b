using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A list of integers; what each stands for depends on the key (device types, exception codes,
    /// game configuration).
    /// </summary>
    public class BRIRERELListParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public List<int> list { get; set; }

        public BRIRERELListParamValue()
        {
            list = new List<int>();
        }
    }
}
