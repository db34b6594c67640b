using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// The app's texts by key in the current language. Each language's table is the text asset
    /// "Languages/&lt;type&gt;" (a JSON object of key: text), e.g. Resources/Languages/en.json.
    /// A key missing from the current table falls back to English; a key found nowhere comes back
    /// as "key:" + key. The choice of language is stored by the callers (the "System/Language"
    /// setting); this class only holds it while the app runs.
    /// </summary>
    public static class Languages
    {
        private const string mTableFolder = "Languages/";
        private const string mUnknownPrefix = "key:";

        private static BRIRERELLanguageType mCurrentLanguageType = BRIRERELLanguageType.en;
        private static Dictionary<string, string> mTable;
        private static Dictionary<string, string> mFallbackTable;

        /// <summary>
        /// Called after the language (and so every text) changed.
        /// </summary>
        public static Action mListener;

        public static BRIRERELLanguageType CurrentLanguageType
        {
            get { return mCurrentLanguageType; }
        }

        public static void SetCurrentLanguageType(BRIRERELLanguageType type)
        {
            if (type == mCurrentLanguageType && mTable != null)
            {
                return;
            }
            mCurrentLanguageType = type;
            LoadLanguageFile();
        }

        /// <summary>
        /// (Re)reads the current language's table and tells the listeners.
        /// </summary>
        public static void LoadLanguageFile()
        {
            LoadTables();
            NotifyListeners();
        }

        public static string GetTextByKey(this string key)
        {
            if (mTable == null)
            {
                LoadTables();
            }
            string text;
            if (key != null && (mTable.TryGetValue(key, out text) || mFallbackTable.TryGetValue(key, out text)))
            {
                return text;
            }
            return mUnknownPrefix + key;
        }

        /// <summary>
        /// No language has its own font here, so the text keeps the font it has.
        /// </summary>
        public static Font GetCurrentFont(Font font)
        {
            return font;
        }

        /// <summary>
        /// The robot numbers its voice languages like the app but without zhHant, so the app's
        /// values from zhHant up sit one higher than the robot's (the robot's 3 is de).
        /// </summary>
        public static BRIRERELLanguageType RobotLanguageType2AppLanguageType(BRIRERELLanguageType type)
        {
            if ((int)type >= (int)BRIRERELLanguageType.zhHant)
            {
                return (BRIRERELLanguageType)((int)type + 1);
            }
            return type;
        }

        /// <summary>
        /// The inverse of RobotLanguageType2AppLanguageType; zhHant, which the robot does not
        /// speak, goes to Chinese.
        /// </summary>
        public static BRIRERELLanguageType AppLanguageType2RobotLanguageType(BRIRERELLanguageType type)
        {
            if (type == BRIRERELLanguageType.zhHant)
            {
                return BRIRERELLanguageType.zh;
            }
            if ((int)type > (int)BRIRERELLanguageType.zhHant)
            {
                return (BRIRERELLanguageType)((int)type - 1);
            }
            return type;
        }

        private static void LoadTables()
        {
            mFallbackTable = LoadTable(BRIRERELLanguageType.en) ?? new Dictionary<string, string>();
            mTable = mCurrentLanguageType == BRIRERELLanguageType.en ? mFallbackTable : LoadTable(mCurrentLanguageType);
            if (mTable == null)
            {
                Debug.LogWarning("Languages: no table for " + mCurrentLanguageType + ", English is used");
                mTable = mFallbackTable;
            }
        }

        private static Dictionary<string, string> LoadTable(BRIRERELLanguageType type)
        {
            TextAsset asset = Resources.Load<TextAsset>(mTableFolder + type);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
            }
            catch (JsonException e)
            {
                Debug.LogError("Languages: table " + type + " is not a JSON object of texts: " + e.Message);
                return null;
            }
        }

        private static void NotifyListeners()
        {
            if (mListener == null)
            {
                return;
            }
            foreach (Delegate listener in mListener.GetInvocationList())
            {
                try
                {
                    ((Action)listener)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
