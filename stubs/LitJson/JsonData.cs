// Stand-in for the LitJson library (LitJson.JsonData, LitJson.JsonMapper), which the package registry does not serve.
// Own code, written from the game's calls; parsing is done with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    /// <summary>
    /// Each value is a JsonType tag plus either a boxed scalar, a list, or a map with a separate
    /// key list, and that key list keeps insertion order for this[int] and ToJson.
    /// JsonMapper.ToObject parses with JsonDocument, skipping comments and allowing trailing
    /// commas, and FromElement rebuilds the tree from it. A number written without '.', 'e' or 'E'
    /// becomes Int when it fits 32 bits and Long otherwise, so 3000000000 comes back as Long and
    /// 3.0 as Double.
    /// </summary>
    internal enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

    public class JsonData
    {
        private JsonType type;
        private object scalar;
        private List<JsonData> list;
        private Dictionary<string, JsonData> map;
        private List<string> keys;
        private ReadOnlyCollection<string> keysView;

        public JsonData() { }
        private JsonData(JsonType type, object scalar) { this.type = type; this.scalar = scalar; }

        // Like LitJson: Count/this[int] need an initialized array or object; Keys/this[string] turn an undefined instance into an object, Add into an array.
        public int Count => type == JsonType.Array ? list.Count : type == JsonType.Object ? keys.Count
            : throw new InvalidOperationException("The JsonData instance has to be initialized first");

        public ICollection<string> Keys { get { EnsureObject(); return keysView; } }

        public JsonData this[string key]
        {
            get { EnsureObject(); return map[key]; } // missing key: KeyNotFoundException, as in LitJson
            set { EnsureObject(); if (!map.ContainsKey(key)) keys.Add(key); map[key] = value; }
        }

        public JsonData this[int index]
        {
            get => type == JsonType.Array ? list[index] : type == JsonType.Object ? map[keys[index]]
                : throw new InvalidOperationException("The JsonData instance has to be initialized first");
            set
            {
                if (type == JsonType.Array) list[index] = value;
                else if (type == JsonType.Object) map[keys[index]] = value;
                else throw new InvalidOperationException("The JsonData instance has to be initialized first");
            }
        }

        public int Add(object value)
        {
            if (type == JsonType.None) { type = JsonType.Array; list = new List<JsonData>(); }
            if (type != JsonType.Array) throw new InvalidOperationException("Instance of JsonData is not a list");
            list.Add(Wrap(value));
            return list.Count - 1;
        }

        private void EnsureObject()
        {
            if (type == JsonType.None)
            {
                type = JsonType.Object;
                map = new Dictionary<string, JsonData>();
                keys = new List<string>();
                keysView = keys.AsReadOnly();
            }
            if (type != JsonType.Object) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
        }

        private static JsonData Wrap(object v) => v switch
        {
            null => null,
            JsonData d => d,
            bool b => b,
            int i => i,
            long l => l,
            float f => (double)f,
            double d => d,
            string s => s,
            _ => throw new ArgumentException("Unable to wrap the given object with JsonData"),
        };

        public static implicit operator JsonData(bool v) => new JsonData(JsonType.Boolean, v);
        public static implicit operator JsonData(int v) => new JsonData(JsonType.Int, v);
        public static implicit operator JsonData(long v) => new JsonData(JsonType.Long, v);
        public static implicit operator JsonData(double v) => new JsonData(JsonType.Double, v);
        public static implicit operator JsonData(string v) => new JsonData(JsonType.String, v);

        public static explicit operator bool(JsonData d) => d.type == JsonType.Boolean ? (bool)d.scalar : throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
        public static explicit operator int(JsonData d) => d.type == JsonType.Int ? (int)d.scalar : throw new InvalidCastException("Instance of JsonData doesn't hold an int");
        public static explicit operator long(JsonData d) => d.type == JsonType.Long || d.type == JsonType.Int ? Convert.ToInt64(d.scalar) : throw new InvalidCastException("Instance of JsonData doesn't hold a long");
        public static explicit operator double(JsonData d) => d.type == JsonType.Double ? (double)d.scalar : throw new InvalidCastException("Instance of JsonData doesn't hold a double");
        public static explicit operator string(JsonData d) => d.type == JsonType.String ? (string)d.scalar : throw new InvalidCastException("Instance of JsonData doesn't hold a string");

        // As in LitJson: scalars give their plain ToString() (current culture, which is what the game's int.Parse/float.Parse expect),
        // strings their raw text, containers a label (no caller reads a container's ToString()).
        public override string ToString() => type switch
        {
            JsonType.String => (string)scalar,
            JsonType.Int or JsonType.Long or JsonType.Double or JsonType.Boolean => scalar.ToString(),
            JsonType.Array => "JsonData array",
            JsonType.Object => "JsonData object",
            _ => "Uninitialized JsonData",
        };

        // Compact JSON. An undefined top-level instance gives "" (LitJson writes nothing); nested, it is written as null to keep the text valid.
        public string ToJson()
        {
            if (type == JsonType.None) return string.Empty;
            var sb = new StringBuilder();
            Write(sb, this);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, JsonData d)
        {
            switch (d?.type ?? JsonType.None)
            {
                case JsonType.String: WriteString(sb, (string)d.scalar); break;
                case JsonType.Int: case JsonType.Long: sb.Append(Convert.ToString(d.scalar, CultureInfo.InvariantCulture)); break;
                case JsonType.Double:
                    string s = ((double)d.scalar).ToString("R", CultureInfo.InvariantCulture);
                    sb.Append(s);
                    if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0) sb.Append(".0"); // keeps it a double on reload, as LitJson does
                    break;
                case JsonType.Boolean: sb.Append((bool)d.scalar ? "true" : "false"); break;
                case JsonType.Array:
                    sb.Append('[');
                    for (int i = 0; i < d.list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, d.list[i]); }
                    sb.Append(']');
                    break;
                case JsonType.Object:
                    sb.Append('{');
                    for (int i = 0; i < d.keys.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        WriteString(sb, d.keys[i]);
                        sb.Append(':');
                        Write(sb, d.map[d.keys[i]]);
                    }
                    sb.Append('}');
                    break;
                default: sb.Append("null"); break;
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            if (s == null) { sb.Append("null"); return; }
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c >= ' ' && c <= '~') sb.Append(c);
                        else sb.Append("\\u").Append(((int)c).ToString("X4"));
                        break;
                }
            }
            sb.Append('"');
        }

        internal static JsonData FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var o = new JsonData();
                    o.EnsureObject();
                    foreach (var p in e.EnumerateObject()) o[p.Name] = FromElement(p.Value);
                    return o;
                case JsonValueKind.Array:
                    var a = new JsonData { type = JsonType.Array, list = new List<JsonData>() };
                    foreach (var item in e.EnumerateArray()) a.list.Add(FromElement(item));
                    return a;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    string raw = e.GetRawText();
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                    {
                        if (e.TryGetInt32(out int i)) return i;
                        if (e.TryGetInt64(out long l)) return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null; // JSON null is stored as a null reference, as in LitJson
            }
        }
    }

    public static class JsonMapper
    {
        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        // Empty (or blank) text gives an undefined JsonData, as in LitJson; a top-level JSON null gives null.
        public static JsonData ToObject(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            if (json.Trim().Length == 0) return new JsonData();
            using var doc = JsonDocument.Parse(json, Options);
            return JsonData.FromElement(doc.RootElement);
        }
    }
}
