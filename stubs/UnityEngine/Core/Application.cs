// Stand-in for UnityEngine.Application (plain stand-in: a desktop player whose data folder is the
// host's data folder; log messages are raised to the subscribers).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public const string DataFolderVariable = "HOST_DATA_DIR";
        private static string dataFolder;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity, which builds this path from the company and product names, the
                // stub reads the HOST_DATA_DIR environment variable or falls back to a host-data
                // folder under the temp path, and creates the folder on every read.
                dataFolder ??= Environment.GetEnvironmentVariable(DataFolderVariable) ?? Path.Combine(Path.GetTempPath(), "host-data");
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
        }

        /// <summary>
        /// Host and tests only: points the data folder (persistent data and PlayerPrefs) elsewhere.
        /// </summary>
        public static void SetDataFolder(string path)
        {
            dataFolder = path;
            DataFolderGeneration++;
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// Counts SetDataFolder calls, so stand-ins that keep files there know to read them again.
        /// </summary>
        internal static int DataFolderGeneration { get; private set; }

        public static string version { get; set; } = "1.14.0";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string installerName => "host";
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Store;
        public static string identifier => "host.game";
        public static string productName => "Game";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
            QuitRequested = true;
        }

        /// <summary>
        /// The exit code is ignored here, while Unity hands it to the ending process.
        /// </summary>
        public static void Quit(int exitCode) => Quit();

        /// <summary>
        /// Set when the game asked to quit; the host ends its loop.
        /// </summary>
        public static bool QuitRequested { get; set; }

        /// <summary>
        /// The URL is only printed, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[OpenURL] " + url);

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum ApplicationInstallMode
    {
        Unknown,
        Store,
        DeveloperBuild,
        Adhoc,
        Enterprise,
        Editor
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English = 10,
        Russian = 30,
        Unknown = 42
    }
}
