// Stand-in for the Unity engine: Application, PlayerPrefs, Debug, JsonUtility, Screen, Cursor and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }

    /// <summary>Folders come from the environment (read on each use, created if missing), see README.</summary>
    public static class Application
    {
        private static string Folder(string variable, string fallback)
        {
            string dir = Environment.GetEnvironmentVariable(variable);
            dir = string.IsNullOrEmpty(dir) ? fallback : dir;
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string BaseDirectory
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string persistentDataPath
        {
            get { return Folder("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "robot-app", "persistent")); }
        }

        public static string streamingAssetsPath
        {
            get { return Folder("UNITY_STREAMING_ASSETS_PATH", Path.Combine(dataPath, "Resources", "Data", "StreamingAssets")); }
        }

        public static string dataPath
        {
            get { return Folder("UNITY_DATA_PATH", BaseDirectory); }
        }

        public static string version
        {
            // Unity reads the version set when the player was built. Here it comes from the
            // UNITY_APP_VERSION variable, or is 1.0.0 when that variable is unset.
            get { return Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0"; }
        }

        /// <summary>
        /// A desktop player on a Unix-like system: the app knows no Linux player, so the stand-in
        /// reports the macOS one, and its folders follow that player's layout.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.OSXPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static SystemLanguage systemLanguage
        {
            // This value is fixed: Unity reports the operating system's language, but this stub
            // always gives English.
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            // Unity opens the link with the system's handler, while this stub only writes it to
            // stderr after "[openurl] ".
            Console.Error.WriteLine("[openurl] " + url);
        }

        /// <summary>Sets EngineLoop.QuitRequested (the host stops) and sends OnApplicationQuit.</summary>
        public static void Quit()
        {
            if (!EngineLoop.QuitRequested)
            {
                EngineLoop.QuitRequested = true;
                foreach (MonoBehaviour mb in LifeCycle.sBehaviours.Where(b => b.mAwoken && !b.mDestroyed).ToArray())
                {
                    LifeCycle.Send(mb, "OnApplicationQuit");
                }
            }
        }
    }

    /// <summary>Kept in &lt;persistentDataPath&gt;/PlayerPrefs.json: read on first use, written on each change.</summary>
    public static class PlayerPrefs
    {
        private static readonly object sLock = new object();
        private static Dictionary<string, object> sValues;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (sLock)
            {
                return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (sLock)
            {
                Values[key] = value;
                Save();
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        {
                            sValues[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                                : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                        }
                    }
                }
                return sValues;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static bool HasKey(string key)
        {
            lock (sLock)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sLock)
            {
                Values.Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (sLock)
            {
                Values.Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (sLock)
            {
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
            }
        }

        /// <summary>Forgets the values read (EngineLoop.Reset); the file is read again on next use.</summary>
        internal static void Unload()
        {
            lock (sLock)
            {
                sValues = null;
            }
        }
    }

    /// <summary>Each message goes to stderr as one line: "[log] ", "[warn] " or "[error] " and the text.</summary>
    public static class Debug
    {
        private static void Write(string prefix, object message)
        {
            string text = (message ?? "Null").ToString().Replace("\r", "").Replace("\n", "\\n");
            Console.Error.WriteLine(prefix + text);
        }

        public static void Log(object message) => Write("[log] ", message);
        public static void Log(object message, Object context) => Write("[log] ", message);
        public static void LogFormat(string format, params object[] args) => Write("[log] ", string.Format(format, args));
        public static void LogWarning(object message) => Write("[warn] ", message);
        public static void LogWarning(object message, Object context) => Write("[warn] ", message);
        public static void LogError(object message) => Write("[error] ", message);
        public static void LogError(object message, Object context) => Write("[error] ", message);
        public static void LogException(Exception exception) => Write("[error] ", exception);
        public static void LogException(Exception exception, Object context) => Write("[error] ", exception);

        public static void Assert(bool condition, object message = null)
        {
            if (!condition)
            {
                Write("[error] ", "Assertion failed" + (message == null ? "" : ": " + message));
            }
        }
    }

    /// <summary>Unity's rules through Newtonsoft.Json: public and [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        private sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Unity also serializes private [SerializeField] fields declared in base classes,
                // which GetFields on the derived type does not return. Unity also skips readonly
                // fields, which are kept and written here.
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings sSettings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                throw new ArgumentException("JSON parse error: The document is empty.");
            }
            try
            {
                // Newtonsoft reads input that Unity refuses or skips. Unity throws on a top-level
                // array and leaves dictionary fields and nested classes without [Serializable]
                // unfilled, while here all of them are filled.
                return JsonConvert.DeserializeObject(json, type, sSettings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, sSettings);
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>As a desktop player, keeps the window mode and size in PlayerPrefs from one start to the next.</summary>
    public static class Screen
    {
        public static int width => PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920);
        public static int height => PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080);

        public static bool fullScreen
        {
            get { return PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1) != 0; }
            set { PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0); }
        }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        public static Resolution[] resolutions
        {
            get
            {
                // This list is fixed, whereas Unity lists the modes the display supports.
                return new[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1920, height = 1080 },
                };
            }
        }

        public static Resolution currentResolution
        {
            // Unity gives the display's mode, which in a window is the desktop size. Here it is
            // the stored window size instead.
            get { return new Resolution { width = width, height = height }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
            fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2,
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Linux stand-in PC";
        /// <summary>
        /// This is a fixed value, the same on every machine, where Unity gives an identifier for
        /// the device.
        /// </summary>
        public static string deviceUniqueIdentifier => "5f1c0d2e8a9b4c7d6e3f2a1b0c9d8e7f6a5b4c3d";
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }
}
