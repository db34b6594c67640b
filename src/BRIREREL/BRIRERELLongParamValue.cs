using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A single integer, {"value": n}. The number is kept as the base class's string, so
    /// LongValue, IntValue and BoolValue read it too.
    /// </summary>
    public class BRIRERELLongParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public long value
        {
            get { return LongValue; }
            set { Value = value.ToString(); }
        }

        public BRIRERELLongParamValue()
        {
        }

        public BRIRERELLongParamValue(long value)
        {
            this.value = value;
        }
    }
}
