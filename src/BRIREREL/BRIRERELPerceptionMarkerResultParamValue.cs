using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A point of the 1280x720 video image.
    /// </summary>
    public class BRIRERELMarkerPoint
    {
        [JsonProperty]
        public float x;

        [JsonProperty]
        public float y;
    }

    /// <summary>
    /// The four corners of the marker the robot recognised.
    /// </summary>
    public class BRIRERELPerceptionMarkerResultParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELMarkerPoint point1 { get; set; }

        [JsonProperty]
        public BRIRERELMarkerPoint point2 { get; set; }

        [JsonProperty]
        public BRIRERELMarkerPoint point3 { get; set; }

        [JsonProperty]
        public BRIRERELMarkerPoint point4 { get; set; }

        public BRIRERELPerceptionMarkerResultParamValue()
        {
            point1 = new BRIRERELMarkerPoint();
            point2 = new BRIRERELMarkerPoint();
            point3 = new BRIRERELMarkerPoint();
            point4 = new BRIRERELMarkerPoint();
        }
    }
}
