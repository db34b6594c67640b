/*
 * Pairs one signed activation request with its server reply, which stays null until a reply
 * arrives, for JSON caching.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELGamePadActivationInfo
    {
        [JsonProperty]
        public BRIRERELGamePadActivationRequestInfo Request { get; set; }
        [JsonProperty]
        public BRIRERELGamePadActivationResponseInfo Response { get; set; }

    }
}
