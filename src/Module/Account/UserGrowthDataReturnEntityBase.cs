namespace Module.Account
{
    /// <summary>
    /// The result block every growth-data service reply carries: code 0 is success.
    /// </summary>
    public class UserGrowthDataReturnEntityResult
    {
        public int code;
        public string message;
    }

    public class UserGrowthDataReturnEntityBase
    {
        public UserGrowthDataReturnEntityResult result = new UserGrowthDataReturnEntityResult();
    }
}
