using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A rectangle the vision module found in the video image: centre and size, as fractions of
    /// the image; on a marker report, the id of the marker read.
    /// </summary>
    public class BRIRERELVisionRect
    {
        [JsonProperty]
        public float X { get; set; }

        [JsonProperty]
        public float Y { get; set; }

        [JsonProperty]
        public float Width { get; set; }

        [JsonProperty]
        public float Height { get; set; }

        [JsonProperty]
        public int ID { get; set; }
    }
}
