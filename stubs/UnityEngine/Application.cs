// Stands in for the Unity engine: Application, Screen, QualitySettings, Debug, PlayerPrefs, Resources, Cursor, Gizmos.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // The path comes from StandInSettings rather than the platform's app folder, and
                // each read creates the directory when it is missing.
                string path = Path.GetFullPath(StandInSettings.PersistentDataPath).TrimEnd('/', '\\');
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath { get { return Path.GetFullPath("Assets").Replace('\\', '/'); } }
        /// <summary>
        /// Gives only two answers, picked by StandInSettings.Android, whatever machine runs it.
        /// </summary>
        public static RuntimePlatform platform { get { return StandInSettings.Android ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string identifier { get { return "com.standin.game"; } }
        public static NetworkReachability internetReachability
        {
            get { return StandInSettings.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // Like a browser opening over the app and closing again.
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
            StandInEngine.SendToActiveObjects("OnApplicationFocus", false);
            StandInEngine.SendToActiveObjects("OnApplicationFocus", true);
        }

    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        static readonly int[,] s_Modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static Resolution[] resolutions
        {
            get
            {
                var all = new Resolution[s_Modes.GetLength(0)];
                for (int i = 0; i < all.Length; i++) all[i] = new Resolution { width = s_Modes[i, 0], height = s_Modes[i, 1] };
                return all;
            }
        }
        /// <summary>
        /// Takes effect at once, unlike Unity, which switches at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int s_Level = 5;
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return s_Level; }
        /// <summary>
        /// applyExpensiveChanges is ignored and only the index is kept, so vSyncCount and
        /// shadowDistance do not follow the level as they do in Unity.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static int vSyncCount { get; set; } = 1;
        public static float shadowDistance { get; set; } = 150f;
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return StandInSettings.DebugBuild; } }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    // Strings kept in a file under persistentDataPath, a line each, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (s_Prefs != null) return s_Prefs;
                s_Prefs = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length == 2) s_Prefs[Uri.UnescapeDataString(p[0])] = Uri.UnescapeDataString(p[1]);
                    }
                return s_Prefs;
            }
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            var sb = new StringBuilder();
            foreach (var pair in Prefs)
                sb.Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(pair.Value)).Append('\n');
            File.WriteAllText(FilePath, sb.ToString());
        }
        public static string GetString(string key) { return Prefs.TryGetValue(key, out string value) ? value : ""; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    // Loads from ./Assets/Resources: text files give TextAssets; art is missing and gives null.
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in s_TextExtensions)
            {
                string file = Path.Combine("Assets", "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        /// <summary>
        /// Frees nothing, unlike Unity, which unloads assets no longer referenced; it only returns
        /// a new AsyncOperation.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Gizmos
    {
        /// <summary>
        /// Draws nothing, where Unity draws the ray in the scene view.
        /// </summary>
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
