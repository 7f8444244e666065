// Stand-in for Unity's UnityEngine.Application and RuntimePlatform (Unity is not available on this machine).
using System;
using System.IO;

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
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        // JALROVEX_PLATFORM, Android by default.
        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform p;
                return Enum.TryParse(Environment.GetEnvironmentVariable("JALROVEX_PLATFORM"), out p) ? p : RuntimePlatform.Android;
            }
        }

        // JALROVEX_DATA, <current dir>/data by default; made when missing, as on a phone.
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("JALROVEX_DATA");
                p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "data" : p);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[open url] " + url);
        }

        // The load happens at the end of this frame (Host.Step).
        public static void LoadLevel(string name)
        {
            Host.pendingLevel = name;
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Host.pendingLevel = name;
            Host.pendingOps.Add(op);
            return op;
        }
    }
}
