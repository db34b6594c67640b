using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// State of the main controller IMU calibration.
    /// </summary>
    public class DJIIMUCalibrateStatusParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public IMUCalibrationStatus status { get; set; }
    }
}
