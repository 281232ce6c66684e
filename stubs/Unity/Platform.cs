// Stand-in for the engine's device and application services: a fixed Android device with one
// 1280x720 screen, time from the player loop, preferences kept in a file in the data folder
// (the GAME_DATA setting, by default a folder under the user's home) and Debug lines for the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor,
        Android,
        IPhonePlayer
    }

    public enum SystemLanguage
    {
        English,
        Portuguese,
        Spanish
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>
        /// A fixed value in this stub, where Unity reports the platform the player actually runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always Portuguese here, whatever the host's language, unlike Unity, which reads the
        /// device's language setting.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Portuguese; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string loadedLevelName { get { return Engine.SceneName; } }
        /// <summary>
        /// A folder inside the data folder here, where Unity gives the build's own streaming assets
        /// location.
        /// </summary>
        public static string streamingAssetsPath { get { return persistentDataPath + "StreamingAssets"; } }

        // The data folder, with a closing separator so that names appended to it stay inside it.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(path);
                return Path.GetFullPath(path).TrimEnd('/') + "/";
            }
        }

        public static void LoadLevel(string name)
        {
            Engine.RequestScene(name);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only prints the address to the host's output, where Unity hands it to the system to
            // open.
            Engine.Output.WriteLine("url: " + url);
        }
    }

    public static class Time
    {
        public static float time { get { return Engine.time; } }
        public static float deltaTime { get { return (Engine.inFixedUpdate ? Engine.FixedStep : Engine.FrameTime) * Engine.timeScale; } }
        public static float timeSinceLevelLoad { get { return Engine.time - Engine.levelLoadTime; } }
        public static float realtimeSinceStartup { get { return Engine.RealTime; } }

        public static float timeScale
        {
            get { return Engine.timeScale; }
            set { Engine.timeScale = value; }
        }
    }

    public enum ScreenOrientation
    {
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        public const int Width = 1280;
        public const int Height = 720;

        /// <summary>
        /// The size is fixed at 1280x720 and is not changed by the orientation setting above,
        /// unlike a device, whose reported size follows its screen.
        /// </summary>
        public static int width { get { return Width; } }
        public static int height { get { return Height; } }
        public static float dpi { get { return 320f; } }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// All four values are fixed here, where Unity reads them from the device.
        /// </summary>
        public static int processorCount { get { return 4; } }
        public static int systemMemorySize { get { return 4096; } }
        public static string operatingSystem { get { return "Android OS 13 / API-33 (TQ3A.230805.001)"; } }
        public static string deviceUniqueIdentifier { get { return "5f3c0e1a9b7d4c2e"; } }
    }

    public static class PlayerPrefs
    {
        // Each value is kept as its type's letter and its invariant text: "i:3", "f:0.5", "s:text".
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Application.persistentDataPath + "playerprefs.json"; } }

        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        static void Set(string key, string value)
        {
            values[key] = value;
            // Every set writes the whole file at once, where Unity keeps changes in memory until
            // Save or quit.
            Save();
        }

        static string Get(string key, char type)
        {
            string value;
            return values.TryGetValue(key, out value) && value[0] == type ? value.Substring(2) : null;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "s:" + value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value = Get(key, 'i');
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string value = Get(key, 'f');
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (values.Remove(key))
                Save();
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float value { get { return (float)random.NextDouble(); } }

        public static int Range(int min, int max)
        {
            return min < max ? random.Next(min, max) : min;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Output.WriteLine("log: " + message);
        }

        public static void LogWarning(object message)
        {
            // Warnings and errors get the same "log:" line as plain logs here, where Unity keeps
            // the three levels apart.
            Log(message);
        }

        public static void LogError(object message)
        {
            Log(message);
        }

        public static void LogException(Exception exception)
        {
            // Only the type name and message are written, with no stack trace, unlike Unity's
            // exception log.
            Log(exception.GetType().Name + ": " + exception.Message);
        }
    }
}
