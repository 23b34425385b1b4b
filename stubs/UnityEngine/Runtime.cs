// Stand-in for the Unity engine: time, input, screen, application, logging, resources, the camera,
// 2D ray casts, scenes and the attributes that the game's scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static bool down, up;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Always true here, where Unity reports whether a mouse is attached.
        /// </summary>
        public static bool mousePresent => true;
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>True only in the frame of the change.</summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// fullscreen is ignored here; Unity also switches the window mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public static class Application
    {
        internal static bool quit;

        public static void Quit()
        {
            // Only sets a flag and logs; unlike a Unity player, the process does not end and the
            // calling code runs on.
            quit = true;
            Engine.Event("application quit");
        }

        /// <summary>From the process's culture (LANG); no culture gives English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                if (culture.Equals(CultureInfo.InvariantCulture)) return SystemLanguage.English;
                while (!culture.IsNeutralCulture && !culture.Parent.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Event("log: " + message);
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Reads the file of that path, whatever its extension, from the Resources folder beside the program.</summary>
        public static Object Load(string path)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>
        /// Unity picks the first enabled camera tagged MainCamera; with no tags here, the first
        /// enabled camera on an active object is taken, in creation order.
        /// </summary>
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3(
            (p.x / Screen.width * 2 - 1) * orthographicSize * aspect, (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = p - transform.position;
            return new Vector3((d.x / (orthographicSize * aspect) + 1) * Screen.width / 2, (d.y / orthographicSize + 1) * Screen.height / 2, d.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public struct RaycastHit2D
    {
        public Transform transform;
    }

    public static class Physics2D
    {
        /// <summary>For the zero direction: every enabled collider of an active object whose box holds the point, nearest the camera first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => Engine.objects
            .Where(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<BoxCollider2D>())
            .Where(c => c != null && c.enabled && Holds(c, origin))
            .OrderBy(c => c.transform.position.z)
            .Select(c => new RaycastHit2D { transform = c.transform }).ToArray();

        static bool Holds(BoxCollider2D c, Vector2 point)
        {
            var local = c.transform.InverseTransformPoint(new Vector3(point.x, point.y, c.transform.position.z));
            return Math.Abs(local.x) <= c.size.x / 2 && Math.Abs(local.y) <= c.size.y / 2;
        }
    }

    /// <summary>Off Android these cannot be created, as in Unity.</summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className) => throw new Exception("AndroidJavaObject is only available on Android");
        public T Call<T>(string methodName, params object[] args) => throw new NotSupportedException();
        public T CallStatic<T>(string methodName, params object[] args) => throw new NotSupportedException();
        public T GetStatic<T>(string fieldName) => throw new NotSupportedException();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// Unity adds the named component whenever this type is added to an object; here the attribute
    /// does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>What Unity's build settings hold: each scene's name and the code that builds it, filled by the project.</summary>
        public static readonly List<(string name, Action build)> buildScenes = new List<(string, Action)>();

        /// <summary>Takes effect at the end of the current frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.inFrame) Engine.pendingScene = sceneName;
            else Engine.LoadScene(sceneName);
        }
    }
}
