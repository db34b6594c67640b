// Stand-in for the maker's country-code service: answers GET <base>/api/countrycode with the country
// it is told, as {"result":{"country_code":".."}}; on loopback the caller's country is unknown
// until then, and the answer holds no code.
namespace ServerStandIn
{
    public static partial class Servers
    {
        public const string CountryCodePath = "/api/countrycode";

        /// <summary>The country code it answers with (none by default).</summary>
        public static string CountryCode { get; set; }

        static partial void AttachCountryCode()
        {
            Route(CountryCodePath, call => CountryCode == null ? "{\"result\":{}}" : "{\"result\":{\"country_code\":\"" + CountryCode + "\"}}");
        }
    }
}
