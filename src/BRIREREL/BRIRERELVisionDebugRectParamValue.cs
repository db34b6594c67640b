/*
 * Holds one vision draw request read from JSON through Newtonsoft's JsonProperty attributes: the
 * kind of shape, where it sits, how large it is and its colour.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A shape the vision module asks to draw over the video; colour components 0..1.
    /// </summary>
    public class BRIRERELVisionDebugRectParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELVisionDebugRectType type { get; set; }

        [JsonProperty]
        public float X { get; set; }

        [JsonProperty]
        public float Y { get; set; }

        [JsonProperty]
        public float Width { get; set; }

        [JsonProperty]
        public float Height { get; set; }

        /// <summary>
        /// R, G, B and A make up one colour, with A as its opacity.
        /// </summary>
        [JsonProperty]
        public float R { get; set; }

        [JsonProperty]
        public float G { get; set; }

        [JsonProperty]
        public float B { get; set; }

        [JsonProperty]
        public float A { get; set; }
    }
}
