// Stand-in for the maker's country-code service: answers GET <base>/api/countrycode with the country
// of the caller's address, which the SERVER_COUNTRY_CODE setting gives for this machine, as
// {"result":{"country_code":".."}}; unset, the caller's country is unknown and the answer holds no code.
using System;

namespace ServerStandIn
{
    public static partial class Servers
    {
        public const string CountryCodePath = "/api/countrycode";
        public const string CountryCodeSetting = "SERVER_COUNTRY_CODE";

        static partial void AttachCountryCode()
        {
            Route(CountryCodePath, call =>
            {
                string code = Environment.GetEnvironmentVariable(CountryCodeSetting);
                return code == null ? "{\"result\":{}}" : "{\"result\":{\"country_code\":\"" + code + "\"}}";
            });
        }
    }
}
