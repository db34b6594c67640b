using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// Side the IMU calibration waits for.
    /// </summary>
    public class DJIIMUCalibrateCurrSideParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public IMUCalibrationCurrSide curr_side { get; set; }
    }
}
