// Stand-in for Unity's value types and services: Color, vectors, Mathf, Random, Time, Screen,
// Debug, Application, PlayerPrefs and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color cyan => new Color(0, 1, 1);
        public static Color magenta => new Color(1, 0, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color c) => $"{Byte(c.r):X2}{Byte(c.g):X2}{Byte(c.b):X2}";
        static int Byte(float v) => Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : new Vector3();
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        /// <summary>
        /// This seeds System.Random, so a seed gives a different sequence here than the same seed
        /// does in Unity.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);
        /// <summary>The upper bound is excluded; an empty range gives min.</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>Both bounds included.</summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Time
    {
        /// <summary>One frame is one fixed step.</summary>
        public static float deltaTime => 0.02f;
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1280 here, while Unity reports the current screen or window width.
        /// </summary>
        public static int width => 1280;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception e) => Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
    }

    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        IPhonePlayer = 8,
    }

    public static class Application
    {
        /// <summary>
        /// Fixed to LinuxPlayer whatever the host is, while Unity reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>PERSISTENT_DATA_PATH, else a folder under the local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "xiuxian");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>Kept in a JSON file in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, int> Read() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out var v) ? v : defaultValue;

        /// <summary>
        /// Writes the file on every call, while Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit; only int values exist here.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs));
        }
    }

    public class Texture : Object { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here; Unity's RangeAttribute keeps them as min and max.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public class Canvas : Behaviour
    {
        /// <summary>There is no layout to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace Unity.Mathematics
{
    public static class math
    {
        public static int abs(int x) => Math.Abs(x);
    }
}
