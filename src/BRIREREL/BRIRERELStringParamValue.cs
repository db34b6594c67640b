using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A single text, {"value": "text"}, kept as the base class's string (StringValue).
    /// </summary>
    public class BRIRERELStringParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public string value
        {
            get { return StringValue; }
            set { Value = value; }
        }

        public BRIRERELStringParamValue()
        {
        }

        public BRIRERELStringParamValue(string value)
        {
            this.value = value;
        }
    }
}
