using Newtonsoft.Json;

namespace BRIREREL
{
    /// <summary>
    /// A hit on one armor plate.
    /// </summary>
    public class BRIRERELArmorUnderAttackParamValue : BRIRERELParamValue
    {
        /// <summary>
        /// Armor plate that was hit.
        /// </summary>
        [JsonProperty]
        public int index { get; set; }

        [JsonProperty]
        public BRIRERELArmorUnderAttackType attackType { get; set; }

        [JsonProperty]
        public int damage { get; set; }

        /// <summary>
        /// Player who hit.
        /// </summary>
        [JsonProperty]
        public int playerID { get; set; }

        /// <summary>
        /// Team of the player who hit.
        /// </summary>
        [JsonProperty]
        public int teamID { get; set; }

        [JsonProperty]
        public int micValue { get; set; }

        [JsonProperty]
        public int accValue { get; set; }
    }
}
