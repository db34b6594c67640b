/*
 * Turns the growth-data service's JSON reply text into the shared result block by reading code and
 * message from the reply's result object. Any parse or cast failure, including a missing result
 * object, is only logged, leaving the block at its defaults.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace Module.Account
{
    public class UpdateOrGetUserGrowthDataReturnEntity : UserGrowthDataReturnEntityBase
    {
        public UpdateOrGetUserGrowthDataReturnEntity(string dataStr)
        {
            try
            {
                JObject JsonParseObj = (JObject)JsonConvert.DeserializeObject(dataStr);
                if (JsonParseObj != null)
                {
                    result.code = (int)JsonParseObj["result"]["code"];
                    result.message = (string)JsonParseObj["result"]["message"];
                }
            }
            catch (Exception e)
            {
                Debug.LogError(" Parse Error: " + e.Message);
            }
        }
    }
}
