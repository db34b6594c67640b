/*
 * Parses a self-rank JSON reply into the inherited result, plus a data object holding the score
 * type, account, country and the user's rank. Any error is caught and logged.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace Module.Account
{
    public class GetUserGrowthDataSelfRankReturnEntity : UserGrowthDataReturnEntityBase
    {
        /// <summary>
        /// Created up front, so callers get a non-null data object even when parsing fails.
        /// </summary>
        public GetUserGrowthDataSelfRankReturnEntityData data = new GetUserGrowthDataSelfRankReturnEntityData();

        public GetUserGrowthDataSelfRankReturnEntity(string dataStr)
        {
            JObject JsonParseObj = null;
            try
            {
                JsonParseObj = (JObject)JsonConvert.DeserializeObject(dataStr);
                if (JsonParseObj != null)
                {
                    result.code = (int)JsonParseObj["result"]["code"];
                    result.message = (string)JsonParseObj["result"]["message"];

                    // The result is filled first, so a reply missing its data section still keeps
                    // its code and message. Fields after a throwing conversion stay unset.
                    data.scoreType = (string)JsonParseObj["data"]["scoreType"];
                    data.account = (string)JsonParseObj["data"]["account"];
                    data.country = (string)JsonParseObj["data"]["country"];
                    data.rank = (long)JsonParseObj["data"]["rank"];
                }
            }
            catch (Exception e)
            {
                Debug.LogError(" Parse Error: " + e.Message);
            }
        }
    }
}
