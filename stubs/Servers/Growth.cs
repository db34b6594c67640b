// Stand-in for the maker's user growth service: stores each user's growth values (by token and score type) and answers with the result block the app reads.
using System.Collections.Generic;

namespace ServerStandIn
{
    public static partial class Servers
    {
        public const string UpdateScorePath = "/api/growth/score/update";
        public const string DeleteScorePath = "/api/growth/score/delete";

        private static readonly Dictionary<string, long> sScores = new Dictionary<string, long>();

        static partial void AttachGrowth()
        {
            Route(UpdateScorePath, OnUpdateScore);
            Route(DeleteScorePath, OnDeleteScore);
        }

        /// <summary>The stored value of a user's score type (0 when none).</summary>
        public static long Score(string token, string scoreType)
        {
            lock (sSync)
            {
                long value;
                sScores.TryGetValue(token + "/" + scoreType, out value);
                return value;
            }
        }

        /// <summary>isCover "1" replaces the value, otherwise score is added; code 1 for a bad number.</summary>
        private static string OnUpdateScore(HttpCall call)
        {
            string token, type, score, cover;
            call.Form.TryGetValue("token", out token);
            call.Form.TryGetValue("scoreType", out type);
            call.Form.TryGetValue("score", out score);
            call.Form.TryGetValue("isCover", out cover);
            long value;
            if (!long.TryParse(score, out value))
            {
                return "{\"result\":{\"code\":1,\"message\":\"bad score\"}}";
            }
            lock (sSync)
            {
                string key = token + "/" + type;
                long old;
                sScores.TryGetValue(key, out old);
                sScores[key] = cover == "1" ? value : old + value;
            }
            return "{\"result\":{\"code\":0,\"message\":\"ok\"}}";
        }

        private static string OnDeleteScore(HttpCall call)
        {
            string token;
            call.Form.TryGetValue("token", out token);
            lock (sSync)
            {
                foreach (string key in new List<string>(sScores.Keys))
                {
                    if (key.StartsWith(token + "/"))
                    {
                        sScores.Remove(key);
                    }
                }
            }
            return "{\"result\":{\"code\":0,\"message\":\"ok\"}}";
        }
    }
}
