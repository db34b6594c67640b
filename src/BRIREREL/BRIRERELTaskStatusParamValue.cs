using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Progress of a task the robot runs (chassis move, gimbal move).
    /// </summary>
    public class BRIRERELTaskStatusParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELTaskType taskId { get; set; }

        [JsonProperty]
        public int percent { get; set; }

        [JsonProperty]
        public BRIRERELTaskStatus status { get; set; }
    }
}
