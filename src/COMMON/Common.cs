/*
 * Collects shared helpers for a Unity app: typed wrappers over the BRIRERELPlayerPrefs key-value
 * store, a per-version launch counter, recursive folder copying, platform-specific data and
 * StreamingAssets paths, byte-limited string shortening, and cached view sizes derived from a
 * screen size the caller sets. GlobeValue and GlobeTestValue hold process-wide mutable flags and
 * colour tables. ConfigurationManager keeps one in-memory tree of game rule settings. It builds
 * defaults into the tree, overlays values from encrypted XML files under Common.DataPath, and
 * writes subtrees back; one of its load methods must run before any getter, setter, save or reset.
 * DevicePaltform maps a quality level to a graphics tier and a post-processing profile.
 */
using Base.TOOL;
using LOGIC;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace COMMON
{
    public static class Common
    {

        public static readonly string FirmwareVersionKey = "FirmwareVersionKey";

        #region Local Store
        public static void Save(string key, object value)
        {
            // Dispatch is on the exact runtime type, so only a boxed int, float or string is
            // stored. A long, double, bool or any other type falls through every branch and
            // nothing is written. A null value throws NullReferenceException at GetType.
            if (value.GetType() == typeof(int))
            {
                BRIRERELPlayerPrefs.SetInt(key, (int)value);
            }
            else if (value.GetType() == typeof(float))
            {
                BRIRERELPlayerPrefs.SetFloat(key, (float)value);
            }
            else if (value.GetType() == typeof(string))
            {
                BRIRERELPlayerPrefs.SetString(key, (string)value);
            }
        }

        public static bool Exist(string key)
        {
            return BRIRERELPlayerPrefs.HasKey(key);
        }

        public static T Load<T>(string key)
        {
            // A missing key only logs a warning; the read below still runs.
            if (!BRIRERELPlayerPrefs.HasKey(key))
            {
                Debug.LogWarning("Key为" + key + "的数据没用存储在本地！");
            }
            // T is matched by its full type name. An int or float T reads the numeric slot; every
            // other T reads the string slot and casts it. So T = bool or long throws
            // InvalidCastException, while T = string or object succeeds.
            if (typeof(T).ToString() == "System.Int32")
            {
                return (T)(object)BRIRERELPlayerPrefs.GetInt(key);
            }
            else if (typeof(T).ToString() == "System.Single")
            {
                return (T)(object)BRIRERELPlayerPrefs.GetFloat(key);
            }
            else
            {
                return (T)(object)BRIRERELPlayerPrefs.GetString(key);
            }
        }


        /// <summary>
        /// Unlike Load&lt;T&gt;(key), a missing key is first filled by Save with defaultValue, so
        /// the read below returns it. For example, Load&lt;int&gt;("Vol", 5) on a fresh store saves
        /// 5 and returns 5. The default's runtime type must be one that Save handles; a boxed
        /// double default with T = float is not stored before the read.
        /// </summary>
        public static T Load<T>(string key, object defaultValue)
        {
            if (!BRIRERELPlayerPrefs.HasKey(key))
            {
                Save(key, defaultValue);
            }
            if (typeof(T).ToString() == "System.Int32")
            {
                return (T)(object)BRIRERELPlayerPrefs.GetInt(key);
            }
            else if (typeof(T).ToString() == "System.Single")
            {
                return (T)(object)BRIRERELPlayerPrefs.GetFloat(key);
            }
            else
            {
                return (T)(object)BRIRERELPlayerPrefs.GetString(key);
            }
        }

        public static void DeleteKey(string key)
        {
            // A missing key only logs a warning; the delete call is still made.
            if (!BRIRERELPlayerPrefs.HasKey(key))
            {
                Debug.LogWarning("Key为" + key + "的数据没用存储在本地！");
            }
            BRIRERELPlayerPrefs.DeleteKey(key);
        }

        /// <summary>
        /// Wipes every entry in the store, including the Version and OpenCount keys that
        /// AppOpenedCount relies on, so the next process that calls it starts again at 0.
        /// </summary>
        public static void DeleteAllKey(string key)
        {
            BRIRERELPlayerPrefs.DeleteAll();
        }


        /// <summary>
        /// -1 means the count has not been computed in this process yet; after the first
        /// AppOpenedCount call this field caches the stored value.
        /// </summary>
        private static int mOpenCount = -1;
        /// <summary>
        /// Runs the counting logic at most once per process and then returns the cached value. If
        /// the stored Version matches Application.version, the stored OpenCount goes up by one. A
        /// different or missing version, or a missing count, stores the current version and resets
        /// the count to 0. For example, a matching version with OpenCount 4 gives 5 on the first
        /// call and on every later call; after an app update the first call gives 0. The result
        /// counts earlier runs of this version that called it.
        /// </summary>
        public static int AppOpenedCount()
        {
            if (mOpenCount == -1)
            {
                if (BRIRERELPlayerPrefs.HasKey("Version") && BRIRERELPlayerPrefs.HasKey("OpenCount"))
                {
                    if (BRIRERELPlayerPrefs.GetString("Version") == Application.version)
                    {
                        BRIRERELPlayerPrefs.SetInt("OpenCount", BRIRERELPlayerPrefs.GetInt("OpenCount") + 1);
                    }
                    else
                    {
                        BRIRERELPlayerPrefs.SetString("Version", Application.version);
                        BRIRERELPlayerPrefs.SetInt("OpenCount", 0);
                    }
                }
                else
                {
                    BRIRERELPlayerPrefs.SetString("Version", Application.version);
                    BRIRERELPlayerPrefs.SetInt("OpenCount", 0);
                }

                mOpenCount = BRIRERELPlayerPrefs.GetInt("OpenCount");
            }
            return mOpenCount;
        }

        #endregion

        #region File Operation
        /// <summary>
        /// Copies srcPath's files into tarPath, then recurses into each subdirectory, creating
        /// missing directories on the way. A missing srcPath is created empty, so the copy copies
        /// nothing instead of throwing.
        /// </summary>
        public static void CopyFolder(string srcPath, string tarPath)
        {
            if (!System.IO.Directory.Exists(srcPath))
                System.IO.Directory.CreateDirectory(srcPath);
            if (!System.IO.Directory.Exists(tarPath))
                System.IO.Directory.CreateDirectory(tarPath);
            CopyFile(srcPath, tarPath);
            foreach (string item in System.IO.Directory.GetDirectories(srcPath))
            {
                // The relative name is cut from item by skipping srcPath plus one separator:
                // srcPath "A" and item "A/Sub" give "Sub" and tar "B/Sub". This relies on
                // GetDirectories returning paths that begin with srcPath exactly as it was passed.
                string tar = tarPath + "/" + item.Substring(srcPath.Length + 1);
                Debug.Log(tar);
                CopyFolder(item, tar);
            }
        }

        /// <summary>
        /// Copies only the top-level files of srcPath; subfolders are handled by CopyFolder.
        /// tarPath must already exist.
        /// </summary>
        public static void CopyFile(string srcPath, string tarPath)
        {
            foreach (string item in System.IO.Directory.GetFiles(srcPath))
            {
                string tar = tarPath + "/" + item.Substring(srcPath.Length + 1);
                // Names ending in "meta" or "DS_Store" are skipped, and so is any other file whose
                // name merely ends in "meta".
                if (!tar.EndsWith("meta") && !tar.EndsWith("DS_Store"))
                {
                    Debug.Log(tar);
                    // An existing target is overwritten; a new one uses the plain copy.
                    if (System.IO.File.Exists(tar))
                    {
                        System.IO.File.Copy(item, tar, true);
                    }
                    else
                    {
                        System.IO.File.Copy(item, tar);
                    }
                }
            }
        }
        #endregion

        #region Data Tools
        /// <summary>
        /// Passes the key path straight to DataPool.FindChild, so the result and its handling of
        /// unknown keys are those of DataPool.
        /// </summary>
        public static IDataNode FindData(params string[] keys)
        {
            return DataPool.FindChild(keys);
        }
        #endregion

        #region Tools
        public static string GetPersistentDataPath
        {
            get { return Application.persistentDataPath; }
        }

        /// <summary>
        /// Checks run in order and the first match wins, so the editor check comes before any
        /// platform check. Windows players use streamingAssetsPath, and any platform not matched,
        /// such as a Linux player, gets the fixed "c:/". Every result ends with "/".
        /// </summary>
        public static string DataPath
        {
            get
            {

                if (Application.isEditor)
                    return Application.persistentDataPath + "/";
                if (Application.isMobilePlatform)
                    return Application.persistentDataPath + "/";
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                    return Application.streamingAssetsPath + "/";
                if (Application.platform == RuntimePlatform.OSXEditor)
                {
                    // Cuts Application.dataPath after its last '/', giving its parent folder:
                    // "/Proj/Assets" becomes "/Proj/".
                    int i = Application.dataPath.LastIndexOf('/');
                    return Application.dataPath.Substring(0, i + 1);
                }
                if (Application.platform == RuntimePlatform.OSXPlayer)
                    return Application.persistentDataPath + "/";
                return "c:/";
            }
        }

        // 编辑器 "Application.dataPath"+'/StreamingAssets
        // Android  "jar:file://" + Application.dataPath + "!/assets") //这里是apk路径
        // iPhone  Application.dataPath+"/Raw"
        /// <summary>
        /// StreamingAssets目录, 只读的目录. 
        /// *)表现 PC/Mac独立平台怪胎下， Application.streamingAssetsPath返回 "Application.dataPath + /StreamingAssets"。
        /// 在iOS上， Application.streamingAssetsPath返回 "Application.dataPath + /Raw"。
        /// 在Android上， Application.streamingAssetsPath返回的是个压缩文件路径“jar:file://" + Application.dataPath + “!/assets"，它本身就是一个URL形式。
        /// 使用"www"类来获取它的内容。例如WWW太空侠= newWWW(Application.streamingAssetsPath+“/xx.jpg')；
        /// 裢Android上，你还可以通过文件输入字符流” FileInputStream"或“ JarURLConnection”提取指定文件。
        ///  e) 编辑器下， Application.streamingAssetsPath返回的"Assets/StreamingAssets"
        /// </summary>
        public static string GetStreamingAssetsPath
        {
            get
            {
                string result = string.Empty;
                // Builds the path from Application.dataPath per platform instead of reading
                // Application.streamingAssetsPath. Every platform not listed, the editors
                // included, gets dataPath plus "/StreamingAssets". The Android result is a jar URL
                // inside the package, not a file-system path, so System.IO calls cannot open it.
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        result = Application.dataPath + "/Raw";
                        break;
                    case RuntimePlatform.OSXPlayer:
                        result = Application.dataPath + "/Resources/Data/StreamingAssets";
                        break;
                    case RuntimePlatform.Android:
                        result = ("jar:file://" + Application.dataPath + "!/assets");
                        break;
                    default:
                        result = Application.dataPath + "/StreamingAssets";
                        break;
                }
                return result;

            }
        }


        /// <summary>
        /// 1, 字符串按字节截断，截断字符串大小可设置。
        /// 2， 字母数、汉字数都不影响字符串实际字节大小。 字符串按字节大小截断后， 原始字符串前移1-2个字符。
        /// 3， 截断字符串尾部自动加上后缀"…"。
        /// </summary>
        public static string ShortenName(string originalText, int bytesAfterCut = 10)
        {
            string cutText = originalText;

            // Text that already fits within bytesAfterCut bytes under Encoding.Default is returned
            // unchanged. A null originalText throws ArgumentNullException here.
            if (System.Text.Encoding.Default.GetBytes(originalText).Length > bytesAfterCut)
            {
                //一般假设一个字符能占1.5个字符的空间在里面（根据汉字为准）
                int iLow = bytesAfterCut / 2;
                // The starting bounds assume each character takes one to two bytes: iLow
                // characters should fit, and iHeight characters is the upper bound. Both bounds
                // are capped at the text length.
                int iHeight = bytesAfterCut;

                iLow = iLow > originalText.Length ? originalText.Length : iLow;
                iHeight = iHeight > originalText.Length ? originalText.Length : iHeight;

                // Narrows the bounds until they are adjacent. A middle prefix longer than
                // bytesAfterCut bytes lowers iHeight; otherwise it raises iLow. iLow therefore
                // ends as the longest tested prefix that fits.
                while (iLow < (iHeight - 1))
                {
                    int iMid = (iLow + iHeight) / 2;
                    if (System.Text.Encoding.Default.GetBytes(originalText.Substring(0, iMid)).Length > bytesAfterCut)
                    {
                        iHeight = iMid;
                    }
                    else
                    {
                        iLow = iMid;
                    }
                }

                // When the iHeight-character prefix is exactly bytesAfterCut bytes, its last three
                // characters are swapped for "...". For example, "abcdefghijklmnop" with the
                // default 10, at one byte per letter: the bounds start at 5 and 10, the search
                // ends with iLow 8 and iHeight 10, the 10-character prefix is 10 bytes, and the
                // result is "abcdefg...", which is 10 characters.
                if (System.Text.Encoding.Default.GetBytes(originalText.Substring(0, iHeight)).Length == bytesAfterCut)
                {
                    cutText = originalText.Substring(0, iHeight - 3) + "...";
                }
                else
                {
                    // Otherwise the iLow prefix is taken. When it is shorter than the text, one
                    // more character is dropped before "..." is appended, so the result is iLow +
                    // 2 characters long.
                    cutText = originalText.Substring(0, iLow);
                    if (cutText.Length < originalText.Length)
                    {
                        cutText = originalText.Substring(0, iLow - 1);
                        cutText += "...";
                    }
                }
            }
            return cutText;
        }

        /// <summary>
        /// Screen size in pixels, zero until set through ScreenZize; GetFPVSize derives both of its
        /// cached sizes from this.
        /// </summary>
        private static Vector2 gScreenSize = Vector2.zero;
        /// <summary>
        /// Must be set before the first GetFPVSize call for each mode. Those results are cached and
        /// are not recomputed when this value changes.
        /// </summary>
        public static Vector2 ScreenZize
        {
            get
            {
                return gScreenSize;
            }
            set
            {
                gScreenSize = value;
            }
        }

        private static Vector2 gFPVSize = Vector2.zero;
        private static Vector2 gFullDisplayFPVSize = Vector2.zero;
        /// <summary>
        /// Returns a size with a width-to-height ratio of 1.7777778 derived from gScreenSize. With
        /// isFullDisplay the size fits inside the screen; otherwise it covers the screen, with one
        /// side matching it. Each mode is computed once and cached in its own field.
        /// </summary>
        public static Vector2 GetFPVSize(bool isFullDisplay)
        {
            if (isFullDisplay)
            {
                // Computed only while the cache is zero. If gScreenSize is still zero, the ratio
                // is NaN, the comparison fails, and the else branch yields zero again, so the next
                // call recomputes.
                if (gFullDisplayFPVSize == Vector2.zero)
                {
                    float ratio = gScreenSize.x / gScreenSize.y;
                    float maxRatio = 1.7777778f;
                    // For example, a 1024x768 screen (ratio about 1.33) gives 1024x576 here, and a
                    // 2400x1080 screen (about 2.22) gives 1920x1080.
                    if (ratio < maxRatio)
                    {
                        gFullDisplayFPVSize.x = gScreenSize.x;
                        gFullDisplayFPVSize.y = gScreenSize.x / maxRatio;
                    }
                    else
                    {
                        gFullDisplayFPVSize.x = gScreenSize.y * maxRatio;
                        gFullDisplayFPVSize.y = gScreenSize.y;
                    }
                }
                return gFullDisplayFPVSize;
            }
            if (gFPVSize == Vector2.zero)
            {
                float ratio = gScreenSize.x / gScreenSize.y;
                float maxRatio = 1.7777778f;
                // The same screens give about 1365x768 for 1024x768 and 2400x1350 for 2400x1080
                // here, each at least as large as the screen on both axes.
                if (ratio < maxRatio)
                {
                    gFPVSize.x = gScreenSize.y * maxRatio;
                    gFPVSize.y = gScreenSize.y;
                }
                else
                {
                    gFPVSize.x = gScreenSize.x;
                    gFPVSize.y = gFPVSize.x / maxRatio;
                }
            }
            return gFPVSize;
        }
        #endregion
    }
    /// <summary>
    /// Process-wide mutable settings and flags read and written through static fields; nothing here
    /// synchronizes access to them.
    /// </summary>
    public static class GlobeValue
    {
        public static Int32 VersionComparison = 0;

        public static bool IsConnectRobot = false;
        public static Int32 ConnectRobotCount = 0;
        public static bool IsSimulator = false;
        public static bool IsDeviceActivating = false;
        public static bool IsMotorAddressing = false;
        public static bool IsInGuidanceState = false;
        public static bool IsInUpgrading = false;

        /// <summary>
        /// Eleven robot colours. The three-argument Color constructor gives alpha 1, and the last
        /// entry is fully transparent black.
        /// </summary>
        public static Color[] CommonRobotColors = new Color[] { new Color(200f / 255f, 0f / 255f, 0f / 255f)
            , new Color(0f / 255f, 238f / 255f, 139f / 255f)
            , new Color(255f / 255f, 30f / 255f, 0f / 255f)
            , new Color(40f / 255f, 140f / 255f, 0f / 255f)
            , new Color(0f / 255f, 0f / 255f, 1f)
            , new Color(190f / 255f, 0f / 255f, 1f)
            , new Color(255f / 255f, 95f / 255f, 0f / 255f)
            , new Color(255f / 255f, 15f / 255f, 80f / 255f)
            , new Color(20f / 255f, 147f / 255f, 243f / 255f,1)
            , new Color(241f / 255f, 52f / 255f, 2f / 255f,1)
            , new Color(0, 0, 0, 0) };

        /// <summary>
        /// Eight player UI colours, all opaque.
        /// </summary>
        public static Color[] CommonPlayerUIColors = new Color[] { new Color(255f / 255f, 1f / 255f, 0f / 255f)
            , new Color(20f / 255f, 255f / 255f, 247f / 255f)
            , new Color(255f / 255f, 126f / 255f, 0f / 255f)
            , new Color(38f / 255f, 226f / 255f, 86f / 255f)
            , new Color(0f / 255f, 85f / 255f, 255f / 255f)
            , new Color(190f / 255f, 60f / 255f, 255f / 255f)
            , new Color(255f / 255f, 220f / 255f, 0f / 255f)
            , new Color(255f / 255f, 37f / 255f, 120f / 255f) };

        public static int NotchHeight = 0;

        public static int BattleVersion = 1;

        public static int DefaultScrollSensitivity = 6;
    }

    /// <summary>
    /// Test switches and override values, all off or zero by default.
    /// </summary>
    public static class GlobeTestValue
    {
        public static bool isUpgrade00Test = false;

        public static bool isUpgradeLowBatteryLimitTest = false;

        public static bool isLabServerTest = false;

        public static bool isLabI18nTest = false;

        public static bool isLabToolTest = false;

        public static long SettingPageTestMileage = 0;

        public static long SettingPageTestDrivingTime = 0;
    }
    /// <summary>
    /// Every public member dereferences mRootData, so LoadConfigurationFormXml or
    /// LoadBattleParamConfigurationFromXml must run first. After only the latter, only
    /// battle-parameter paths exist.
    /// </summary>
    public static class ConfigurationManager
    {
        /// <summary>
        /// These paths are fixed when the class is first used, from DataPath as it is on that
        /// platform at that moment.
        /// </summary>
        private static string mSinglePlayerFilePath = Common.DataPath + "/SinglePlayerConfiguration.xml";
        private static string mMultiPlayerFilePath = Common.DataPath + "/MultiPlayerConfiguration.xml";
        private static string mBattleParamFilePath = Common.DataPath + "/BattleParamConfiguration.xml";

        /// <summary>
        /// Root of the settings tree, keyed "ConfigurationData" with the app version as its value.
        /// Up to four subtrees hang under it: single-player, multi-player, battle parameters and
        /// LAB.
        /// </summary>
        private static ConfigurationData mRootData = null;

        /// <summary>
        /// Concrete node type for BaseData, so the tree's children and lookups are typed as
        /// ConfigurationData.
        /// </summary>
        private class ConfigurationData : BaseData<ConfigurationData>
        {
        }

        /// <summary>
        /// Rebuilds only the multi-player subtree from defaults and saves it, discarding its
        /// in-memory and saved changes. The other subtrees keep their values.
        /// </summary>
        public static void ResetAllConfiguration()
        {
            //玩家信息相关
            mRootData.DeleteChildData("MultiPlayerConfigurationData");
            CreateMultiPlayerConfiguration(mRootData.CreatChildData("MultiPlayerConfigurationData", Application.version));
            SaveMultiPlayerSettingToXml();
        }

        /// <summary>
        /// Fills a subtree with three sections: buffs, skills and judge rules. Each entry's node
        /// value is its numeric ID, and the entry's settings sit in named children.
        /// </summary>
        private static ConfigurationData CreateSinglePlayerConfiguration(ConfigurationData rootData)
        {
            ConfigurationData buffData = rootData.CreatChildData("buffConfiguration", 0);
            buffData.CreatChildData("Vertigo", 1501).CreatChildData("cd", 1500); //眩晕
            buffData.CreatChildData("Blindness", 1502).CreatChildData("cd", 2500); //关灯
            buffData.CreatChildData("Invincible", 1503).CreatChildData("cd", 3000); //无敌
            buffData.CreatChildData("SpeedUp", 1504).CreatChildData("cd", 3000); //加速
            buffData.CreatChildData("CustomSkill", 1600).CreatChildData("cd", 60000000); //自定义技能

            // Each skill's buffID equals the ID of a buff entry above; for example, the Blindness
            // skill 1101 points to buff 1502. Changing one table's IDs requires changing the other
            // to match.
            ConfigurationData skillCfgData = rootData.CreatChildData("SkillConfiguration", 0);
            ConfigurationData blindness = skillCfgData.CreatChildData("Blindness", 1101);
            blindness.CreatChildData("cd", 30000);
            blindness.CreatChildData("buffNum", 1);
            blindness.CreatChildData("buffID", 1502);

            ConfigurationData vertigo = skillCfgData.CreatChildData("Vertigo", 1102);
            vertigo.CreatChildData("cd", 10000);
            vertigo.CreatChildData("buffNum", 1);
            vertigo.CreatChildData("buffID", 1501);

            ConfigurationData invincible = skillCfgData.CreatChildData("Invincible", 1103);
            invincible.CreatChildData("cd", 30000);
            invincible.CreatChildData("buffNum", 1);
            invincible.CreatChildData("buffID", 1503);

            ConfigurationData speedUp = skillCfgData.CreatChildData("SpeedUp", 1104);
            speedUp.CreatChildData("cd", 10000);
            speedUp.CreatChildData("buffNum", 1);
            speedUp.CreatChildData("buffID", 1504);

            ConfigurationData customSkill = skillCfgData.CreatChildData("CustomSkill", 1200);
            customSkill.CreatChildData("cd", 0);
            customSkill.CreatChildData("buffNum", 1);
            customSkill.CreatChildData("buffID", 1600);

            // Each rule is a node whose value is its ID, with a "value" child holding the setting.
            // GetConfigurationTable emits exactly these ID/value pairs.
            ConfigurationData judgeRuleData = rootData.CreatChildData("JudgeConfiguration", 0);
            judgeRuleData.CreatChildData("Mode", 1001).CreatChildData("value", 0); // 0：单挑；1：领地
            judgeRuleData.CreatChildData("Gun", 1002).CreatChildData("value", 1); // 0：裸枪；1：2200
            judgeRuleData.CreatChildData("Time", 1003).CreatChildData("value", 180000); //180秒
            judgeRuleData.CreatChildData("MaxHP", 1004).CreatChildData("value", 1200);
            judgeRuleData.CreatChildData("Hit", 1005).CreatChildData("value", 100);

            judgeRuleData.CreatChildData("ShootingFrequency", 1007).CreatChildData("value", 10);
            judgeRuleData.CreatChildData("OverheatIncrease", 1008).CreatChildData("value", 0);
            judgeRuleData.CreatChildData("OverheatCool1", 1009).CreatChildData("value", 3000);
            judgeRuleData.CreatChildData("OverheatCool2", 1010).CreatChildData("value", 1500);

            judgeRuleData.CreatChildData("IrEnable", 1030).CreatChildData("value", 1);
            judgeRuleData.CreatChildData("ArmorEnable", 1031).CreatChildData("value", 0);
            judgeRuleData.CreatChildData("BloodCalcEnable", 1032).CreatChildData("value", 1);
            judgeRuleData.CreatChildData("StickEnable", 1033).CreatChildData("value", 1);
            return rootData;
        }

        /// <summary>
        /// Same layout as the single-player defaults, with different cd and rule values and an
        /// extra MaxSpeed (1006) rule. Its judge section therefore has 14 rules against 13.
        /// </summary>
        private static ConfigurationData CreateMultiPlayerConfiguration(ConfigurationData rootData)
        {
            ConfigurationData buffData = rootData.CreatChildData("buffConfiguration", 0);
            buffData.CreatChildData("Vertigo", 1501).CreatChildData("cd", 1500); //眩晕
            buffData.CreatChildData("Blindness", 1502).CreatChildData("cd", 1500); //关灯
            buffData.CreatChildData("Invincible", 1503).CreatChildData("cd", 1500); //无敌
            buffData.CreatChildData("SpeedUp", 1504).CreatChildData("cd", 1500); //加速
            buffData.CreatChildData("CustomSkill", 1600).CreatChildData("cd", 60000000); //自定义技能

            ConfigurationData skillCfgData = rootData.CreatChildData("SkillConfiguration", 0);
            ConfigurationData blindness = skillCfgData.CreatChildData("Blindness", 1101);
            blindness.CreatChildData("cd", 30000);
            blindness.CreatChildData("buffNum", 1);
            blindness.CreatChildData("buffID", 1502);

            ConfigurationData vertigo = skillCfgData.CreatChildData("Vertigo", 1102);
            vertigo.CreatChildData("cd", 10000);
            vertigo.CreatChildData("buffNum", 1);
            vertigo.CreatChildData("buffID", 1501);

            ConfigurationData invincible = skillCfgData.CreatChildData("Invincible", 1103);
            invincible.CreatChildData("cd", 30000);
            invincible.CreatChildData("buffNum", 1);
            invincible.CreatChildData("buffID", 1503);

            ConfigurationData speedUp = skillCfgData.CreatChildData("SpeedUp", 1104);
            speedUp.CreatChildData("cd", 10000);
            speedUp.CreatChildData("buffNum", 1);
            speedUp.CreatChildData("buffID", 1504);

            ConfigurationData customSkill = skillCfgData.CreatChildData("CustomSkill", 1200);
            customSkill.CreatChildData("cd", 10000);
            customSkill.CreatChildData("buffNum", 1);
            customSkill.CreatChildData("buffID", 1600);

            ConfigurationData judgeRuleData = rootData.CreatChildData("JudgeConfiguration", 0);
            judgeRuleData.CreatChildData("Mode", 1001).CreatChildData("value", 0); // 0：单挑；1：领地
            judgeRuleData.CreatChildData("Gun", 1002).CreatChildData("value", 1); // 0：裸枪；1：2200
            judgeRuleData.CreatChildData("Time", 1003).CreatChildData("value", 180000); //180秒
            judgeRuleData.CreatChildData("MaxHP", 1004).CreatChildData("value", 1200);
            judgeRuleData.CreatChildData("Hit", 1005).CreatChildData("value", 100);

            judgeRuleData.CreatChildData("MaxSpeed", 1006).CreatChildData("value", 2);
            judgeRuleData.CreatChildData("ShootingFrequency", 1007).CreatChildData("value", 8);
            judgeRuleData.CreatChildData("OverheatIncrease", 1008).CreatChildData("value", 130);
            judgeRuleData.CreatChildData("OverheatCool1", 1009).CreatChildData("value", 2000);
            judgeRuleData.CreatChildData("OverheatCool2", 1010).CreatChildData("value", 1500);

            judgeRuleData.CreatChildData("IrEnable", 1030).CreatChildData("value", 1);
            judgeRuleData.CreatChildData("ArmorEnable", 1031).CreatChildData("value", 0);
            judgeRuleData.CreatChildData("BloodCalcEnable", 1032).CreatChildData("value", 0);
            judgeRuleData.CreatChildData("StickEnable", 1033).CreatChildData("value", 1);
            return rootData;
        }

        /// <summary>
        /// A flat list of named values held directly on the nodes under "battleParam", mixing float
        /// and int values. Unlike the judge sections, there are no IDs and no "value" children.
        /// </summary>
        private static ConfigurationData CreateBattleParamConfiguration(ConfigurationData rootData)
        {
            ConfigurationData battleParamCfgData = rootData.CreatChildData("battleParam", 0);
            battleParamCfgData.CreatChildData("RadomSkillCd", 3f);
            battleParamCfgData.CreatChildData("VertigoTime", 1.5f);
            battleParamCfgData.CreatChildData("BlindnessTime", 2.5f);
            battleParamCfgData.CreatChildData("SpeedUpTime", 3f);
            battleParamCfgData.CreatChildData("InvincibleTime", 3f);
            battleParamCfgData.CreatChildData("DeadToInjured", 3.0f);
            battleParamCfgData.CreatChildData("ReviveGodTime", 3.0f);
            battleParamCfgData.CreatChildData("GunSpeed", 6);
            battleParamCfgData.CreatChildData("ChaosModeSpeed", 2);
            battleParamCfgData.CreatChildData("KillScore", 100);
            battleParamCfgData.CreatChildData("HitScore", 10);
            battleParamCfgData.CreatChildData("DeadScore", -50);
            battleParamCfgData.CreatChildData("OverheatIncrease", 130);
            battleParamCfgData.CreatChildData("OverheatCool1", 2000);
            battleParamCfgData.CreatChildData("OverheatCool2", 1000);

            battleParamCfgData.CreatChildData("VertigoEnable", 1);
            battleParamCfgData.CreatChildData("BlindnessEnable", 1);
            battleParamCfgData.CreatChildData("SpeedUpEnable", 1);
            battleParamCfgData.CreatChildData("InvincibleEnable", 1);
            return rootData;
        }

        private static ConfigurationData CreateLABConfiguration(ConfigurationData rootData)
        {
            // Empty buff and skill nodes are still created, so GetConfigurationTable finds them
            // and writes a count of 0 instead of logging an error.
            rootData.CreatChildData("buffConfiguration", 0);
            rootData.CreatChildData("SkillConfiguration", 0);

            ConfigurationData judgeRuleData = rootData.CreatChildData("JudgeConfiguration", 0);
            judgeRuleData.CreatChildData("Gun", 1002).CreatChildData("value", 0); // 0：单发；1：连发
            judgeRuleData.CreatChildData("ShootingFrequency", 1007).CreatChildData("value", 10);
            judgeRuleData.CreatChildData("OverheatIncrease", 1008).CreatChildData("value", 0);
            judgeRuleData.CreatChildData("OverheatCool1", 1009).CreatChildData("value", 3000);
            judgeRuleData.CreatChildData("OverheatCool2", 1010).CreatChildData("value", 1500);
            return rootData;
        }

        /// <summary>
        /// Builds the defaults, then overlays each of the three saved files; the LAB subtree has no
        /// file and always keeps its defaults. Calling this again on a complete tree skips the
        /// defaults and only re-applies the files over the current values.
        /// </summary>
        public static void LoadConfigurationFormXml() //用于初始加载的
        {
            // The tree is built when it is null; a tree made earlier by
            // LoadBattleParamConfigurationFromXml has only the battle node, so the other rule sets
            // are added to it here.
            if (mRootData == null || mRootData.FindChild("SinglePlayerConfigurationData") == null)
            {
                if (mRootData == null)
                {
                    mRootData = new ConfigurationData();
                    mRootData.Key = "ConfigurationData";
                    mRootData.Value = Application.version;
                }

                CreateSinglePlayerConfiguration(mRootData.CreatChildData("SinglePlayerConfigurationData", Application.version));
                CreateMultiPlayerConfiguration(mRootData.CreatChildData("MultiPlayerConfigurationData", Application.version));
                // A battle subtree made earlier is kept, so values already loaded into it survive.
                if (mRootData.FindChild("BattleParamConfigurationData") == null)
                    CreateBattleParamConfiguration(mRootData.CreatChildData("BattleParamConfigurationData", Application.version));
                CreateLABConfiguration(mRootData.CreatChildData("LABConfigurationData", Application.version));

            }
            // Each file is decrypted into a scratch tree, and only values for keys that already
            // exist in the defaults are copied. Keys absent from the file keep their defaults, and
            // extra keys in the file are ignored. Any exception while reading or copying deletes
            // the file, and the defaults stay in place.
            if (System.IO.File.Exists(mSinglePlayerFilePath))
            {
                ConfigurationData tmp = new ConfigurationData();
                tmp.Key = "SettingData";
                tmp.Value = "SettingData";
                try
                {
                    XmlTool.DecryptLoadData<ConfigurationData>(ref tmp, mSinglePlayerFilePath);
                    CopySettingData(mRootData.FindChild("SinglePlayerConfigurationData"), tmp);
                }
                catch
                {
                    System.IO.File.Delete(mSinglePlayerFilePath);
                    Debug.LogError("SinglePlayerConfiguration.xml文件未加密，已将该文件删除");
                }
            }

            if (System.IO.File.Exists(mMultiPlayerFilePath))
            {
                ConfigurationData tmp = new ConfigurationData();
                tmp.Key = "SettingData";
                tmp.Value = "SettingData";
                try
                {
                    XmlTool.DecryptLoadData<ConfigurationData>(ref tmp, mMultiPlayerFilePath);
                    CopySettingData(mRootData.FindChild("MultiPlayerConfigurationData"), tmp);
                }
                catch
                {
                    System.IO.File.Delete(mMultiPlayerFilePath);
                    Debug.LogError("MultiPlayerConfiguration.xml文件未加密，已将该文件删除");
                }
            }
            if (System.IO.File.Exists(mBattleParamFilePath))
            {
                ConfigurationData tmp = new ConfigurationData();
                tmp.Key = "SettingData";
                tmp.Value = "SettingData";
                try
                {
                    XmlTool.DecryptLoadData<ConfigurationData>(ref tmp, mBattleParamFilePath);
                    CopySettingData(mRootData.FindChild("BattleParamConfigurationData"), tmp);
                }
                catch
                {
                    System.IO.File.Delete(mBattleParamFilePath);
                    Debug.LogError("BattleParamConfiguration.xml文件未加密，已将该文件删除");
                }
            }
        }

        public static void SaveSettingToXml()
        {

        }

        /// <summary>
        /// Each save writes one subtree in encrypted form from the current in-memory values, so a
        /// SetValue change persists only after the matching save runs.
        /// </summary>
        public static void SaveSinglePlayerSettingToXml()
        {
            XmlTool.EncryptSaveData<ConfigurationData>(mRootData.FindChild("SinglePlayerConfigurationData"), mSinglePlayerFilePath);
            Debug.Log("Save setting data to path [" + mSinglePlayerFilePath + "]");
        }
        public static void SaveMultiPlayerSettingToXml()
        {
            XmlTool.EncryptSaveData<ConfigurationData>(mRootData.FindChild("MultiPlayerConfigurationData"), mMultiPlayerFilePath);
            Debug.Log("Save setting data to path [" + mMultiPlayerFilePath + "]");
        }
        public static void SaveBattleParamSettingToXml()
        {
            XmlTool.EncryptSaveData<ConfigurationData>(mRootData.FindChild("BattleParamConfigurationData"), mBattleParamFilePath);
            Debug.Log("Save setting data to path [" + mBattleParamFilePath + "]");
        }

        /// <summary>
        /// Replaces the battle subtree with fresh defaults and overwrites its file, so earlier
        /// saved battle values are lost.
        /// </summary>
        public static void ResetBattleParamConfiguration()
        {
            mRootData.DeleteChildData("BattleParamConfigurationData");
            CreateBattleParamConfiguration(mRootData.CreatChildData("BattleParamConfigurationData", Application.version));
            SaveBattleParamSettingToXml();
        }

        /// <summary>
        /// On a null root, builds a tree holding only the battle subtree, then overlays
        /// BattleParamConfiguration.xml the same way LoadConfigurationFormXml does. On an existing
        /// root it only re-reads the file, so the battle subtree must already exist.
        /// </summary>
        public static void LoadBattleParamConfigurationFromXml()
        {
            if (mRootData == null)
            {
                mRootData = new ConfigurationData();
                mRootData.Key = "ConfigurationData";
                mRootData.Value = Application.version;
                CreateBattleParamConfiguration(mRootData.CreatChildData("BattleParamConfigurationData", Application.version));
            }
            if (System.IO.File.Exists(mBattleParamFilePath))
            {
                ConfigurationData tmp = new ConfigurationData();
                tmp.Key = "SettingData";
                tmp.Value = "SettingData";
                try
                {
                    XmlTool.DecryptLoadData<ConfigurationData>(ref tmp, mBattleParamFilePath);
                    CopySettingData(mRootData.FindChild("BattleParamConfigurationData"), tmp);
                }
                catch
                {
                    System.IO.File.Delete(mBattleParamFilePath);
                    Debug.LogError("BattleParamConfiguration.xml文件未加密，已将该文件删除");
                }
            }
        }

        /// <summary>
        /// The key is a path from the root: ("SinglePlayerConfigurationData", "JudgeConfiguration",
        /// "MaxHP", "value") gives 1200 with default values. A path that matches no node fails when
        /// the result is dereferenced.
        /// </summary>
        public static T GetValue<T>(params string[] key)
        {
            return mRootData.FindChild(key).GetValue<T>();
        }

        /// <summary>
        /// Changes only the in-memory node; nothing is written until one of the Save...SettingToXml
        /// methods runs.
        /// </summary>
        public static void SetValue(object value, params string[] key)
        {
            mRootData.FindChild(key).Value = value;
        }

        /// <summary>
        /// Returns the tree's own node, so edits made through it change the live settings.
        /// </summary>
        public static IDataNode GetSettingData(params string[] key)
        {
            return mRootData.FindChild(key);
        }

        /// <summary>
        /// Walks the target tree, which holds the defaults, and looks up each child by key one
        /// level deep in source. A matching node takes the source value and recurses, so the result
        /// keeps the target's shape and order. A key that is not found keeps its default.
        /// </summary>
        private static void CopySettingData(ConfigurationData target, ConfigurationData source)
        {
            for (int i = 0; i < target.Children.Count; i++)
            {
                ConfigurationData data = target.Children[i];
                ConfigurationData tmpData = source.FindChild(data.Key);
                if (tmpData != null)
                {
                    data.Value = tmpData.Value;
                    CopySettingData(data, tmpData);
                }
            }
        }

        /// <summary>
        /// Serializes one rule set to a comma-separated string of three sections: judge, buff and
        /// skill. Each section is a child count followed by fields for each child in Children
        /// order, with a trailing comma. LAB defaults give
        /// "5,1002,0,1007,10,1008,0,1009,3000,1010,1500,0,0,": five judge ID/value pairs, then zero
        /// buffs and zero skills.
        /// </summary>
        public static string GetConfigurationTable(ConfigurationType type)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            ConfigurationData findData;
            if (type == ConfigurationType.SinglePlayer)
            {
                findData = mRootData.FindChild("SinglePlayerConfigurationData");
            }
            else if (type == ConfigurationType.MultiPlayer)
            {
                findData = mRootData.FindChild("MultiPlayerConfigurationData");
            }
            else if (type == ConfigurationType.LAB)
            {
                findData = mRootData.FindChild("LABConfigurationData");
            }
            else
            {
                // Any other type value falls back to the single-player rules.
                findData = mRootData.FindChild("SinglePlayerConfigurationData");
            }

            List<ConfigurationData> listjudge;
            var judge = findData.FindChild("JudgeConfiguration");
            if (judge != null)
            {
                listjudge = judge.Children;
                sb.Append(listjudge.Count + ",");
                foreach (var data in listjudge)
                {
                    sb.Append(data.GetValue<int>() + "," + data.FindChild("value").GetValue<int>() + ",");
                }
            }
            else
            {
                // A missing section logs an error and adds nothing, not even a count, so the
                // sections after it move up in the string.
                Debug.LogError("ConfigurationManager----->JudgeConfiguration不能为空");
            }

            List<ConfigurationData> listbuff;
            var buff = findData.FindChild("buffConfiguration");
            if (buff != null)
            {
                listbuff = buff.Children;
                sb.Append(listbuff.Count + ",");
                foreach (var data in listbuff)
                {
                    // Buff entries are ID/cd pairs; the skill entries below are ID, cd, buffNum
                    // and buffID.
                    sb.Append(data.GetValue<int>() + "," + data.FindChild("cd").GetValue<int>() + ",");
                }
            }
            else
            {
                Debug.LogError("ConfigurationManager----->buffConfiguration不能为空");
            }

            List<ConfigurationData> listskill;
            var skill = findData.FindChild("SkillConfiguration");
            if (skill != null)
            {
                listskill = skill.Children;
                sb.Append(listskill.Count + ",");
                foreach (var data in listskill)
                {
                    sb.Append(data.GetValue<int>() + "," + data.FindChild("cd").GetValue<int>()
                        + "," + data.FindChild("buffNum").GetValue<int>() + "," + data.FindChild("buffID").GetValue<int>() + ",");
                }
            }
            else
            {
                Debug.LogError("ConfigurationManager----->SkillConfiguration不能为空");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the judge-section format of GetConfigurationTable, but only for the named rules
        /// and in the order given. SinglePlayer with ("MaxHP", "Hit") and default values gives
        /// "2,1004,1200,1005,100,". LAB and any other type read the single-player rules here.
        /// </summary>
        public static string GetConfigurationJudgeTable(ConfigurationType type, params string[] keys)
        {
            ConfigurationData judgeData;
            if (type == ConfigurationType.SinglePlayer)
            {
                judgeData = mRootData.FindChild("SinglePlayerConfigurationData", "JudgeConfiguration");
            }
            else if (type == ConfigurationType.MultiPlayer)
            {
                judgeData = mRootData.FindChild("MultiPlayerConfigurationData", "JudgeConfiguration");
            }
            else
            {
                judgeData = mRootData.FindChild("SinglePlayerConfigurationData", "JudgeConfiguration");
            }

            string keyStr = keys.Length + ",";
            foreach (string key in keys)
            {
                var data = judgeData.FindChild(key);
                // A key that is not a rule in the chosen table yields no node, and the dereference
                // fails.
                keyStr += data.GetValue<int>() + "," + data.FindChild("value").GetValue<int>() + ",";
            }
            return keyStr;
        }
    }

    public static class DevicePaltform
    {
        /// <summary>
        /// Applies a quality level in two steps: the graphics tier, then the post-processing
        /// profile of the first behaviour found in the scene.
        /// </summary>
        public static void SetAPPQuality(int level)
        {
            // Levels 0 to 2 map to tiers 1 to 3; any other level leaves the graphics tier as it is
            // but still picks a profile by number.
            level += 1;

            //设置贴图质量
            switch (level)
            {
                case 1:
                    Graphics.activeTier = UnityEngine.Rendering.GraphicsTier.Tier1;
                    break;
                case 2:
                    Graphics.activeTier = UnityEngine.Rendering.GraphicsTier.Tier2;
                    break;
                case 3:
                    Graphics.activeTier = UnityEngine.Rendering.GraphicsTier.Tier3;
                    break;
                default:
                    break;
            }
            //设置后处理质量
            var postProcessingBehaviour
                = UnityEngine.Object.FindObjectOfType<UnityEngine.PostProcessing.PostProcessingBehaviour>();

            // Only the first PostProcessingBehaviour that FindObjectOfType returns is updated. The
            // profile is loaded by number, so level 0 loads
            // "Envrionment/PostProcessing_Profile_1". If that resource is absent, Resources.Load
            // returns null and the profile is set to null.
            if (postProcessingBehaviour != null)
            {
                //某些手机上色差色阶现象明显，更改修改了贴图质量
                postProcessingBehaviour.profile =
                    Resources.Load<UnityEngine.PostProcessing.PostProcessingProfile>("Envrionment/PostProcessing_Profile_" + level);
            }
        }
    }
}
