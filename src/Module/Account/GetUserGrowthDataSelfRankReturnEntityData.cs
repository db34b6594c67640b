namespace Module.Account
{
    /// <summary>
    /// The user's own place in a growth-data ranking.
    /// </summary>
    public class GetUserGrowthDataSelfRankReturnEntityData
    {
        public string scoreType;
        public string account;
        public string country;
        public long rank;
    }
}
