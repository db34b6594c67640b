/*
 * Holds one key value received as a string, along with bool, long and float readings derived from
 * it. Setting Value reparses those readings, so every numeric getter reflects the last string set.
 * Decode fills Value from a JSON object's value field. Encode writes that same shape for the base
 * type and serializes subclasses whole.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// Key参数值类
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELParamValue
    {

        /// <summary>
        /// Until Value is first set, all readings stay at false and 0.
        /// </summary>
        private string mStringValue = "";
        
        private bool mBoolValue;
        private float mFloatValue;
        private long mLongValue;
        /// <summary>
        /// 对象类型
        /// </summary>
        public BRIRERELParamValueType EncodeType { get; set; }
        /// <summary>
        /// 字符串值
        /// </summary>
        public string Value
        {
            set{
                mStringValue = value;
                Parse();
            }
            get{
                return mStringValue;
            }
        }
        public bool BoolValue
        {
            get
            {
                return mBoolValue;
            }
        }
        public int IntValue
        {
            get{
                // The long reading is truncated to 32 bits; for example, 4294967297 gives 1.
                return (int)mLongValue;
            }
        }
        public long LongValue
        {
            get
            {
                return mLongValue;
            }
        }

        public float FloatValue
        {
            get
            {
                return mFloatValue;
            }
        }
        public double DoubleValue
        {
            get
            {
                // Returns the float reading widened to double, so it has only float precision; for
                // example, "0.1" does not give exactly 0.1.
                return mFloatValue;
            }
        }
        /// <summary>
        /// 字符串值
        /// </summary>
        public string StringValue
        {
            get
            {
                return Value;
            }
        }

        public bool IsValid { get; set; }


        /// <summary>
        /// 构造函数
        /// </summary>
        public BRIRERELParamValue()
        {
            EncodeType = BRIRERELParamValueType.String;
        }
        public BRIRERELParamValue(string value)
        {
            // This constructor and the long one leave EncodeType at its default enum value,
            // String, so the value is sent as its JSON text.
            Value = value;
        }
        public BRIRERELParamValue(long value)
        {
            Value = value.ToString();
        }
        /// <summary>
        /// 分析字符串成数据
        /// </summary>
        private void Parse()
        {
            // A null or empty string resets every reading to false and 0.
            if (string.IsNullOrEmpty(mStringValue))
            {
                mBoolValue = false;
                mLongValue = 0;
                mFloatValue = 0;
                return;
            }

            // bool.TryParse accepts "true" and "false" in any case and maps them to 1 or 0. "42"
            // falls through and gives long 42, bool true and float 42. "-3" gives bool false,
            // because only positive numbers count as true.
            if (bool.TryParse(mStringValue, out mBoolValue))
            {
                mLongValue = mBoolValue ? 1 : 0;
                mFloatValue = mBoolValue ? 1 : 0;
                return;
            }
            if (long.TryParse(mStringValue, out mLongValue))
            {
                mBoolValue = mLongValue > 0;
            }
            else
            {
                // A non-integer such as "2.5" gives long 0 and bool false, but float 2.5 where the
                // current culture uses a dot as the decimal separator.
                mLongValue = 0;
                mBoolValue = false;
            }
            if(!float.TryParse(mStringValue,out mFloatValue))
                mFloatValue = 0;
        }
        /// <summary>
        /// 转换成字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return mStringValue;
        }

        /// <summary>
        /// 解码
        /// </summary>
        /// <param name="strValue">编码数据</param>
        /// <returns></returns>
        public virtual bool Decode(string strValue)
        {
            // Empty input sets Value to null, which Parse treats as empty. The method returns true
            // on every path, so callers can detect bad JSON only through IsValid.
            if (string.IsNullOrEmpty(strValue))
            {
                Value = null;
                return true;
            }
            try
            {
                JToken jObj = JToken.Parse(strValue);
                // A missing value field makes this line throw and go to the catch, which leaves
                // Value unchanged.
                Value = jObj["value"].ToObject<string>();
                Debug.Log("RM: Decode succeeded: " + Value);
                IsValid = true;
                return true;
            }
            catch (Exception)
            {
                Debug.Log("RM: Decode failed: " + strValue);

                IsValid = false;
            }
            return true;
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public virtual string Encode()
        {
            try
            {
                // Only the exact base type is wrapped as {"value": text}. A subclass is serialized
                // with its own opted-in properties. Any exception returns null.
                if (GetType() == typeof(BRIRERELParamValue))
                    return new JObject { { "value", mStringValue } }.ToString(Formatting.None);
                return JsonConvert.SerializeObject(this, Formatting.None);
            }
            catch (Exception err)
            {
                Debug.Log("Error: Encode Exception " + err.ToString());
                return null;
            }
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public virtual IntPtr EncodeStruct()
        {
            return IntPtr.Zero;
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public virtual ulong EncodeNumber()
        {
            return 0;
        }
    }
}
