using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// State of the gimbal auto calibration.
    /// </summary>
    public class BRIRERELGimbalCalibrateStatusParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public GimbalCalibrationStatus status { get; set; }
    }
}
