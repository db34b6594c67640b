using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// State of the program the robot runs and, while it runs, the block it is at.
    /// </summary>
    public class BRIRERELScratchStateParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELScratchState state { get; set; }

        /// <summary>
        /// Guid of the program.
        /// </summary>
        [JsonProperty]
        public string key { get; set; }

        [JsonProperty]
        public string blockId { get; set; }

        /// <summary>
        /// Values of the program's variables.
        /// </summary>
        [JsonProperty]
        public List<object> variables { get; set; }

        /// <summary>
        /// Contents of the program's lists.
        /// </summary>
        [JsonProperty]
        public List<object> lists { get; set; }

        /// <summary>
        /// Line of the program being run.
        /// </summary>
        [JsonProperty]
        public int blockExecuteState { get; set; }

        public BRIRERELScratchStateParamValue()
        {
            variables = new List<object>();
            lists = new List<object>();
        }
    }
}
