using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{

    /// <summary>
    /// 灯效更新参数值
    /// </summary>
    public class DJILEDColorParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 需要描述的设备ID掩码
        /// Bit0（白色）：1->需要修改
        /// Bit1（白色）：1->需要修改
        /// Bit2（白色）：1->需要修改
        /// Bit3（白色）：1->需要修改
        /// Bit0（有色）：1->需要修改
        /// Bit1（有色）：1->需要修改
        /// Bit2（有色）：1->需要修改
        /// Bit3（有色）：1->需要修改
        /// </summary>
        [JsonProperty]
        public DJILEDDeviceIDMask deviceID { get; set; }
        /// <summary>
        /// 灯状模式
        /// </summary>
        [JsonProperty]
        public DJILEDFlashMode flashMode { get; set; }
        /// <summary>
        /// 灯效控制模式
        /// </summary>
        [JsonProperty]
        public DJILEDControlMode controlMode { get; set; }
        /// <summary>
        /// LED RED
        /// </summary>
        [JsonProperty]
        public byte R { get; set; }
        /// <summary>
        /// LED GREEN
        /// </summary>
        [JsonProperty]
        public byte G { get; set; }
        /// <summary>
        /// LED BLUE
        /// </summary>
        [JsonProperty]
        public byte B { get; set; }
        /// <summary>
        /// 非立即变化模式下：灯效轮流执行次数
        /// </summary>
        [JsonProperty]
        public byte loopCount { get; set; }
        /// <summary>
        /// 灯效控制参数1
        /// </summary>
        [JsonProperty]
        public UInt16 time1 { get; set; }
        /// <summary>
        /// 灯效控制参数2
        /// </summary>
        [JsonProperty]
        public UInt16 time2 { get; set; }

    }
}
