// A plain stand-in for the Unity engine (UnityEngine), not the engine: only the members that the
// scripts in src/ call. These machines have no window or browser, so screen and application
// requests are said on the console.
using System.Text.Json;

namespace UnityEngine
{
    public class GameObject
    {
        readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Adding a component runs none of its messages in this stub, unlike Unity, which calls
        /// Awake at once in play mode; callers invoke Awake and Start themselves.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class CanvasRenderer : Component { }

    public class RectTransform : Component
    {
        public Rect rect { get; set; }
    }

    public record struct Rect(float width, float height);

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    public record struct Vector2(float x, float y)
    {
        public Vector2 normalized
        {
            get
            {
                float length = MathF.Sqrt(x * x + y * y);
                return length > 0 ? new Vector2(x / length, y / length) : default;
            }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public record struct Color(float r, float g, float b, float a = 1f)
    {
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
    }

    public struct UIVertex
    {
        public static readonly UIVertex simpleVert = new UIVertex { color = new Color(1f, 1f, 1f) };
        public Vector2 position;
        public Color color;
    }

    public enum FullScreenMode { FullScreenWindow, Windowed }

    public static class Screen
    {
        static bool isFullScreen = true;
        static FullScreenMode mode = FullScreenMode.FullScreenWindow;

        public static int width { get; private set; }
        public static int height { get; private set; }

        public static bool fullScreen
        {
            get => isFullScreen;
            set { isFullScreen = value; Console.WriteLine($"Screen: fullScreen = {value}"); }
        }

        public static FullScreenMode fullScreenMode
        {
            get => mode;
            set { mode = value; Console.WriteLine($"Screen: fullScreenMode = {value}"); }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            isFullScreen = fullscreen;
            mode = fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
            Console.WriteLine($"Screen: SetResolution({width}, {height}, fullscreen: {fullscreen})");
        }
    }

    /// <summary>
    /// isPlaying can be set from outside in this stub, unlike Unity, where it is read-only.
    /// </summary>
    public static class Application
    {
        /// <summary>True while in play mode; the host that plays the engine's part sets it on entering.</summary>
        public static bool isPlaying { get; set; } = true;

        public static void Quit()
        {
            Console.WriteLine("Application: Quit");
            isPlaying = false;
        }

        public static void OpenURL(string url) => Console.WriteLine("Application: OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// This stub parses with System.Text.Json, so a top-level JSON array can be read, unlike
        /// Unity's JsonUtility, which supports only objects at the top level.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
