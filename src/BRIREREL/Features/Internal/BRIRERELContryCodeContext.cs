/*
 * Keeps one country code and the source it came from, and lets a new value replace it only when
 * its source ranks at least as high, judged by comparing BRIRERELCountryCodeSource values. The
 * constructor seeds it from the stored value (default "US") and then starts the other sources: a
 * network lookup when online, the SIM card, and a one-shot GPS fix. The GPS area lookup runs on a
 * worker thread and returns to the main thread. Each accepted change is stored in player prefs and
 * announced through OnCountryCodeChanged.
 */
namespace BRIREREL.Features.Internal
{
    using System;
    using Base.TOOL;
    using CountryCode;
    using UnityEngine;
    using UnityEngine.Networking;

    using System.Threading;

    public class BRIRERELContryCodeContext
    {
        public string CountryCode {get; set;}
        public BRIRERELCountryCodeSource Source {get; set;}
        private CoroutineTool mCoroutineTool;
        private BRIRERELAreaCodeGetter mAreaCodeGetter;

        private const string kCountryCodeCacheKey = "kCountryCodeCacheKey";

        public event Action<string> OnCountryCodeChanged;

        public BRIRERELContryCodeContext()
        {
            Source = BRIRERELCountryCodeSource.Unknown;

            var cache_country_code = BRIRERELPlayerPrefs.GetString(kCountryCodeCacheKey, "US");

            UpdateCountryCode(cache_country_code, BRIRERELCountryCodeSource.LocalCache);

            mCoroutineTool = CoroutineTool.CreateCoroutineTool("BRIRERELContryCodeContext");
            mAreaCodeGetter = LOGIC.LogicRoot.Instance.gameObject.AddComponent<BRIRERELAreaCodeGetter>();

            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnReachabilityChanged;

            OnReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);

            mCoroutineTool.StartCoroutine(StartLocationService());

            GetCountryCodeBySIMCard();
        }

        /// <summary>
        /// Lets callers supply coordinates; a (0, 0) point is dropped, otherwise the lookup runs on
        /// a new thread as in StartLocationService.
        /// </summary>
        public void UpdateCountryCodeWithLocation(float latitude, float longitude)
        {
            DJIGPSLocation location = new DJIGPSLocation(latitude, longitude);

            if(!location.IsValid())
            {
                return;
            }

            Thread thread = new Thread(GetCountryCodeByGPS);
            thread.Start(location);
        }

        public void UpdateCountryCodeWithString(string countryCode)
        {
            UpdateCountryCode(countryCode, BRIRERELCountryCodeSource.Custom);
        }

        #region private method

        /// <summary>
        /// Network lookups start only while the code comes from the stored value or from nowhere,
        /// so a SIM, GPS or custom value is not re-queried on reconnect.
        /// </summary>
        private void OnReachabilityChanged(bool reachable)
        {
            if (reachable)
            {
                if (Source == BRIRERELCountryCodeSource.LocalCache || Source == BRIRERELCountryCodeSource.Unknown)
                {
                    mCoroutineTool.StartCoroutine(GetCountryCodeByNetwork());
                }
            }
        }

        /// <summary>
        /// Queries the country code service with a 5 second timeout and reads result.country_code
        /// from the JSON reply. HTTP or network errors end silently; parse errors are only logged.
        /// </summary>
        private System.Collections.IEnumerator GetCountryCodeByNetwork()
        {
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "Get Country Code By Network...");

            var service = BRIRERELServerURLManager.defaultManager();

            var url = service.GetURLString(BRIRERELServerURL.CountryCode, false);

            UnityWebRequest request = UnityWebRequest.Get(url);

