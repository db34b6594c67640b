using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Activation state kept by the game pad.
    /// </summary>
    public class BRIRERELGamePadActivationSettingsParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public string SerialNumber { get; set; }

        [JsonProperty]
        public bool IsActivated { get; set; }

        /// <summary>
        /// UTC seconds; 0 when not activated.
        /// </summary>
        [JsonProperty]
        public uint ActivateTime { get; set; }
    }
}
