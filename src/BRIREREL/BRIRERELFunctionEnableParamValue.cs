/*
 * Holds a serialized list of feature on/off switches. SetFunctionEnable changes the entry for a
 * feature in place when one with that id exists, and appends a new entry only when none does, so
 * calls through it do not create a second entry for the same id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// 某个功能开关配置
    /// </summary>
    public class BRIRERELFunctionEnableInfo
    {
        /// <summary>
        /// 功能ID
        /// </summary>
        [JsonProperty]
        public BRIRERELRmEnableFunctionType id;

        /// <summary>
        /// 功能值
        /// </summary>
        [JsonProperty]
        public bool enable;
    }

    /// <summary>
    /// 功能开关参数值
    /// </summary>
    public class BRIRERELFunctionEnableParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// 功能开关列表
        /// </summary>
        [JsonProperty]
        public List<BRIRERELFunctionEnableInfo> list { get; set; }

        /// <summary>
        /// 设置某个功能的开关
        /// </summary>
        public void SetFunctionEnable(BRIRERELRmEnableFunctionType function, bool enable)
        {
            // The scan is linear and stops at the first match, so if the list already holds
            // duplicates, only the first one is changed.
            foreach(BRIRERELFunctionEnableInfo information in list)
            {
                if (information.id == function)
                {
                    information.enable = enable;
                    // The early return makes the append below run only when no entry matched.
                    return;
                }
            }

            // Example: with list holding {A, true}, a call with (B, false) appends {B, false},
            // while a call with (A, false) only flips A.
            BRIRERELFunctionEnableInfo end = new BRIRERELFunctionEnableInfo();
            end.id = function;
            end.enable = enable;
            list.Add(end);
        }

        /// <summary>
        /// BRIRERELFunctionEnableParamValue构造方法
        /// </summary>
        public BRIRERELFunctionEnableParamValue()
            :base()
        {
            // SetFunctionEnable iterates and adds without a null check, so list must not be null
            // when it runs.
            list = new List<BRIRERELFunctionEnableInfo>();
        }
    }
}