            request.timeout = 5;

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                yield break;
            }

            try {
                //解析返回结果
                var jsonObj = Newtonsoft.Json.Linq.JToken.Parse(request.downloadHandler.text);

                var country_code = jsonObj["result"]["country_code"].ToString();

                UpdateCountryCode(country_code, BRIRERELCountryCodeSource.Network);
            }
            catch(Exception e)
            {
                Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "Get Country Code By Network Error: " + e.Message);
            }

            yield return true;
        }

        /// <summary>
        /// Reads the code from the native controller; an empty value leaves the current one in
        /// place.
        /// </summary>
        private void GetCountryCodeBySIMCard()
        {
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "Get Country Code By SIM Card...");

            var src = BRIRERELControllerManager.Instance().GetNativeController().GetCountryCodeFromSIM();

            if(string.IsNullOrEmpty(src))
            {
                return;
            }

            UpdateCountryCode(src, BRIRERELCountryCodeSource.SIMCard);
        }

        /// <summary>
        /// Runs on a worker thread. The lock serialises area lookups from concurrent threads, and
        /// an accepted code is handed to the main thread, where UpdateCountryCode writes player
        /// prefs and raises the event.
        /// </summary>
        private void GetCountryCodeByGPS(object info)
        {
            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "Get Country Code By GPS...");

            DJIGPSLocation loc = (DJIGPSLocation)info;

            if(!loc.IsValid())
            {
                return;
            }

            Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "Get Location: {" + loc.Latitude + ", " + loc.Longitude + "}");

            lock(this)
            {
                AreaCodeGetterResult ret = mAreaCodeGetter.getAreaCodeByGPS(loc.Latitude, loc.Longitude);

                if(ret != null && !string.IsNullOrEmpty(ret.ac))
                {
                    ValnoRex.BRIRERELThreading.DispatchOnMainThread(() =>
                    {
                        UpdateCountryCode(ret.ac, BRIRERELCountryCodeSource.GPS);
                    });
                }
            }
        }

        /// <summary>
        /// Starts Unity's location service only if both the GPS setting and the user's permission
        /// allow it. It polls every 0.5 s for up to 20 s (40 polls), and on success takes the last
        /// reading once for a GPS lookup. The service is stopped on every path that started it.
        /// </summary>
        private System.Collections.IEnumerator StartLocationService()
        {
            yield return new WaitForEndOfFrame();

            bool enable = COMMON.SettingManager.GetValue<bool>("System", "GPS");

            if(!enable)
            {
                yield break;
            }

            if(!Input.location.isEnabledByUser)
            {
                yield break;
            }

            Input.location.Start();

            var TimeOut = 20.0f;

            while (Input.location.status == LocationServiceStatus.Initializing)
            {
                yield return new WaitForSeconds(0.5f);

                TimeOut -= 0.5f;

                if(TimeOut <= 0.0f)
                {
                    Input.location.Stop();
                    yield break;
                }
            }

            if(Input.location.status == LocationServiceStatus.Running)
            {
                DJIGPSLocation location = new DJIGPSLocation(Input.location.lastData.latitude, Input.location.lastData.longitude); 

                Thread thread = new Thread(GetCountryCodeByGPS);
                thread.Start(location);
            }

            Input.location.Stop();
        }

        /// <summary>
        /// Empty codes are ignored. A source replaces the current one when its enum value is not
        /// greater, and Source moves to it even if the code is unchanged; only a real change is
        /// saved and announced.
        /// </summary>
        private void UpdateCountryCode(string countryCode, BRIRERELCountryCodeSource source)
        {
            if(string.IsNullOrEmpty(countryCode))
            {
                return;
            }

            if(Source >= source)
            {
                Debug.Log(BRIRERELConstant.RDK_LOG_TAG + "Country Code Updated By " + source + ": CountryCode = " + countryCode);

                Source = source;

                if (CountryCode != countryCode)
                {
                    CountryCode = countryCode;

                    BRIRERELPlayerPrefs.SetString(kCountryCodeCacheKey, countryCode);

                    if (OnCountryCodeChanged != null)
                    {
                        OnCountryCodeChanged(countryCode);
                    }
                }
            }
        }

        #endregion

        #region internal class

        /// <summary>
        /// Coordinate pair passed to the worker thread.
        /// </summary>
        class DJIGPSLocation
        {
            public float Latitude {get; set;}

            public float Longitude {get; set;}

            public DJIGPSLocation(float lat, float lng)
            {
                Latitude = lat;
                Longitude = lng;
            }

            /// <summary>
            /// Both coordinates within 0.000001 of zero count as no location; either one away from
            /// zero is valid, e.g. (0, 12.5).
            /// </summary>
            public bool IsValid()
            {
                if(Math.Abs(Latitude) < 0.000001 && Math.Abs(Longitude) < 0.000001)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion
    }
}
