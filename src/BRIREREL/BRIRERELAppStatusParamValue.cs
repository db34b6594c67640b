/*
 * JSON parameter value holding an app's current page, scene and device; the one-argument
 * constructor presets only the device, so page and scene keep their enum defaults.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    public class BRIRERELAppStatusParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELAppPage currentPage { get; set; }
        [JsonProperty]
        public BRIRERELAppSupportedDevice deviceName { get; set; }
        [JsonProperty]
        public BRIRERELAppScene currentScene { get; set; }
        
        public BRIRERELAppStatusParamValue() { }

        public BRIRERELAppStatusParamValue(BRIRERELAppSupportedDevice deviceType)
        {
            deviceName = deviceType;
        }
    }
}
