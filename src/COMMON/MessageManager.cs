/*
 * Turns a packed 32-bit message code into a readable entry: the bits are split into module, type
 * and code fields, and a localized description is looked up. A shared static list of inclusive
 * ranges lets a whole block of codes share one translation key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// 异常消息处理基类
    /// </summary>
    public class MessageEntity
    {
        /// <summary>
        /// 模块ID
        /// </summary>
        public int ModuleId;
        /// <summary>
        /// 异常码
        /// </summary>
        public int MessageCode;
        /// <summary>
        /// 异常说明
        /// </summary>
        public string Description;
        /// <summary>
        /// 消息多语言ID
        /// </summary>
        public string MessageId;
        /// <summary>
        /// 消息类型
        /// </summary>
        public int MessageType;


        /// <summary>
        /// 10进制的16进制形式的int值
        /// </summary>
        public int intData;

        /// <summary>
        /// 根据intData
        /// </summary>
        /// <param name="data"></param>
        public void InitByIntData(int data)
        {
            this.intData = data;
            // Bit layout, traced for data 0x00025003: MessageCode is the low 8 bits (3); ModuleId
            // is the high 16 bits shifted down (2); MessageType is bits 14–15, (0x5003 & 0xC000)
            // >> 14 = 1; MessageId is "0x00025003".
            MessageCode = data & 0x00ff;
            ModuleId = (int)((data & 0xffff0000) >> 16);
            MessageType = (data & 0xC000) >> 14;
            MessageId = "0x" + data.ToString("X8");
            Debug.Log("messageID:"+ MessageId);
            Description = Languages.GetTextByKey("exception_" + MessageId);
            // scopeValues is static and shared by all entries; null means no ranges apply. This
            // check runs after the direct lookup, so a matching range replaces even a found direct
            // text. When ranges overlap, the last matching one wins, and its key is built from the
            // range start.
            if (scopeValues != null)
            {
                for (int i = 0; i < scopeValues.Count; i++)
                {
                    if (data >= scopeValues[i].Item1 && data <= scopeValues[i].Item2)
                    {
                        Description = Languages.GetTextByKey("exception_" + "0x" + scopeValues[i].Item1.ToString("X8"));
                    }
                }
            }
            // A lookup result beginning with "key:" is treated as unresolved, and the generic
            // "exception_unknown" text is used with "XXX" replaced by the hex MessageId.
            if (Description.StartsWith("key:", System.StringComparison.Ordinal))
            {
                Description = Languages.GetTextByKey("exception_unknown").Replace("XXX", MessageId);
            }

            // The decimal MessageCode is prefixed last, so every description, including the
            // fallback, reads like "[#3]…".
            Description = "[#" + MessageCode + "]" + Description;
        }

        /// <summary>
        /// Each pair is an inclusive range of raw codes: Item1 is the lower bound and Item2 the
        /// upper bound.
        /// </summary>
        public static List<MyTuple<int,int>> scopeValues;

        public MessageEntity(int data)
        {
            InitByIntData(data);
        }
    }

    /// <summary>
    /// A minimal mutable pair, used here to hold the inclusive code ranges in
    /// MessageEntity.scopeValues.
    /// </summary>
    public class MyTuple<T1, T2>
    {
        public T1 Item1;
        public T2 Item2;
        public MyTuple(T1 t1,T2 t2)
        {
            Item1 = t1;
            Item2 = t2;
        }
    }
}
