using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Result of a program upload or skill install.
    /// </summary>
    public class BRIRERELScratchCallbackParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Guid of the program.
        /// </summary>
        [JsonProperty]
        public string key { get; set; }

        [JsonProperty]
        public BRIRERELScratchResult resultCode { get; set; }
    }
}
