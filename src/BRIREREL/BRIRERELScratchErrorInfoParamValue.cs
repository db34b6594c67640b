using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Error a running program stopped on.
    /// </summary>
    public class BRIRERELScratchErrorInfoParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Guid of the program.
        /// </summary>
        [JsonProperty]
        public string key { get; set; }

        [JsonProperty]
        public int errorLine { get; set; }

        [JsonProperty]
        public string errorMsg { get; set; }
    }
}
