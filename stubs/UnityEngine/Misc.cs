// Stand-in for Unity's engine (platform services): Time, Debug, Application, Screen, SystemInfo, Handheld, PlayerPrefs
// (a JSON file), SceneManager, WWW/WWWForm (a real HTTP request) and the Inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
        public static float time => Player.time;
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => Player.time;
        public static int frameCount => Player.frameCount;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float smoothDeltaTime => deltaTime;
        internal static void ResetClock() { unscaledTime = 0f; timeScale = 1f; deltaTime = unscaledDeltaTime = Player.frameStep; }
    }

    public static class Debug
    {
        static string Str(object o) => o == null ? "Null" : o.ToString();
        public static void Log(object message) => Engine.Log(Str(message));
        /// <summary>
        /// The context argument is ignored here, whereas Unity uses it to highlight the given
        /// object in the Editor when the message is selected.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Engine.Log("[Warning] " + Str(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Engine.Log("[Error] " + Str(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Engine.LogException(exception);
        /// <summary>
        /// Always false in this stub, while Unity reports true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Fixed to IPhonePlayer whatever the host, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.IPhonePlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        /// <summary>
        /// A fixed string here; Unity returns the version set in the project's Player Settings.
        /// </summary>
        public static string version => "1.0";
        /// <summary>
        /// A folder under the host's temp directory, unlike Unity, which uses a platform-specific
        /// persistent location per application.
        /// </summary>
        public static string persistentDataPath => Path.Combine(Path.GetTempPath(), "MergePlus");
        /// <summary>
        /// Only logs the URL; Unity opens it in the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Engine.Log("[App] OpenURL " + url);
        /// <summary>
        /// Only logs; in a built player Unity ends the application.
        /// </summary>
        public static void Quit() => Engine.Log("[App] Quit");
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size of 1080 by 1920 regardless of the host, whereas Unity reports the
        /// real screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class SystemInfo
    {
        static string id;
        public static string deviceUniqueIdentifier => id ??= MakeId();
        static string MakeId()
        {
            string seed = Environment.MachineName;
            try { if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim(); } catch (Exception) { }
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes("device:" + seed))).ToLowerInvariant();
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs; Unity vibrates the handheld device.
        /// </summary>
        public static void Vibrate() => Engine.Log("[Device] Vibrate");
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loadedFrom;

        static Dictionary<string, object> D
        {
            get
            {
                if (data != null && loadedFrom == Player.prefsPath) return data;
                data = new Dictionary<string, object>();
                loadedFrom = Player.prefsPath;
                if (loadedFrom != null && File.Exists(loadedFrom))
                {
                    try
                    {
                        using var doc = JsonDocument.Parse(File.ReadAllText(loadedFrom));
                        foreach (var p in doc.RootElement.EnumerateObject())
                        {
                            var v = p.Value;
                            data[p.Name] = v.ValueKind == JsonValueKind.String ? v.GetString()
                                : v.ValueKind == JsonValueKind.Number ? (v.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && v.TryGetInt32(out var i) ? i : (object)v.GetSingle())
                                : v.GetRawText();
                        }
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + loadedFrom + ": " + e.Message); }
                }
                return data;
            }
        }

        static void Write()
        {
            var path = Player.prefsPath;
            if (path == null) return;
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (var kv in D)
                {
                    w.WritePropertyName(kv.Key);
                    switch (kv.Value)
                    {
                        case int i: w.WriteNumberValue(i); break;
                        case float f:
                            var s = float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0";
                            w.WriteRawValue(s.IndexOfAny(new[] { '.', 'E' }) < 0 ? s + ".0" : s); break;
                        default: w.WriteStringValue(kv.Value?.ToString()); break;
                    }
                }
                w.WriteEndObject();
            }
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllBytes(path, ms.ToArray());
        }

        internal static void ClearCache() { data = null; loadedFrom = null; }
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => D.TryGetValue(key, out var v) ? v is float f ? f : v is int i ? i : defaultValue : defaultValue;
        /// <summary>
        /// Every Set, DeleteKey and DeleteAll rewrites the whole JSON file at once, and nothing is
        /// written while Player.prefsPath is null; Unity keeps changes in memory until Save or
        /// application quit.
        /// </summary>
        public static void SetString(string key, string value) { D[key] = value ?? ""; Write(); }
        public static void SetInt(string key, int value) { D[key] = value; Write(); }
        public static void SetFloat(string key, float value) { D[key] = value; Write(); }
        public static void DeleteKey(string key) { if (D.Remove(key)) Write(); }
        public static void DeleteAll() { D.Clear(); Write(); }
        public static void Save() => Write();
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data => new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result;
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        volatile bool done;
        string textV = "", errorV;
        byte[] bytesV = Array.Empty<byte>();
        public string url { get; }
        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            var fields = form == null ? null : new List<KeyValuePair<string, string>>(form.fields);
            Task.Run(() => Send(fields));
        }
        async Task Send(List<KeyValuePair<string, string>> fields)
        {
            try
            {
                using var req = new HttpRequestMessage(fields == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (fields != null) req.Content = new FormUrlEncodedContent(fields);
                using var resp = await client.SendAsync(req).ConfigureAwait(false);
                bytesV = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                textV = Encoding.UTF8.GetString(bytesV);
                if (!resp.IsSuccessStatusCode) errorV = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
            }
            catch (TaskCanceledException) { errorV = "Request timeout"; }
            catch (Exception e) { errorV = string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message; }
            finally { done = true; }
        }
        public bool isDone => done;
        /// <summary>
        /// Jumps from 0 to 1 when the request finishes, unlike Unity, which reports intermediate
        /// download progress.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public string text => done ? textV : "";
        public byte[] bytes => done ? bytesV : Array.Empty<byte>();
        public string error => done ? errorV : null;
        public override bool keepWaiting => !done;
        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a download still in progress.
        /// </summary>
        public void Dispose() { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
    }
}
