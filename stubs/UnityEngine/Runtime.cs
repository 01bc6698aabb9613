// Stand-in for the Unity engine (UnityEngine): time, input, logging, application, player prefs,
// resources, coroutine types and the plain components the project uses. No renderer, audio or
// physics solver: components hold their state and the frame loop in StandIn.Engine drives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime = Engine.FrameTime;
        public static float time;
        public static int frameCount;
    }

    public enum KeyCode { None, Escape, Return, Space, Backspace }

    /// <summary>Mouse button 0 and keys, set by the host (the player program) between frames.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static bool s_held, s_down, s_up;
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

        /// <summary>
        /// Only mouse button 0 is tracked, so buttons 1 and 2 always read false here, where Unity
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_up;
        public static bool GetMouseButton(int button) => button == 0 && s_held;
        public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key);

        public static void Press(Vector3 pos) { mousePosition = pos; s_down = s_held = true; }
        public static void Move(Vector3 pos) { mousePosition = pos; }
        public static void Release(Vector3 pos) { mousePosition = pos; s_held = false; s_up = true; }
        public static void Key(KeyCode key) { s_keys.Add(key); }
        internal static void EndFrame() { s_down = s_up = false; s_keys.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Errors go to standard output exactly like Log, while Unity logs them with error
        /// severity.
        /// </summary>
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, WindowsPlayer }
    public enum SystemLanguage { ChineseSimplified, ChineseTraditional, Chinese, English }

    public static class Application
    {
        /// <summary>URLs opened so far; a stand-in has no browser.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        /// <summary>
        /// This is always LinuxPlayer here, whatever the machine, where Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage = SystemLanguage.ChineseSimplified;
        public static string version => "1.0";
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>The folder the GAME_DATA_DIR environment variable names, else ~/.idiom-game.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".idiom-game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("OpenURL " + url);
        }
        /// <summary>
        /// Does nothing here; in a built Unity player it closes the application.
        /// </summary>
        public static void Quit() { }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_values;
        static string s_file;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return s_values;
            }
        }
        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(s_file, JsonSerializer.Serialize(s_values));
        }
        public static int GetInt(string key, int def = 0) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : def;
        public static string GetString(string key, string def = "") =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : def;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static void DeleteAll()
        {
            Values.Clear();
            File.WriteAllText(s_file, "{}");
        }
        public static void Save() { }
    }

    public class TextAsset : Object
    {
        public string text;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public static class Resources
    {
        static string Root => Path.Combine(Engine.AssetsPath, "Resources");

        static string FileOf(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
        }

        /// <summary>A text file is a TextAsset; anything else is the prefab of that path (blank if not described).</summary>
        public static Object Load(string path)
        {
            string file = FileOf(path);
            if (file != null && IsText(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            return Engine.LoadPrefab(path);
        }
        static bool IsText(string file) => file.EndsWith(".json") || file.EndsWith(".txt") || file.EndsWith(".bytes");

        public static Object Load(string path, Type type)
        {
            // A Sprite or AudioClip is made for any path, whether or not a file exists there,
            // where Unity returns null when no such asset is found.
            if (type == typeof(Sprite)) return new Sprite { name = path };
            if (type == typeof(AudioClip)) return new AudioClip { name = Path.GetFileName(path) };
            if (type == typeof(GameObject)) return Engine.LoadPrefab(path);
            return Load(path);
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            string dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                .Select(f => Load<T>(folder + "/" + Path.GetFileNameWithoutExtension(f))).ToArray();
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal float waitUntil;
        internal object waitFor;
        internal bool done;
    }
    public class AsyncOperation : YieldInstruction
    {
        internal string m_scene;
        internal float m_progress;
        public bool isDone { get; internal set; }
        public float progress => m_progress;
        public bool allowSceneActivation = true;
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
    }

    /// <summary>Maps world to screen one to one.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// The camera is found by the object name Main Camera and created blank if absent, where
        /// Unity returns the first enabled camera tagged MainCamera, or null.
        /// </summary>
        public static Camera main => GameObject.Find("Main Camera").GetComponent<Camera>();
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) =>
            RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 local = rect.InverseTransformPoint(screenPoint);
            return rect.rect.Contains(local);
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 world)
        {
            world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>Names of the clips played, in order (no sound device).</summary>
        public readonly List<string> played = new List<string>();
        public void Play() { isPlaying = clip != null; if (clip != null) played.Add(clip.name); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool simulated = true;
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
    public class CircleCollider2D : Collider2D { }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public float speed = 1f;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        /// <summary>
        /// Both Play overloads do nothing here, while Unity's Animator switches to the named state.
        /// </summary>
        public void Play(string state) { }
        public void Play(string state, int layer, float normalizedTime) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class TrailRenderer : Behaviour
    {
        public void Clear() { }
    }

    /// <summary>Java bridge: never reached off Android.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T GetStatic<T>(string field) => default(T);
        public void Call(string method, params object[] args) { }
        public T Call<T>(string method, params object[] args) => default(T);
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>Reads a file: URL (the Android database copy path); no network.</summary>
    public class WWW
    {
        public byte[] bytes;
        public bool isDone => true;
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            bytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }
    }
}
