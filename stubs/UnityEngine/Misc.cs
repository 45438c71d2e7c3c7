// Part of the stand-in for the Unity engine: Debug, PlayerPrefs, Application, audio, and the Android device
// stand-ins (AndroidJavaClass/AndroidJavaObject, WWW) that only write what they are asked to do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    // 写到标准错误，标准输出留给屏幕
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Engine.Report(exception);
    }

    // 存在 persistentDataPath 下的一个文件里，每次 Set 都写盘
    public static class PlayerPrefs
    {
        class Data
        {
            /// <summary>
            /// Ints and strings sit in separate tables, so one key can hold both, unlike Unity,
            /// where a key holds one value.
            /// </summary>
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Data s_data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            s_data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)) : new Data();
        }

        static Data D { get { if (s_data == null) Load(); return s_data; } }

        public static int GetInt(string key, int defaultValue = 0) => D.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => D.ints.ContainsKey(key) || D.strings.ContainsKey(key);
        public static void SetInt(string key, int value) { D.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { D.strings[key] = value; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(D));
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        static string s_persistentDataPath;

        // 桌面平台，脚本走非 Android 的分支
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string streamingAssetsPath => AppContext.BaseDirectory + "StreamingAssets";
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// This is a fixed value here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";

        public static string persistentDataPath
        {
            get { if (s_persistentDataPath == null) ReadPaths(); return s_persistentDataPath; }
        }

        // 环境变量 UNITY_PERSISTENT_DATA_PATH 可另指一个目录（测试各用一个新的）
        internal static void ReadPaths()
        {
            string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            s_persistentDataPath = !string.IsNullOrEmpty(env) ? env
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "poemgame");
            Directory.CreateDirectory(s_persistentDataPath);
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string n = CultureInfo.CurrentCulture.Name;
                if (n == "zh-CN" || n == "zh-SG" || n.StartsWith("zh-Hans")) return SystemLanguage.ChineseSimplified;
                if (n.StartsWith("zh-")) return SystemLanguage.ChineseTraditional;
                if (n == "zh") return SystemLanguage.Chinese;
                // Beyond Chinese, only English, Japanese and Korean are told apart, and every
                // other culture gives Unknown, whereas Unity names many more languages.
                switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        // 没有浏览器：只写出地址
        public static void OpenURL(string url) => EngineHost.Write($"OpenURL({url})");
    }

    public class AudioClip : Object { }

    // 没有喇叭：每次播放、停止都用 Debug.Log 写出声音名
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        /// <summary>
        /// This stays true after Play until Stop or Pause, even without loop, unlike Unity, where
        /// it turns false once the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        string ClipName => clip != null ? clip.name : "null";

        public void Play()
        {
            isPlaying = true;
            Debug.Log($"AudioSource.Play({ClipName}{(loop ? ", loop" : "")})");
        }

        public void Stop()
        {
            isPlaying = false;
            Debug.Log($"AudioSource.Stop({ClipName})");
        }

        public void Pause()
        {
            isPlaying = false;
            Debug.Log($"AudioSource.Pause({ClipName})");
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
            => Debug.Log($"AudioSource.PlayOneShot({(clip != null ? clip.name : "null")})");
    }

    // 没有 Android：每个调用连同参数写到标准错误（和 EngineHost.Log），返回替身对象
    public class AndroidJavaObject : IDisposable
    {
        internal string m_desc;

        internal AndroidJavaObject() { }

        public AndroidJavaObject(string className, params object[] args)
        {
            m_desc = $"new {className}({Args(args)})";
            EngineHost.Write(m_desc);
        }

        internal static string Args(object[] args) =>
            string.Join(", ", (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j.m_desc : Convert.ToString(a, CultureInfo.InvariantCulture)));

        static string With(string first, object[] args) => args == null || args.Length == 0 ? first : first + ", " + Args(args);

        static T Result<T>(string desc)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject { m_desc = desc };
            if (typeof(T) == typeof(string)) return (T)(object)"";
            return default;
        }

        public void Call(string methodName, params object[] args) => EngineHost.Write($"{m_desc}.Call({With(methodName, args)})");

        public T Call<T>(string methodName, params object[] args)
        {
            EngineHost.Write($"{m_desc}.Call({With(methodName, args)})");
            return Result<T>($"{m_desc}.{methodName}({Args(args)})");
        }

        public T GetStatic<T>(string fieldName)
        {
            EngineHost.Write($"{m_desc}.GetStatic({fieldName})");
            return Result<T>(fieldName);
        }

        public void CallStatic(string methodName, params object[] args) => EngineHost.Write($"{m_desc}.CallStatic({With(methodName, args)})");

        public T CallStatic<T>(string methodName, params object[] args)
        {
            EngineHost.Write($"{m_desc}.CallStatic({With(methodName, args)})");
            return Result<T>($"{m_desc}.{methodName}({Args(args)})");
        }

        /// <summary>
        /// This does nothing here; Unity's Dispose releases the Java reference held by the object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            m_desc = className;
            EngineHost.Write($"new AndroidJavaClass({className})");
        }
    }

    // 只在 Android 分支用到：读 file: 地址指向的文件
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            // The file is read at once, and a missing file gives no bytes and no error, unlike
            // Unity's WWW, which loads in the background and sets error on failure.
            int i = url.IndexOf("file://", StringComparison.Ordinal);
            string path = i >= 0 ? url.Substring(i + 7) : url;
            bytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }

        public bool isDone => true;
        public byte[] bytes { get; }
        public void Dispose() { }
    }
}
