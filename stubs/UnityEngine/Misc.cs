// Stand-in for UnityEngine (Unity engine): Time, Debug, Application, PlayerPrefs, SystemInfo, Screen, Input, KeyCode,
// JsonUtility, LayerMask, attributes and enums, plus the marker classes of namespaces the game only imports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Static engine services that a host drives through internal calls: Time.Advance sets the
    /// frame time, Input.Press followed by BeginFrame and EndFrame marks keys down for one frame,
    /// and PlayerPrefs keeps values in memory and, after KeepIn, rewrites the whole JSON file on
    /// each change.
    /// </summary>
    public static class Time
    {
        internal static double s_time;
        private static float s_deltaTime;

        public static float deltaTime => s_deltaTime;

        public static float time => (float)s_time;

        // No time scale here: the same as deltaTime.
        public static float unscaledDeltaTime => s_deltaTime;

        internal static void Advance(float deltaTime)
        {
            s_deltaTime = deltaTime;
            s_time += deltaTime;
        }

        internal static void Reset()
        {
            s_time = 0;
            s_deltaTime = 0f;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        // Set by the host; false like a release build.
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) => Console.WriteLine(Text(message));

        public static void LogWarning(object message) => Console.WriteLine("WARNING: " + Text(message));

        public static void LogError(object message) => Console.Error.WriteLine("ERROR: " + Text(message));

        internal static void LogException(Exception e, string where) => LogError($"{where}: {e}");

        private static string Text(object message) => message?.ToString() ?? "Null";
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        // Set by the host; false like a device build.
        public static bool isEditor { get; set; }

        /// <summary>
        /// These are fixed here: isPlaying is always true and version is always 1.0.0, whereas
        /// Unity reports the real play state and the project's version.
        /// </summary>
        public static bool isPlaying => true;

        public static string version => "1.0.0";

        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    // Kept in memory for the life of the process (Host.Reset clears it).
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        private static string s_file;

        public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static void SetInt(string key, int value) => Write(() => s_values[key] = value);

        public static string GetString(string key) => GetString(key, string.Empty);

        public static string GetString(string key, string defaultValue) => s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetString(string key, string value) => Write(() => s_values[key] = value ?? string.Empty);

        public static void DeleteKey(string key) => Write(() => s_values.Remove(key));

        internal static void Clear()
        {
            s_values.Clear();
            s_file = null;
        }

        // From now on the prefs are kept in the file, as a device keeps them between runs; loads what it holds.
        internal static void KeepIn(string file)
        {
            s_file = file;
            if (File.Exists(file))
            {
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                {
                    s_values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : (object)pair.Value.GetString();
                }
            }
        }

        private static void Write(Action change)
        {
            change();
            if (s_file != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_file)));
                File.WriteAllText(s_file, JsonSerializer.Serialize(s_values));
            }
        }
    }

    public static class SystemInfo
    {
        private static string s_id;

        // Stable for this machine and user: derived from their names.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_id == null)
                {
                    byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    s_id = Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
                }
                return s_id;
            }
        }

        /// <summary>
        /// Fixed values, unlike Unity, which reports the real device model and memory size.
        /// </summary>
        public static string deviceModel => "UnityStandIn Device";

        public static int systemMemorySize => 4096;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen, not the real display.
        /// </summary>
        public static int height => 1920;

        public static Resolution currentResolution => new Resolution { width = 1080, height = 1920 };
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    // Driven by Host.PressKey: a key (or KeyCode.Mouse0..2 for the mouse buttons) is down during the next Host.Step.
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        /// <summary>
        /// Always zero here, whereas Unity gives the pointer's pixel position.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        public static bool GetMouseButtonDown(int button) => s_down.Contains(KeyCode.Mouse0 + button);

        internal static void Press(KeyCode key) => s_pending.Add(key);

        internal static void BeginFrame()
        {
            s_down.Clear();
            s_down.UnionWith(s_pending);
            s_pending.Clear();
        }

        internal static void EndFrame() => s_down.Clear();

        internal static void Reset()
        {
            s_pending.Clear();
            s_down.Clear();
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also fills public properties, while Unity's JsonUtility fills only
        /// serializable fields.
        /// </summary>
        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
        };

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            return JsonSerializer.Deserialize<T>(json, s_options);
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
        };

        // Built-in layers as in Unity; any other name gets the next user layer (8..31), as if the project defined it.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            if (!s_layers.TryGetValue(layerName, out int layer))
            {
                // The first new name gets 8 + 5 - 5 = 8 and the next gets 9; once 24 names are
                // added the next result passes 31 and gives -1, the value Unity returns for any
                // undefined name.
                layer = 8 + s_layers.Count - 5;
                if (layer > 31)
                {
                    return -1;
                }
                s_layers[layerName] = layer;
            }
            return layer;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1,
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public enum RenderTextureFormat
    {
        Default = 7,
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkingNamespace
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManagementNamespace
    {
    }
}

namespace UnityEngine.Playables
{
    public static class PlayablesNamespace
    {
    }
}
