/*
 * Parses a top-rank JSON reply into the result code and message, then the user's own rank, the
 * score type, the timestamp and a ranks array with one entry per element. Parsing runs top to
 * bottom inside one try, so a failure keeps every field already set and logs the error.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace Module.Account
{
    /// <summary>
    /// One leaderboard entry, filled from one element of the data.ranks array.
    /// </summary>
    public class GetUserGrowthDataTopRankReturnEntityDataRank
    {
        public string account;
        public string country;
        public long rank;
        public long score;
    }

    public class GetUserGrowthDataTopRankReturnEntityData : UserGrowthDataReturnEntityBase
    {
        /// <summary>
        /// Starts empty, so it stays empty or only partly filled if parsing stops.
        /// </summary>
        public List<GetUserGrowthDataTopRankReturnEntityDataRank> ranks = new List<GetUserGrowthDataTopRankReturnEntityDataRank>();
        public long userRank;
        public string scoreType;
        public long timestamp;
    }

    public class GetUserGrowthDataTopRankReturnEntity : UserGrowthDataReturnEntityBase
    {
        public GetUserGrowthDataTopRankReturnEntityData data = new GetUserGrowthDataTopRankReturnEntityData();

        public GetUserGrowthDataTopRankReturnEntity(string dataStr)
        {
            JObject JsonParseObj = null;
            try
            {
                JsonParseObj = (JObject)JsonConvert.DeserializeObject(dataStr);
                if (JsonParseObj != null)
                {
                    result.code = (int)JsonParseObj["result"]["code"];
                    result.message = (string)JsonParseObj["result"]["message"];

                    data.userRank = (long)JsonParseObj["data"]["userRank"];
                    data.scoreType = (string)JsonParseObj["data"]["scoreType"];
                    data.timestamp = (long)JsonParseObj["data"]["timestamp"];
                    // Entries are appended in array order. A missing or non-numeric rank or score
                    // throws before Add, which drops that element and all later ones.
                    foreach (JToken child in JsonParseObj["data"]["ranks"].Children())
                    {
                        GetUserGrowthDataTopRankReturnEntityDataRank item = new GetUserGrowthDataTopRankReturnEntityDataRank();
                        item.account = (string)child["account"];
                        item.country = (string)child["country"];
                        item.rank = (long)child["rank"];
                        item.score = (long)child["score"];

                        data.ranks.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(" Parse Error: " + e.Message);
            }
        }
    }
}
