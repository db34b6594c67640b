/*
 * Turns a JSON reply from the device layer into a key, a sequence number, an error code and a
 * typed value. Succeeded means ErrorCode is 0. Empty input, a parse failure or a value that could
 * not be built sets ErrorCode to -1. The key's KeyPropertyAttribute names the value's concrete
 * class, so the payload is deserialized into the BRIRERELParamValue subclass that the key
 * declares.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL
{
    /// <summary>
    /// 返回值类
    /// </summary>
    public class BRIRERELResult
    {
        /// <summary>
        /// Key值
        /// </summary>
        public BRIRERELKeys Key { private set; get; }
        /// <summary>
        /// 请求
        /// </summary>
        public uint SequenceNumber { private set; get; }
        /// <summary>
        /// 数据值
        /// </summary>
        public BRIRERELParamValue Value { private set; get; }
        /// <summary>
        /// 错误码（0：成功，非0错误）
        /// </summary>
        public long ErrorCode { private set; get; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorDesc { private set; get; }

        /// <summary>
        /// 返回是否成功标识
        /// </summary>
        public bool Succeeded
        {
            get
            {
                return ErrorCode == 0;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BRIRERELResult(BRIRERELKeys key)
        {
            // Leaves ErrorCode at 0, so a result built this way reports success with a null Value.
            Key = key;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="jsonStr">Json数据</param>
        public BRIRERELResult(string jsonStr)
        {
            parseJsonData(jsonStr);
        }

        /// <summary>
        /// 解析Json数据
        /// </summary>
        /// <param name="str">Json数据</param>
        private void parseJsonData(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                ErrorCode = -1;
                ErrorDesc = "数据为空!";
                return;
            }
            try
            {
                JToken jObj = JToken.Parse(str);
                // Tag is read as long and cast to uint, which keeps its low 32 bits.
                SequenceNumber = (uint)jObj["Tag"].ToObject<long>();
                uint key = jObj["Key"].ToObject<uint>();
                Key = BRIRERELKeyHelper.GetKeyByKeyValue(key);

                ErrorCode = jObj["Error"].ToObject<long>();
                if (ErrorCode == 0)
                {
                    // Value is taken as raw JSON text, so a nested object is passed whole to
                    // CreateParamValueFromValue.
                    string value = jObj["Value"].ToString();
                    Value = CreateParamValueFromValue(value);
                    // When no object could be built, success is turned into failure, so this path
                    // never gives Succeeded with a null Value.
                    if (Value == null)
                        ErrorCode = -1;
                }
                else
                {
                    ErrorDesc = "命令执行超时或错误：" + ErrorCode;
                }
            }
            catch (Exception)
            {
                // Any exception, including a missing Tag, Key or Error field, marks the result as
                // failed. Fields read before the throw keep their values.
                ErrorCode = -1;
                ErrorDesc = "JSON数据解析错误！";
            }
            if (ErrorDesc != null)
                UnityEngine.Debug.Log("Error: " + ErrorDesc + "  Data:" + str);
        }
        /// <summary>
        /// 从字符串创建返回值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private BRIRERELParamValue CreateParamValueFromValue(string value)
        {
            BRIRERELParamValue obj = null;
            KeyPropertyAttribute prop = BRIRERELKeyHelper.GetKeyProperty(Key);
            if (prop != null)
            {
                //创建对象
                if (prop.DataType.IsSubclassOf(typeof(BRIRERELParamValue)))
                {
                    try
                    {
                        // An empty value string gives a default instance of the key's type instead
                        // of a failure.
                        if (string.IsNullOrEmpty(value))
                            obj = (BRIRERELParamValue)Activator.CreateInstance(prop.DataType);
                        else
                            obj = (BRIRERELParamValue)JsonConvert.DeserializeObject(value, prop.DataType);
                    }
                    catch (Exception err)
                    {
                        ErrorDesc = "Key(" + Key + ")创建对象失败！" + "Type:" + prop.DataType + " Exception:" + err.ToString();
                    }
                }
                else if (prop.DataType == typeof(void))
                {
                    // Keys whose declared data type is void get a plain base value that holds the
                    // raw text.
                    obj = new BRIRERELParamValue(value);
                }
                else
                {
                    ErrorDesc = "Key(" + Key + ")不是DJIParamValue的子类！" + "Type:" + prop.DataType;
                }
            }
            else
            {
                ErrorDesc = "Key(" + Key + ")属性未定义！";
            }
            return obj;
        }
    }
}
