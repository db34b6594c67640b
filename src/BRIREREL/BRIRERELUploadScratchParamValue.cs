using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A program sent to the robot.
    /// </summary>
    public class BRIRERELUploadScratchParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public string guid { get; set; }

        [JsonProperty]
        public string sign { get; set; }

        [JsonProperty]
        public string rawContent { get; set; }

        /// <summary>
        /// Skill slot to install the program in; -1 uploads it only.
        /// </summary>
        [JsonProperty]
        public int SkillIndex { get; set; }
    }
}
