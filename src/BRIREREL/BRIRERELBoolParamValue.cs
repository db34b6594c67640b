using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A single flag, {"value": true}. The flag is kept as the base class's string, so BoolValue
    /// and LongValue (1 or 0) read it too.
    /// </summary>
    public class BRIRERELBoolParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public bool value
        {
            get { return BoolValue; }
            set { Value = value ? "true" : "false"; }
        }

        public BRIRERELBoolParamValue()
        {
        }

        public BRIRERELBoolParamValue(bool value)
        {
            this.value = value;
        }
    }
}
