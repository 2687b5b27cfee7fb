// Stand-in for Unity's Application: the platform, the program's folders, the loaded level and the
// level loads, which Engine carries out at the end of the frame.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static int s_loadedLevel;
        internal static string s_loadedLevelName = "";
        internal static bool s_isLoadingLevel;
        static string s_persistentDataPath;

        // The host may set the platform, the language and the folders; by default a Linux player
        // with its data beside the program and a fresh temporary folder for saved data.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(s_persistentDataPath);
                }
                return s_persistentDataPath;
            }
            set { s_persistentDataPath = value; }
        }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        // The player makes the cache folder, as the data folder.
        public static string temporaryCachePath { get { return Directory.CreateDirectory(Path.Combine(persistentDataPath, "Cache")).FullName; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static int loadedLevel { get { return s_loadedLevel; } }
        public static string loadedLevelName { get { return s_loadedLevelName; } }
        public static int levelCount { get { return Engine.SceneCount; } }
        public static bool isLoadingLevel { get { return s_isLoadingLevel; } }

        public static void LoadLevel(int index) { Engine.RequestLoad(index, false, null); }
        public static void LoadLevel(string name) { Engine.RequestLoad(Engine.SceneIndex(name), false, null); }
        public static AsyncOperation LoadLevelAsync(int index)
        {
            var op = new AsyncOperation();
            Engine.RequestLoad(index, false, op);
            return op;
        }
        public static AsyncOperation LoadLevelAsync(string name) { return LoadLevelAsync(Engine.SceneIndex(name)); }

        // Asks the player to close: the host ends its frame loop and sends OnApplicationQuit.
        public static void Quit() { Engine.QuitRequested = true; }

        internal static void Reset()
        {
            s_loadedLevel = 0;
            s_loadedLevelName = "";
            s_isLoadingLevel = false;
            platform = RuntimePlatform.LinuxPlayer;
            systemLanguage = SystemLanguage.English;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13,
        WindowsStoreApps = 18, PS4 = 25, XboxOne = 27
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
}
