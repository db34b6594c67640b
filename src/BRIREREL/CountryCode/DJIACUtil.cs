namespace BRIREREL.CountryCode
{
    /// <summary>
    /// GPS degrees in the integer form the city list and the border files store: millionths of a
    /// degree.
    /// </summary>
    public static class DJIACUtil
    {
        public static int transGPS(float gps)
        {
            return (int)System.Math.Round(gps * 1000000.0);
        }
    }
}
