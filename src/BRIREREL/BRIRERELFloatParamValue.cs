using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A single number with a fraction, {"value": 1.5}. The number is kept as the base class's
    /// string, so FloatValue and DoubleValue read it too.
    /// </summary>
    public class BRIRERELFloatParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float value
        {
            get { return FloatValue; }
            set { Value = value.ToString("R"); }
        }

        public BRIRERELFloatParamValue()
        {
        }

        public BRIRERELFloatParamValue(float value)
        {
            this.value = value;
        }
    }
}
