using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// The virtual stick word: four 11-bit stick channels, two control flags and the control mode
    /// packed into one number (layout in RealController.SendPose). It is sent as a number.
    /// </summary>
    public class BRIRERELRealControlParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public ulong value { get; set; }

        public BRIRERELRealControlParamValue()
        {
            EncodeType = BRIRERELParamValueType.Number;
        }

        public BRIRERELRealControlParamValue(ulong value)
            : this()
        {
            this.value = value;
        }

        public override ulong EncodeNumber()
        {
            return value;
        }
    }
}
