namespace BRIREREL.CountryCode
{
    /// <summary>
    /// A looked-up area code and how it was found (inside a border polygon, or the nearest city's).
    /// </summary>
    public class AreaCodeGetterResult
    {
        public int type;
        public string ac;

        public AreaCodeGetterResult(int type, string ac)
        {
            this.type = type;
            this.ac = ac;
        }
    }
}
