// Stand-in for Unity's Application: a playing Android player (not the editor). persistentDataPath is
// the folder named by the GAME_DATA_DIR environment variable, else one under the system temp folder.
// Scene loads go through the scenes the host registered (Engine.RegisterScene) and happen at the end
// of the frame. OpenURL only logs the address; nothing is opened.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static string sLoadedLevelName = string.Empty;

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get { return sLoadedLevelName; } }

        /// <summary>A writable folder for saved data, created on demand.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Path.GetTempPath(), "MonsterCrew");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>At the end of the frame: destroys the scene's objects (except DontDestroyOnLoad ones), then builds the named scene.</summary>
        public static void LoadLevel(string name)
        {
            Engine.QueueLoad(name, false);
        }

        /// <summary>At the end of the frame: builds the named scene beside what is there.</summary>
        public static void LoadLevelAdditive(string name)
        {
            Engine.QueueLoad(name, true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Engine.QueueLoad(name, true);
        }

        internal static void Clear()
        {
            sLoadedLevelName = string.Empty;
            targetFrameRate = -1;
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }
}
