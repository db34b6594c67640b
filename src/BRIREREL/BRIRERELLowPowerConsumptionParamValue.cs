using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{

    /// <summary>
    /// 低功耗参数值
    /// </summary>
    public class BRIRERELLowPowerConsumptionParamValue : BRIRERELParamValue

    {
        /// <summary>
        /// 进入低功耗模式的适配器使能开关控制
        /// </summary>
        [JsonProperty]
        public Boolean enable { get; set; }

        /// <summary>
        /// 表示进入低功耗可计时时间
        /// </summary>
        [JsonProperty]
        public Int32 time { get; set; }




    }

}
