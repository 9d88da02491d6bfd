// Stand-in for Unity's engine (assets and built-in components): Resources (files under Player.resourcesPath),
// TextAsset, Sprite, Texture2D (blank pixels, real PNG bytes), AudioClip, AudioSource (a log line per clip heard),
// Camera (plain screen<->world mapping), Canvas, CanvasGroup, Animator (states without clips end at once).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Sprite[]> atlases = new Dictionary<string, Sprite[]>();
        static readonly HashSet<string> textExt = new HashSet<string> { ".json", ".txt", ".bytes", ".csv", ".xml", ".yaml", ".html", ".htm" };
        static readonly HashSet<string> audioExt = new HashSet<string> { ".wav", ".mp3", ".ogg", ".aif", ".aiff", ".clip" };
        static readonly HashSet<string> prefabExt = new HashSet<string> { ".placeholder", ".prefab" };
        static string Root => string.IsNullOrEmpty(Player.resourcesPath) ? Path.Combine(AppContext.BaseDirectory, "Resources") : Player.resourcesPath;

        static IEnumerable<string> Listing(string dir) => Directory.Exists(dir)
            ? Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta", StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal)
            : Enumerable.Empty<string>();
        static string Full(string path) => Path.Combine(Root, (path ?? "").Replace('\\', '/').Trim('/'));
        static IEnumerable<string> Files(string path)
        {
            var full = Full(path);
            var name = Path.GetFileName(full);
            return Listing(Path.GetDirectoryName(full)).Where(f => Path.GetFileNameWithoutExtension(f) == name);
        }
        internal static void ClearCache() { cache.Clear(); atlases.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>
        /// Loads files read from disk under Root on every uncached call, matched by file name
        /// without extension, instead of Unity's built Resources folders.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var f in Files(path)) { var o = Asset(f, systemTypeInstance); if (o != null) return o; }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var res = new List<Object>();
            foreach (var f in Files(path).Concat(Listing(Full(path))))
            {
                if (Ext(f) == ".atlas" && systemTypeInstance.IsAssignableFrom(typeof(Sprite))) res.AddRange(Atlas(f));
                else { var o = Asset(f, systemTypeInstance); if (o != null) res.Add(o); }
            }
            return res.ToArray();
        }

        static string Ext(string f) => Path.GetExtension(f).ToLowerInvariant();
        static Object Asset(string file, Type type)
        {
            var ext = Ext(file);
            Type kind;
            if (textExt.Contains(ext)) kind = typeof(TextAsset);
            else if (ext == ".atlas") kind = type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
            else
            {
                var kinds = prefabExt.Contains(ext) ? new[] { typeof(GameObject), typeof(AudioClip), typeof(Texture2D), typeof(Sprite) }
                    : audioExt.Contains(ext) ? new[] { typeof(AudioClip) } : new[] { typeof(Texture2D), typeof(Sprite) };
                kind = kinds.FirstOrDefault(type.IsAssignableFrom);
            }
            if (kind == null || !type.IsAssignableFrom(kind)) return null;
            var key = file + "|" + kind.Name;
            if (cache.TryGetValue(key, out var o)) return o;
            var name = Path.GetFileNameWithoutExtension(file);
            if (kind == typeof(TextAsset)) o = new TextAsset(File.ReadAllText(file)) { objName = name };
            else if (kind == typeof(GameObject)) { var g = GameObject.Make(name, true); g.placeholder = true; o = g; }
            else if (kind == typeof(AudioClip)) o = new AudioClip { objName = name };
            else if (kind == typeof(Texture2D)) o = new Texture2D(2, 2) { objName = name };
            else if (ext == ".atlas") { var a = Atlas(file); if (a.Length == 0) return null; o = a[0]; }
            else o = new Sprite { objName = name };
            return cache[key] = o;
        }
        static Sprite[] Atlas(string file)
        {
            if (atlases.TryGetValue(file, out var a)) return a;
            var tex = new Texture2D(2, 2) { objName = Path.GetFileNameWithoutExtension(file) };
            a = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => new Sprite { objName = l, texture = tex }).ToArray();
            return atlases[file] = a;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text ?? ""; }
        public string text => content;
        /// <summary>
        /// Unity gives the raw file contents here; this stub re-encodes the text read by
        /// File.ReadAllText as UTF-8, so binary files do not come back unchanged.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
        public override string ToString() => content;
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        readonly Color[] px;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = Math.Max(1, width); this.height = Math.Max(1, height); format = textureFormat;
            px = new Color[this.width * this.height];
            if (format == TextureFormat.RGB24) Array.Fill(px, Color.black);
        }
        // Nothing is rendered on this machine, so the screen read back is blank (opaque black).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x >= 0 && destX + x < width && destY + y >= 0 && destY + y < height) px[(destY + y) * width + destX + x] = Color.black;
        }
        /// <summary>
        /// Empty in this stub, while Unity uploads the pixels to the GPU; pixels set here are read
        /// by GetPixel and EncodeToPNG without it.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        public Color GetPixel(int x, int y) => px[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && x < width && y >= 0 && y < height) px[y * width + x] = c; }
        public byte[] EncodeToPNG()
        {
            int stride = width * 4 + 1;
            var raw = new byte[stride * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = px[(height - 1 - y) * width + x]; int o = y * stride + 1 + x * 4;
                    raw[o] = B(c.r); raw[o + 1] = B(c.g); raw[o + 2] = B(c.b); raw[o + 3] = B(c.a);
                }
            using var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Be(ihdr, 0, width); Be(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }
        static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        static void Be(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8]; Be(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head); s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4]; Be(tail, 0, (int)~crc); s.Write(tail);
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        /// <summary>
        /// Always 0 in this stub, unlike Unity, where it is the clip's duration in seconds.
        /// </summary>
        public float length => 0f;
    }

    public class AudioSource : Behaviour
    {
        bool playing, muted;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool mute
        {
            get => muted;
            set { bool was = muted; muted = value; if (was && !value && isPlaying) Heard(clip); }
        }
        // Clips hold no samples here: a one-shot ends at once, a looping clip plays until stopped.
        public bool isPlaying => playing && loop && !Dead(clip);
        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true;
            Heard(clip);
        }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (isActiveAndEnabled && volumeScale > 0f) Heard(clip); }
        void Heard(AudioClip c) { if (!muted && volume > 0f && !Dead(c)) Engine.Log("[Audio] " + c.name); }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity returns the first enabled camera tagged MainCamera; this stub checks no tag, takes
        /// whatever camera FindObjectOfType returns, and gives null if that one camera is disabled.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>() is Camera c && c.enabled ? c : null;
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        /// <summary>
        /// A plain shift by half the screen size with no projection: orthographicSize, the camera's
        /// position and z play no part, unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z);
        public Vector3 WorldToScreenPoint(Vector3 w) => new Vector3(w.x + Screen.width / 2f, w.y + Screen.height / 2f, w.z);
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        float a = 1f;
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        /// <summary>
        /// Fixed at 0 and false for every state in this stub, whereas Unity takes length and loop
        /// from the state's clip.
        /// </summary>
        public float length => 0f;
        public float speed { get; internal set; }
        public bool loop => false;
        public int shortNameHash => Animator.StringToHash(state ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + state);
        public bool IsName(string name) => name == state || name == "Base Layer." + state;
    }

    public class Animator : Behaviour
    {
        string state = "";
        readonly HashSet<string> triggers = new HashSet<string>();
        public float speed { get; set; } = 1f;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName ?? ""; triggers.Clear(); }
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        // No clips exist here, so every state is over as soon as it is entered.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state, normalizedTime = 1f, speed = speed };
        public static int StringToHash(string name) { unchecked { int h = 23; foreach (var c in name) h = h * 31 + c; return h; } }
    }
}
