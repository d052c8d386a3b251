// Stand-in for Unity's engine (UnityEngine.PlayerPrefs): kept in <dataPath>/PlayerPrefs.json, written on every change. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // File: {"ints":{"k":1},"floats":{"k":1.5},"strings":{"k":"v"}}. A key has one type: setting it
    // under another type moves it. Until Host.Reset names the data folder nothing is written.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new();
        static readonly Dictionary<string, float> floats = new();
        static readonly Dictionary<string, string> strings = new();
        static string file;

        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            if (ints.TryGetValue(key, out var old) && old == value) return;
            floats.Remove(key);
            strings.Remove(key);
            ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            if (floats.TryGetValue(key, out var old) && old.Equals(value)) return;
            ints.Remove(key);
            strings.Remove(key);
            floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            value ??= "";
            if (strings.TryGetValue(key, out var old) && old == value) return;
            ints.Remove(key);
            floats.Remove(key);
            strings[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            if (ints.Remove(key) | floats.Remove(key) | strings.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            ints.Clear();
            floats.Clear();
            strings.Clear();
            Save();
        }

        /// <summary>
        /// Writes a JSON file, whereas Unity keeps PlayerPrefs in a platform store such as the
        /// registry on Windows or a plist on macOS.
        /// </summary>
        public static void Save()
        {
            if (file == null) return;
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                w.WriteStartObject("ints");
                foreach (var (k, v) in ints) w.WriteNumber(k, v);
                w.WriteEndObject();
                w.WriteStartObject("floats");
                foreach (var (k, v) in floats)
                    if (float.IsFinite(v)) w.WriteNumber(k, v); else w.WriteString(k, v.ToString(CultureInfo.InvariantCulture));
                w.WriteEndObject();
                w.WriteStartObject("strings");
                foreach (var (k, v) in strings) w.WriteString(k, v);
                w.WriteEndObject();
                w.WriteEndObject();
            }
            var tmp = file + ".tmp";
            File.WriteAllBytes(tmp, ms.ToArray());
            File.Move(tmp, file, true);
        }

        internal static void Load(string path)
        {
            file = null;
            ints.Clear();
            floats.Clear();
            strings.Clear();
            if (!File.Exists(path)) { file = path; return; }
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                foreach (var p in Section(doc, "ints")) ints[p.Name] = p.Value.TryGetInt32(out var i) ? i : (int)p.Value.GetDouble();
                foreach (var p in Section(doc, "floats"))
                    floats[p.Name] = p.Value.ValueKind == JsonValueKind.String ? float.Parse(p.Value.GetString(), CultureInfo.InvariantCulture) : (float)p.Value.GetDouble();
                foreach (var p in Section(doc, "strings")) strings[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            }
            catch (Exception e) when (e is JsonException or InvalidOperationException or FormatException)
            {
                throw new InvalidDataException($"{path} is not a valid PlayerPrefs file: {e.Message}", e);
            }
            file = path;
        }

        static IEnumerable<JsonProperty> Section(JsonDocument doc, string name) =>
            doc.RootElement.TryGetProperty(name, out var s) && s.ValueKind == JsonValueKind.Object ? s.EnumerateObject().ToArray() : Array.Empty<JsonProperty>();
    }
}
