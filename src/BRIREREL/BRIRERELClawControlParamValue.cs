using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Claw command on the stick scale: 364..1684, neutral 1024.
    /// </summary>
    public class BRIRERELClawControlParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public ushort OpenAndClose { get; set; }

        [JsonProperty]
        public ushort UpAndDown { get; set; }
    }
}
