using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// How a gun fires.
    /// </summary>
    public class BRIRERELWaterGunFireModeParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELGunType type { get; set; }

        [JsonProperty]
        public BRIRERELWaterGunFireMode mode { get; set; }

        /// <summary>
        /// Shots of a burst or the interval (ms) of continuous fire.
        /// </summary>
        [JsonProperty]
        public uint param { get; set; }
    }
}
