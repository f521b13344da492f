// Stand-in for the Unity engine: Application (paths set by the host, an Android phone), Screen (portrait 720x1280),
// SystemInfo and Debug (to standard error).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer, Android, WP8Player, BB10Player }

    public static class Application
    {
        public static string dataPath { get; private set; } = Directory.GetCurrentDirectory();
        public static string streamingAssetsPath { get; private set; } = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        public static string persistentDataPath { get; private set; } = Directory.GetCurrentDirectory();

        /// <summary>Host: where the app's files are (the APK's data, its StreamingAssets, the phone's private storage).</summary>
        public static void SetPaths(string dataPath, string streamingAssetsPath, string persistentDataPath)
        {
            Application.dataPath = dataPath;
            Application.streamingAssetsPath = streamingAssetsPath;
            Application.persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Forget();
        }

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;

        /// <summary>Host: set once the app called Quit.</summary>
        public static bool QuitRequested { get; private set; }
        public static void Quit() => QuitRequested = true;

        /// <summary>Host: the addresses handed to the phone's browser (or store) that the host has not shown yet.</summary>
        public static readonly System.Collections.Concurrent.ConcurrentQueue<string> OpenedUrls = new System.Collections.Concurrent.ConcurrentQueue<string>();

        public static void OpenURL(string url)
        {
            Console.Error.WriteLine("[OpenURL] " + url);
            OpenedUrls.Enqueue(url);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "unknown Android SDK built for x86";
        public static string operatingSystem => "Android OS 4.4.2 / API-19 (KK/4.4.2)";
        // Android gives a hash of the device's id: here the machine's.
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }
}
