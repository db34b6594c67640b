using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Arm end position to move to, in millimetres.
    /// </summary>
    public class BRIRERELArmControlParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public int x { get; set; }

        [JsonProperty]
        public int y { get; set; }
    }
}
