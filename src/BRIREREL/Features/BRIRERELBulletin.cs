/*
 * Fetches, caches and serves bulletins in several languages. On Awake the manager becomes the
 * shared instance and restores the cached per-language lists; on Start it watches network
 * reachability and, whenever the network becomes reachable, posts a signed JSON request for the
 * bulletin namespace. A response with result code 0 is split per language by
 * BRIRERELBulletin.FromString, merged with the read flags already held, stripped of expired
 * entries, sorted newest first and saved back to the cache. Only then does the manager stop
 * watching reachability, so a failed fetch is retried on the next reachable change. Listeners
 * learn of each replaced list through OnBulltinUpdated.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

using Base.AppService;
using BRIREREL.CountryCode;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Base.TOOL;

namespace BRIREREL.Features
{
    #region Ext
    /// <summary>
    /// Request body serialized by Newtonsoft.Json in IFetchBulletinsData; the field names are the
    /// JSON keys sent to the server.
    /// </summary>
    [Serializable]
    public class BRIRERELBulletinRequestParam
    {
        public string app_name = "";
        public string env = "";
        public string user_id = "";
        public string device_uuid = "";
        public string country = "";
        public string platform = "";
        public string platform_version = "";
        public string app_version = "";
        public List<string> namespaces = new List<string>();
        public string extra;
    }
    #endregion

    /// <summary>
    /// One bulletin in one language; one server entry yields one object per language, all sharing
    /// the GUID.
    /// </summary>
    public class BRIRERELBulletin
    {
        public string GUID { get; internal set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public string Link { get; set; }

        /// <summary>
        /// Seconds since 1970 as parsed from the server; Expired compares ExpiredDate with the
        /// current UTC seconds, and Sort orders by PublicDate.
        /// </summary>
        public ulong PublicDate { get; set; }

        public ulong ExpiredDate { get; set; }

        public COMMON.BRIRERELLanguageType Language { get; set; }

        /// <summary>
        /// Local flag, not sent by the server; OnFetchCompleted carries it over on refresh, and the
        /// cache persists it.
        /// </summary>
        public bool HasRead { get; set; }

        public BRIRERELBulletin(string guid)
        {
            GUID = guid;
        }

        /// <summary>
        /// Parses one bulletin JSON object: guid, public_time and expired_time are shared, and each
        /// language key that holds an object with title, content and an optional link becomes a
        /// bulletin. 'cn' and 'jp' map to zh and ja, and every enum name is then tried as a key as
        /// well, so one language may be produced twice; callers drop duplicates by GUID. Missing
        /// required fields or non-numeric times throw, and empty input gives an empty list.
        /// </summary>
        public static List<BRIRERELBulletin> FromString(string data)
        {
            List<BRIRERELBulletin> bulletins = new List<BRIRERELBulletin>();
            if (!string.IsNullOrEmpty(data))
            {
                JObject root = (JObject)JsonConvert.DeserializeObject(data);
                string guid = root["guid"].ToString();
                string publicDate = root["public_time"].ToString();
                string expiredDate = root["expired_time"].ToString();
                ulong publicDay = ulong.Parse(publicDate);
                ulong expiredDay = ulong.Parse(expiredDate);

                JToken cn = root["cn"];
                if (cn != null)
                {
                    JObject zh = (JObject)JsonConvert.DeserializeObject(cn.ToString());
                    BRIRERELBulletin brirerelBulletin = new BRIRERELBulletin(guid);
                    brirerelBulletin.Language = COMMON.BRIRERELLanguageType.zh;
                    brirerelBulletin.Title = zh["title"].ToString();
                    brirerelBulletin.Content = zh["content"].ToString();
                    brirerelBulletin.PublicDate = publicDay;
                    brirerelBulletin.ExpiredDate = expiredDay;
                    if (zh["link"] != null)
                    {
                        brirerelBulletin.Link = zh["link"].ToString();
                    }
                    bulletins.Add(brirerelBulletin);
                }

                JToken jp = root["jp"];
                if (jp != null)
                {
                    JObject ja = (JObject)JsonConvert.DeserializeObject(jp.ToString());
                    BRIRERELBulletin brirerelBulletin = new BRIRERELBulletin(guid);
                    brirerelBulletin.Language = COMMON.BRIRERELLanguageType.ja;
                    brirerelBulletin.Title = ja["title"].ToString();
                    brirerelBulletin.Content = ja["content"].ToString();
                    brirerelBulletin.PublicDate = publicDay;
                    brirerelBulletin.ExpiredDate = expiredDay;
                    if (ja["link"] != null)
                    {
                        brirerelBulletin.Link = ja["link"].ToString();
                    }
                    bulletins.Add(brirerelBulletin);
                }

                // Enum names are used directly as JSON keys; for example, a value named zh is
                // looked up under 'zh'.
                foreach (COMMON.BRIRERELLanguageType type in Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
                {
                    JToken item = root[type.ToString()];
                    if (item != null)
                    {
                        JObject jsonObj = (JObject)JsonConvert.DeserializeObject(item.ToString());
                        if (jsonObj != null)
                        {
                            BRIRERELBulletin brirerelBulletin = new BRIRERELBulletin(guid);
                            brirerelBulletin.Language = type;
                            brirerelBulletin.Title = jsonObj["title"].ToString();
                            brirerelBulletin.Content = jsonObj["content"].ToString();
                            brirerelBulletin.PublicDate = publicDay;
                            brirerelBulletin.ExpiredDate = expiredDay;
                            if (jsonObj["link"] != null)
                            {
                                brirerelBulletin.Link = jsonObj["link"].ToString();
                            }
                            bulletins.Add(brirerelBulletin);
                        }
                    }
                }
            }
            return bulletins;
        }

        /// <summary>
        /// True once the current UTC second is at or past ExpiredDate; for example, ExpiredDate
        /// 1000 counts as expired at second 1000.
        /// </summary>
        public bool Expired()
        {
            ulong curDay = BRIRERELHelper.UTCTimeFrom1970InSeconds();
            if (curDay >= ExpiredDate)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Identity is the GUID alone, ignoring language, so List.Contains in ParseServerData
        /// treats entries with the same GUID as duplicates.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BRIRERELBulletin)
            {
                BRIRERELBulletin bulletin = obj as BRIRERELBulletin;
                if (GUID == bulletin.GUID)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Hashes the GUID, the same value Equals compares, so equal bulletins hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return GUID.GetHashCode();
        }
    }

    public class BRIRERELBulletinManager : MonoBehaviour
    {
        /// <summary>
        /// Only the name matters, because it is sent as the env field; Awake fixes it to PROD.
        /// </summary>
        private enum BRIRERELBulletinEnvironment
        {
            DEV,
            TEST,
            STAG,
            PRE_PROD,
            PROD
        }

        private const string kBulletinNamespace = "Bulletin";
        /// <summary>
        /// PlayerPrefs key under which the whole language dictionary is stored as JSON.
        /// </summary>
        private const string kBulletingCacheKey = "4e0ec5fe-ae7a-7acf14e36d80";

        /// <summary>
        /// Current bulletins per language, each list sorted newest first with expired entries
        /// removed; a cache load or a fetch replaces the lists.
        /// </summary>
        private Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>> mBulletins = new Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>>();

        private BRIRERELBulletinEnvironment mEnvironment;

        /// <summary>
        /// Raised with a language and its full list after a cache load, a fetch or a change to a
        /// read flag.
        /// </summary>
        public event Action<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>> OnBulltinUpdated;

        /// <summary>
        /// Last instance to run Awake; DefaultManager returns null before any instance has run it.
        /// </summary>
        private static BRIRERELBulletinManager s_BulletinManager;

        public static BRIRERELBulletinManager DefaultManager()
        {
            return s_BulletinManager;
        }

        void Awake()
        {
            s_BulletinManager = this;

            // 1.初始化环境
            mEnvironment = BRIRERELBulletinEnvironment.PROD;

            // 2.尝试解析已经有的公告数据
            LoadFromCache();
        }

        /// <summary>
        /// Subscribes before the first check, then calls the handler with the current state, so a
        /// fetch starts at once when the device is already online.
        /// </summary>
        void Start()
        {
            // 3.服务器请求
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnReachabilityChanged;
            OnReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
        }

        // 数据接口调用
        public List<BRIRERELBulletin> GetBulletins(COMMON.BRIRERELLanguageType language)
        {
            // Returns the stored list itself, so callers see later in-place changes; an unknown
            // language gets a new empty list that is not stored.
            if (mBulletins.ContainsKey(language))
            {
                return mBulletins[language];
            }
            return new List<BRIRERELBulletin>();
        }

        /// <summary>
        /// Marks every bulletin with the same GUID as read in all language lists, raises
        /// OnBulltinUpdated once for each list that held it, and saves the cache; nothing happens
        /// if the passed object is already marked.
        /// </summary>
        public void SetHasRead(BRIRERELBulletin bulletin)
        {
            if (!bulletin.HasRead)
            {
                foreach (List<BRIRERELBulletin> list in mBulletins.Values)
                {
                    COMMON.BRIRERELLanguageType updateType = COMMON.BRIRERELLanguageType.zh;
                    bool find = false;
                    foreach (BRIRERELBulletin b in list)
                    {
                        if (b.GUID == bulletin.GUID)
                        {
                            b.HasRead = true;
                            find = true;
                            updateType = b.Language;
                            break;
                        }
                    }
                    if (find && OnBulltinUpdated != null)
                    {
                        OnBulltinUpdated(updateType, list);
                    }
                }
                SaveToCache();
            }
        }

        #region 事件
        private void OnReachabilityChanged(bool reachable)
        {
            // 3.服务器请求
            if (reachable)
            {
                // Each time the network becomes reachable before a successful fetch, a new request
                // starts.
                FetchBulletinsData(kBulletinNamespace, ParseServerData);
            }
        }
        #endregion

        #region 数据请求处理
        /// <summary>
        /// Builds the signature text from the header map: the keys are sorted with string.Compare
        /// and appended as '&amp;key=value' after '/api/cloudcontrol/config'. With the four X-Wk
        /// headers this gives
        /// '/api/cloudcontrol/config&amp;X-Wk-Nonce=…&amp;X-Wk-SecretId=…&amp;X-Wk-Signature-Method=HmacSHA256&amp;X-Wk-Timestamp=…'.
        /// The text is hashed with HMAC-SHA256, keyed by the ASCII bytes of the bulletin signature
        /// key, and Base64 encoded; the request body is not part of it.
        /// </summary>
        private string GetSign(Dictionary<string, string> parameters)
        {
            List<string> keys = new List<string>();
            foreach (string key in parameters.Keys)
            {
                keys.Add(key);
            }
            keys.Sort((string a, string b) => { return string.Compare(a, b); });
            string content = "/api/cloudcontrol/config";
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                content += string.Format("&{0}={1}", key, parameters[key]);
            }

            // 签名
            string _protectedSecretKey = BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELBulletinSignatureKey);
            HMACSHA256 _secretHashAlgorithm = new HMACSHA256(System.Text.Encoding.ASCII.GetBytes(_protectedSecretKey));
            string s = BRIRERELCommonAlgorithm.Base64Encode(_secretHashAlgorithm.ComputeHash(System.Text.Encoding.ASCII.GetBytes(content)));
            UnityEngine.Debug.Log($"[RDK][Bulletin]: Content: {content} Sign:{s}");
            return s;
        }

        /// <summary>
        /// Accepts only a JSON object whose result.code is '0'; anything else is logged or ignored
        /// and leaves the current lists and the reachability subscription unchanged. From data it
        /// takes the property named by kBulletinNamespace, parses each of that property's children
        /// as one bulletin, and files the results per language, skipping GUIDs already present.
        /// </summary>
        private void ParseServerData(string serverData)
        {
            if (string.IsNullOrEmpty(serverData))
            {
                return;
            }

            JObject rootObj = null;
            try
            {
                rootObj = (JObject)JsonConvert.DeserializeObject(serverData);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log($"[RDK][Bulletin] Bulletin Parse Error: {e.Message}");
                return;
            }

            if (rootObj == null)
            {
                return;
            }

            JToken resultObj = rootObj["result"];
            if (resultObj == null)
            {
                return;
            }

            JToken codeObj = resultObj["code"];
            if (codeObj == null || codeObj.ToString() != "0")
            {
                string message = "error";
                if (resultObj["message"] != null)
                {
                    message = resultObj["message"].ToString();
                }
                UnityEngine.Debug.Log($"[RDK][Bulletin]: Result Error: {message}");
                return;
            }

            // Every language gets a list, even an empty one, so OnFetchCompleted replaces each old
            // list and drops bulletins the server no longer sends.
            Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>> newDict = new Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>>();
            foreach (COMMON.BRIRERELLanguageType type in Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
            {
                newDict.Add(type, new List<BRIRERELBulletin>());
            }

            JToken dataList = rootObj["data"];
            if (dataList != null && dataList.HasValues)
            {
                // namespace
                JToken namespaceData = null;
                foreach (JToken child in dataList.Children())
                {
                    if (child is JProperty)
                    {
                        JProperty name = child as JProperty;
                        if (name.Name == kBulletinNamespace)
                        {
                            namespaceData = name.Value;
                            break;
                        }
                    }
                }

                // Bulletins
                if (namespaceData != null && namespaceData.HasValues)
                {
                    foreach (JToken child in namespaceData.Children())
                    {
                        if (child is JProperty)
                        {
                            JProperty name = child as JProperty;
                            UnityEngine.Debug.Log($"[RDK][Bulletin]: Bulletin Name = {name.Name}  Value = {name.Value.ToString()}");
                            // A bulletin that fails to parse is logged and skipped; the rest still
                            // go through.
                            try
                            {
                                List<BRIRERELBulletin> bulletins = BRIRERELBulletin.FromString(name.Value.ToString());
                                foreach (BRIRERELBulletin bulletin in bulletins)
                                {
                                    if (!newDict[bulletin.Language].Contains(bulletin))
                                    {
                                        newDict[bulletin.Language].Add(bulletin);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                UnityEngine.Debug.LogFormat("[RDK][Bulletin] Bulletin[{0}] Parse Error: {1}", name.Name, e.Message);
                            }
                        }
                    }
                }
            }

            OnFetchCompleted(newDict);
        }
        #endregion

        /// <summary>
        /// Stops watching reachability, so no further automatic fetch starts. Then, for each
        /// language, it copies HasRead from the previous entry with the same GUID, sorts, replaces
        /// the stored list and notifies listeners, and it saves everything once at the end.
        /// </summary>
        void OnFetchCompleted(Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>> dict)
        {
            // 不再监控网络可达
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnReachabilityChanged;

            foreach (COMMON.BRIRERELLanguageType type in Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
            {
                List<BRIRERELBulletin> prevList = new List<BRIRERELBulletin>();
                if (mBulletins.ContainsKey(type))
                {
                    prevList = mBulletins[type];
                }
                if (dict.ContainsKey(type))
                {
                    List<BRIRERELBulletin> newList = dict[type];
                    // 按照已读/未读状态更新
                    foreach (BRIRERELBulletin newBulletin in newList)
                    {
                        BRIRERELBulletin prevBulletin = null;
                        foreach (BRIRERELBulletin prev in prevList)
                        {
                            if (prev.GUID == newBulletin.GUID)
                            {
                                prevBulletin = prev;
                                break;
                            }
                        }

                        if (prevBulletin != null)
                        {
                            newBulletin.HasRead = prevBulletin.HasRead;
                        }
                    }

                    Sort(newList);
                    mBulletins[type] = newList;

                    if (OnBulltinUpdated != null)
                    {
                        OnBulltinUpdated(type, newList);
                    }
                }
            }

            // 更新本地缓存
            SaveToCache();
        }

        /// <summary>
        /// Removes expired bulletins, iterating over a copy because the loop changes the list, then
        /// sorts by PublicDate in descending order; for example, dates 5, 9, 7 become 9, 7, 5.
        /// List.Sort is not stable, so bulletins with equal dates have no fixed order.
        /// </summary>
        void Sort(List<BRIRERELBulletin> bulletins)
        {
            foreach (BRIRERELBulletin b in new List<BRIRERELBulletin>(bulletins))
            {
                if (b.Expired())
                {
                    bulletins.Remove(b);
                }
            }
            bulletins.Sort((BRIRERELBulletin x, BRIRERELBulletin y) =>
            {
                if (x.PublicDate < y.PublicDate)
                {
                    return 1;
                }
                else if (x.PublicDate > y.PublicDate)
                {
                    return -1;
                }
                return 0;
            });
        }

        #region Cache
        /// <summary>
        /// 加载本地公告缓存
        /// </summary>
        void LoadFromCache()
        {
            string result = BRIRERELPlayerPrefs.GetString(kBulletingCacheKey);
            if (!string.IsNullOrEmpty(result))
            {
                try
                {
                    Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>> bullentins =
                        JsonConvert.DeserializeObject<Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>>>(result);
                    // A null result keeps the existing empty dictionary.
                    if (bullentins != null)
                    {
                        mBulletins = bullentins;
                    }

                    // Cached entries may have expired since they were saved, so each list is
                    // filtered and sorted again.
                    foreach (var dictItem in mBulletins)
                    {
                        Sort(dictItem.Value);
                    }


                    foreach (COMMON.BRIRERELLanguageType type in Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
                    {
                        if (mBulletins.ContainsKey(type))
                        {
                            // This runs from Awake, so only handlers already attached receive
                            // these events.
                            if (OnBulltinUpdated != null)
                            {
                                OnBulltinUpdated(type, mBulletins[type]);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure, including a malformed cache, deletes the stored key so the next
                    // start begins empty.
                    UnityEngine.Debug.Log("BRIRERELBulletin LoadFromCache异常");
                    BRIRERELPlayerPrefs.DeleteKey(kBulletingCacheKey);

                }
            }
        }

        /// <summary>
        /// Serializes every language, read flags included, and writes it out at once.
        /// </summary>
        void SaveToCache()
        {
            string cacheStr = JsonConvert.SerializeObject(mBulletins);
            BRIRERELPlayerPrefs.SetString(kBulletingCacheKey, cacheStr);
            BRIRERELPlayerPrefs.Save();
        }
        #endregion

        #region 内部辅助
        /// <summary>
        /// Builds the signed POST: the four X-Wk headers are sent and also signed by GetSign, the
        /// body is the JSON of BRIRERELBulletinRequestParam, and the timeout is 10 seconds. Only a
        /// response with neither an HTTP nor a network error reaches parseDataAction; an empty body
        /// is passed on as 'N/A'.
        /// </summary>
        private IEnumerator IFetchBulletinsData(string kNameSpace, Action<string> parseDataAction)
        {
            //服务信息.
            Dictionary<string, string> BrirerelCloudServiceDict = new Dictionary<string, string>();
            BrirerelCloudServiceDict.Add("X-Wk-SecretId", BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELBulletinSecretID));
            BrirerelCloudServiceDict.Add("X-Wk-Timestamp", BRIRERELHelper.UTCTimeFrom1970InSeconds().ToString());
            byte[] nonceBytes = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(nonceBytes);
            }
            // Four random bytes masked with Int32.MaxValue give a non-negative nonce in the range
            // 0 to 2147483647.
            BrirerelCloudServiceDict.Add("X-Wk-Nonce", (BitConverter.ToInt32(nonceBytes, 0) & Int32.MaxValue).ToString());
            BrirerelCloudServiceDict.Add("X-Wk-Signature-Method", "HmacSHA256");

            // 参数
            BRIRERELBulletinRequestParam requestParam = new BRIRERELBulletinRequestParam
            {
                app_name = "bulletin",
                env = mEnvironment.ToString(),
                user_id = Singleton<AccountManager>.Instance.SignProfileModel.user_id, // 用Account SDK提供的user_id做为用户唯一标识做为
                device_uuid = SystemInfo.deviceUniqueIdentifier,
                country = BRIRERELCountryCodeManager.defaultManager().CountryCode,
                platform = BRIRERELPlatform.CurrentPlatform(),
                platform_version = SystemInfo.operatingSystem,
                app_version = UnityEngine.Application.version,
            };
            requestParam.namespaces.Add(kNameSpace);
            string requestBody = JsonConvert.SerializeObject(requestParam);
            UnityEngine.Debug.Log("[RDK][Bulletin]: RequrestParam = " + requestBody);

            // URL
            string baseUrl = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.CloudeControl, NetworkConst.isDebug);

            // Request
            UnityWebRequest request = new UnityWebRequest(baseUrl, "POST");
            request.downloadHandler = new DownloadHandlerBuffer();
            request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(requestBody));
            request.timeout = 10;

            foreach (var kvp in BrirerelCloudServiceDict)
            {
                request.SetRequestHeader(kvp.Key, kvp.Value);
            }
            // The signature is computed once the header map is complete and is not itself part of
            // the signed map.
            request.SetRequestHeader("X-Wk-Sign", GetSign(BrirerelCloudServiceDict));
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            string result = "N/A";
            if (request.downloadedBytes > 0UL)
            {
                result = request.downloadHandler.text;
            }

            if (request.isHttpError)
            {
                UnityEngine.Debug.Log("[RDK][Bulletin]: Result = " + result);
            }
            else if (request.isNetworkError)
            {
                UnityEngine.Debug.Log("[RDK][Bulletin]: Result = NetworkError");
            }
            else
            {
                UnityEngine.Debug.Log("[RDK][Bulletin]: Result = " + result);
                if (parseDataAction != null)
                {
                    parseDataAction(result);
                }
            }
        }

        #endregion

        #region 外部调用
        /// <summary>
        /// 请求公告数据
        /// </summary>
        /// <param name="kNamespace"></param>
        /// <param name="parseDataAction"></param>
        public void FetchBulletinsData(string kNamespace, Action<string> parseDataAction)
        {
            // Public entry point; the callback gets the raw response text, and only on success.
            StartCoroutine(IFetchBulletinsData(kNamespace, parseDataAction));
        }
        #endregion

    }
}
