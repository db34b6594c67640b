using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A log line of a running program.
    /// </summary>
    public class BRIRERELScratchExecuteStateParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Guid of the program.
        /// </summary>
        [JsonProperty]
        public string key { get; set; }

        [JsonProperty]
        public BRIRERELScratExecuteStatusLogLevel level { get; set; }

        [JsonProperty]
        public string message { get; set; }
    }
}
