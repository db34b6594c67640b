using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Chassis move to a position relative to where it stands: metres and degrees.
    /// </summary>
    public class BRIRERELChassisPositionParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// BRIRERELTaskType value of the task.
        /// </summary>
        [JsonProperty]
        public int taskId { get; set; }

        /// <summary>
        /// BRIRERELTaskStopType: 0 runs the move, 1 cancels the running one.
        /// </summary>
        [JsonProperty]
        public int isCancel { get; set; }

        [JsonProperty]
        public int controlMode { get; set; }

        [JsonProperty]
        public float positionX { get; set; }

        [JsonProperty]
        public float positionY { get; set; }

        [JsonProperty]
        public float positionYaw { get; set; }
    }
}
