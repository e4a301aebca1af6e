// Engine stand-in: application, time, logging, preferences and resources. Time is simulated by
// Engine.Frame; PlayerPrefs are kept in a file (UNITY_PLAYERPREFS names it); Resources.Load reads
// text assets from a folder (UNITY_RESOURCES, else the Resources folder beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Engine enums, settings and services that game code reads, run without a device: values
    /// report an Android mobile player outside the editor, Time moves only when Advance is called,
    /// PlayerPrefs live in memory until Save or Flush writes them as escaped tab-separated lines,
    /// and Resources finds text files by name without extension. Screen, quality, keyboard and
    /// handheld calls only record what they are given.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; }
        /// <summary>
        /// Both this and temporaryCachePath give the system temp folder, where Unity gives separate
        /// per-app folders, so saved files here are shared with anything else using that folder.
        /// </summary>
        public static string persistentDataPath { get { return Path.GetTempPath(); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }

        /// <summary>
        /// The last URL opened; the stand-in opens no browser.
        /// </summary>
        public static string lastOpenedURL { get; private set; }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("OpenURL " + url);
        }

        public static void LoadLevel(string name) { Engine.RequestScene(name, null); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestScene(name, op);
            return op;
        }

        public static void Quit() { Engine.Quit(); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        internal static float levelLoadTime;
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            // Unlike Unity, where fixedDeltaTime is a fixed physics interval set by the project,
            // here it is overwritten every frame with the scaled frame time, so a value assigned
            // to it lasts only until the next Advance.
            fixedDeltaTime = deltaTime;
            time += deltaTime;
            // This grows by the simulated frame time, not the wall clock as in Unity, so 60 calls
            // of Advance(1/60f) make about one second however long they take.
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild = false;

        /// <summary>
        /// Stand-in's switch: false silences Log and LogWarning (errors still print).
        /// </summary>
        public static bool verbose = true;

        public static void Log(object message) { if (verbose) Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { if (verbose) Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static bool _dirty;

        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "evdafen-playerprefs.txt") : path;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null) Reload();
                return _values;
            }
        }

        /// <summary>
        /// Reads the file again, dropping what was not saved (a restart of the program).
        /// </summary>
        public static void Reload()
        {
            _values = new Dictionary<string, string>();
            _dirty = false;
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) _values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else b.Append(s[i]);
            }
            return b.ToString();
        }

        public static void Save()
        {
            if (_values == null) return;
            StringBuilder b = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in _values) b.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, b.ToString());
            _dirty = false;
        }

        internal static void Flush() { if (_dirty) Save(); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) _dirty = true; }
        public static void DeleteAll() { Values.Clear(); _dirty = true; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; _dirty = true; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }
        /// <summary>
        /// Values are stored only as text, so GetInt also parses a value written by SetString or
        /// SetFloat ("5" gives 5, "2.5" gives the default), where Unity keeps the type and returns
        /// the default for a key of another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return int.TryParse(GetString(key, null), out v) ? v : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }
    }

    public class TextAsset : Object
    {
        byte[] _bytes;

        public TextAsset(byte[] bytes) { _bytes = bytes; }

        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        /// <summary>
        /// The folder Load reads from.
        /// </summary>
        public static string Root
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
            }
        }

        /// <summary>
        /// A path without its last extension, as Unity names resources: "en" finds en.txt and
        /// "entity.type" finds entity.type.bytes. Only text assets exist here; other types load
        /// as null.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(TextAsset)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == name)
                {
                    TextAsset asset = new TextAsset(File.ReadAllBytes(file));
                    asset.name = name;
                    return asset;
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static void UnloadUnusedAssets() { }
    }

    public static class QualitySettings
    {
        static int _level = 2;

        public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { _level = index; }
        public static int GetQualityLevel() { return _level; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width = 640;
        public static int height = 960;
        public static float dpi = 326f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public static class Handheld
    {
        /// <summary>
        /// How often the device vibrated; the stand-in only counts.
        /// </summary>
        public static int vibrations;

        public static string lastMovie;

        public static void Vibrate() { vibrations++; }

        /// <summary>
        /// Nothing is played and the call returns at once with true, where Unity on a device shows
        /// the movie full screen and waits for it to end.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            lastMovie = path;
            Debug.Log("PlayFullScreenMovie " + path);
            return true;
        }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    /// <summary>
    /// The on-screen keyboard: it holds the text; the player types into the open one.
    /// </summary>
    public class TouchScreenKeyboard
    {
        public string text;
        public bool active = true;
        public bool done;
        public bool wasCanceled;

        public static Rect area = new Rect(0f, 0f, 0f, 0f);
        public static bool hideInput;

        /// <summary>
        /// The keyboard last opened and not yet done.
        /// </summary>
        public static TouchScreenKeyboard current { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            TouchScreenKeyboard k = new TouchScreenKeyboard();
            k.text = text;
            current = k;
            return k;
        }

        /// <summary>
        /// The user typing text and pressing done.
        /// </summary>
        public void Type(string typed)
        {
            text = typed;
            done = true;
            active = false;
            if (current == this) current = null;
        }
    }
}
