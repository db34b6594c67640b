/*
 * A parameter value whose x, y and z floats Newtonsoft.Json writes and reads under those same
 * lowercase names.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Three float components.
    /// </summary>
    public class BRIRERELVector3DFloatParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float x { get; set; }

        [JsonProperty]
        public float y { get; set; }

        [JsonProperty]
        public float z { get; set; }
    }
}
