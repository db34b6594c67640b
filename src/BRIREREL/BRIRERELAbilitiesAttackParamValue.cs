using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A skill aimed at a robot: which emitter sent it, the skill and the player who sent it.
    /// </summary>
    public class BRIRERELAbilitiesAttackParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Emitter (BRIRERELAbilitiesSendDevice bits).
        /// </summary>
        [JsonProperty]
        public int deviceID { get; set; }

        [JsonProperty]
        public int skillID { get; set; }

        [JsonProperty]
        public int playerID { get; set; }

        public BRIRERELAbilitiesAttackParamValue()
        {
        }

        public BRIRERELAbilitiesAttackParamValue(int deviceID, int skillID, int playerID)
        {
            this.deviceID = deviceID;
            this.skillID = skillID;
            this.playerID = playerID;
        }
    }
}
