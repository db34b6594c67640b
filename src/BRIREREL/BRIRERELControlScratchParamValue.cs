using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Start, stop or delete a program on the robot.
    /// </summary>
    public class BRIRERELControlScratchParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELControlScratchType type { get; set; }

        [JsonProperty]
        public string guid { get; set; }

        [JsonProperty]
        public string sign { get; set; }
    }
}
