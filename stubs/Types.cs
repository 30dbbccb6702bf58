// Stand-in for the Unity engine's value types, assets, components and services that the scripts
// call (not the real engine): vectors, maths, time, input, PlayerPrefs kept in a text file,
// Resources, sprites, audio, animators, renderers, text meshes and the camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
        }
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static float value => (float)random.NextDouble();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
        /// <summary>
        /// Returns the raw frame time, unlike Unity, whose smoothDeltaTime is smoothed over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime => Engine.FrameTime;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mousePosition;
        /// <summary>
        /// Only button 0 is ever reported pressed here, whereas Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && Engine.mouseHeld;
        public static bool GetKeyDown(KeyCode key) => Engine.keyDown == key;
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString());
    }

    /// <summary>
    /// Kept in a text file, one "type key value" line each: playerprefs.txt in the working
    /// directory, or the file the PLAYERPREFS_FILE setting names. Set changes memory; Save writes.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loaded;
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loaded == FilePath) return values;
                loaded = FilePath;
                values = new Dictionary<string, object>();
                if (File.Exists(loaded))
                    foreach (var parts in File.ReadAllLines(loaded).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                        values[parts[1]] = parts[0] == "i" ? int.Parse(parts[2]) : parts[0] == "f" ? float.Parse(parts[2], CultureInfo.InvariantCulture) : (object)parts[2];
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => Values.TryGetValue(key, out var v) && v is float f ? f : 0;
        public static string GetString(string key) => Values.TryGetValue(key, out var v) && v is string s ? s : "";
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p =>
            (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + p.Key + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object[]> folders = new Dictionary<string, Object[]>();
        public static T[] LoadAll<T>(string path) where T : Object =>
            folders.TryGetValue(path, out var assets) ? assets.OfType<T>().ToArray() : new T[0];
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop, mute, isPlaying;
        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false once a non-looping
        /// clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// This does nothing and leaves isPlaying as it is, whereas Unity plays the clip once
        /// alongside whatever is playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Component
    {
        internal readonly SortedDictionary<string, bool> flags = new SortedDictionary<string, bool>();
        public void SetBool(string name, bool value) => flags[name] = value;
        public bool GetBool(string name) => flags.TryGetValue(name, out var v) && v;
    }

    public class Material : Object { }

    public class Font : Object
    {
        public Material material;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    public enum TextAnchor { MiddleCenter }

    /// <summary>Adding one brings the Renderer it draws with.</summary>
    public class TextMesh : Component
    {
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color32 color;
        public string text;
        internal override void Added() => gameObject.AddComponent<Renderer>();
    }

    /// <summary>An orthographic view of a fixed 1280 by 720 pixel screen, one pixel a world unit.</summary>
    public class Camera : Component
    {
        public const float Width = 1280, Height = 720;
        public static Camera main => Engine.Active().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            new Vector3(transform.position.x + p.x - Width / 2, transform.position.y + p.y - Height / 2, transform.position.z + p.z);
    }
}
