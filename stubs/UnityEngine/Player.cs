// Stands in for the rest of the UnityEngine API the scripts use: time, input, screen and camera,
// PlayerPrefs, Resources, Application, Debug, WWW, scenes and Analytics. Nothing is drawn or played:
// sprites, renderers, animators, particles and audio only hold their values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at one sixtieth of a second in this stub; in Unity it is the measured length of
        /// the last frame.
        /// </summary>
        public static float deltaTime => 1 / 60f;
        public static float fixedDeltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount => Engine._touch.HasValue ? 1 : 0;
        /// <summary>
        /// Ignores the index and gives the one held touch, since at most one exists here; Unity
        /// returns the touch at that index.
        /// </summary>
        public static Touch GetTouch(int index) => Engine._touch.Value;
        public static bool GetKeyDown(KeyCode key) => Engine._keys.Contains(key);
        public static Vector3 mousePosition => Engine._touch?.position ?? Vector2.zero;
        /// <summary>
        /// Always 0 in this stub; Unity returns the axis's current input value.
        /// </summary>
        public static float GetAxis(string axisName) => 0;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        public static Camera main => Engine._objects.Where(go => go.activeInHierarchy && go.tag == "MainCamera")
            .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float aspect = (float)Screen.width / Screen.height;
            return transform.position + new Vector3((point.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                (point.y / Screen.height - 0.5f) * 2 * orthographicSize, point.z);
        }
    }

    public static class PlayerPrefs
    {
        static readonly SortedDictionary<string, object> _values = new SortedDictionary<string, object>();
        static string _file;

        internal static IDictionary<string, object> Values => _values;

        internal static string File
        {
            get => _file;
            set
            {
                _file = value;
                if (System.IO.File.Exists(value))
                    foreach (string[] line in System.IO.File.ReadAllLines(value).Select(l => l.Split('\t')).Where(l => l.Length == 3))
                        _values[line[1]] = line[0] == "i" ? int.Parse(line[2]) : line[0] == "f" ? float.Parse(line[2]) : (object)line[2];
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => _values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => _values.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            _values.Clear();
            Save();
        }

        public static void Save()
        {
            if (_file != null)
                System.IO.File.WriteAllLines(_file, _values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + p.Key + "\t" + p.Value));
        }

        static void Set(string key, object value)
        {
            _values[key] = value;
            Save();
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Finds only .txt files under Resources beside the program, loaded as TextAsset; Unity
        /// loads any asset type from its Resources folders.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
            return System.IO.File.Exists(file) ? new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = System.IO.File.ReadAllText(file) } : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Application.dataPath, "Resources", path);
            if (!Directory.Exists(folder))
                return new T[0];
            return Directory.GetFiles(folder, "*.txt").Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).OfType<T>().ToArray();
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android
    }

    public static class Application
    {
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string identifier => "com.retro.brickbreaker";
        public static string version => "1.0";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        /// <summary>
        /// Sets a flag instead of closing the program as Unity does.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Ignores rect and pivot, which Unity uses to cut and anchor the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public class WWW
    {
        public bool isDone => true;
        public string error { get; }
        readonly byte[] bytes = new byte[0];

        /// <summary>
        /// Blocks until the file or download is read, so isDone is always true; Unity's WWW loads
        /// in the background.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                bytes = url.StartsWith("file://") ? System.IO.File.ReadAllBytes(new Uri(url).LocalPath)
                    : new HttpClient { Timeout = TimeSpan.FromSeconds(5) }.GetByteArrayAsync(url).Result;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        // the width and height of a PNG are big-endian at bytes 16 and 20 of its header
        public Texture2D texture => bytes.Length < 24 ? new Texture2D(8, 8)
            : new Texture2D(bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19], bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23]);
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Material : Object
    {
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => _bools[name] = value;
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName };
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) =>
            Debug.Log("Analytics " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
    }
}
