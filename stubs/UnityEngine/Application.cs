// Stand-in for UnityEngine.Application (engine, not rebuilt): paths and version set by the host, Quit ends the host's loop.
using System;
namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { English = 10, Unknown = 43 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public static class Application
    {
        public static string dataPath { get; set; } = System.IO.Path.Combine(Environment.CurrentDirectory, "Data");
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(Environment.CurrentDirectory, "PersistentData");
        public static string streamingAssetsPath => System.IO.Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => System.IO.Path.GetTempPath();
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "ATLYSS";
        public static string companyName { get; set; } = "";
        public static string identifier => "com." + companyName + "." + productName;
        public static string unityVersion => "2021.3.0f1";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool isBatchMode => true;
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed to LinuxPlayer whatever the machine, as isBatchMode is fixed true and isEditor
        /// false; Unity reports the real platform and launch mode.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            quitting?.Invoke();
            EngineHost.BroadcastAll("OnApplicationQuit");
            EngineHost.quitRequested = true;
        }
        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }
}
