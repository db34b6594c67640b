using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{

    /// <summary>
    /// 文件信息参数值
    /// </summary>
    public class BRIRERELFileInfoParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        [JsonProperty]
        public String FilePath { get; set; }

        /// <summary>
        /// 文件ID
        /// </summary>
        [JsonProperty]
        public UInt32 FileID { get; set; }
    }
}
