// Stand-in for Godot's resources and files: PackedScene (scenes built in code by the host),
// Texture2D, FileAccess, ConfigFile in Godot's text format, and Json, headless.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Godot
{
    public partial class Resource : GodotObject
    {
        public string ResourcePath { get; internal set; } = "";
    }

    public partial class Texture2D : Resource
    {
        internal Texture2D(string path) { ResourcePath = path; }
    }

    /// <summary>A scene the host builds in code; Files maps a res:// path to the scene saved there.</summary>
    public partial class PackedScene : Resource
    {
        public enum GenEditState { Disabled = 0, Instance = 1, Main = 2, MainInherited = 3 }

        public static readonly Dictionary<string, PackedScene> Files = new();
        private readonly Func<Node> _build;

        public PackedScene(Func<Node> build) { _build = build; }

        /// <summary>
        /// The edit state is ignored, and each call runs the builder again to make a new node tree,
        /// where Godot instantiates the node data saved in the scene.
        /// </summary>
        public Node Instantiate(GenEditState editState = GenEditState.Disabled) => _build();
        public T Instantiate<T>(GenEditState editState = GenEditState.Disabled) where T : class => (T)(object)_build();
    }

    public partial class FileAccess : GodotObject
    {
        public enum ModeFlags { Read = 1, Write = 2, ReadWrite = 3, WriteRead = 7 }

        private readonly string _path;
        private FileAccess(string path) { _path = path; }

        public static bool FileExists(string path) => File.Exists(ProjectSettings.GlobalizePath(path));

        public static FileAccess Open(string path, ModeFlags flags)
        {
            string file = ProjectSettings.GlobalizePath(path);
            try
            {
                // Only Read checks that the file exists, so ReadWrite on a missing file still
                // returns an object here, while Godot fails to open a missing file in that mode.
                if (flags == ModeFlags.Read && !File.Exists(file)) return null;
                // Outside the editor res:// is the exported, read-only package.
                if (flags != ModeFlags.Read && path.StartsWith("res://") && !OS.HasFeature("editor")) return null;
                if (flags == ModeFlags.Write || flags == ModeFlags.WriteRead) File.WriteAllText(file, "");
                return new FileAccess(file);
            }
            catch (IOException)
            {
                return null;
            }
        }

        public static string GetFileAsString(string path) => FileExists(path) ? File.ReadAllText(ProjectSettings.GlobalizePath(path)) : "";

        public string GetAsText() => File.ReadAllText(_path);
        /// <summary>
        /// Each call appends to the end of the file, whereas Godot writes at the cursor, which in
        /// ReadWrite mode starts at the beginning and overwrites.
        /// </summary>
        public void StoreString(string @string) => File.AppendAllText(_path, @string);
        public void Close() { }
    }

    public partial class ConfigFile : GodotObject
    {
        private readonly List<(string section, List<(string key, Variant value)> keys)> _sections = new();

        private List<(string key, Variant value)> Section(string section, bool create)
        {
            var found = _sections.FirstOrDefault(s => s.section == section).keys;
            if (found == null && create) _sections.Add((section, found = new()));
            return found;
        }

        public void SetValue(string section, string key, Variant value)
        {
            var keys = Section(section, true);
            keys.RemoveAll(k => k.key == key);
            keys.Add((key, value));
        }

        public Variant GetValue(string section, string key, Variant @default = default)
        {
            var keys = Section(section, false);
            int index = keys?.FindIndex(k => k.key == key) ?? -1;
            if (index >= 0) return keys[index].value;
            if (@default.Obj == null) GD.PrintErr($"ERROR: Couldn't find the given section \"{section}\" and key \"{key}\", and no default was given.");
            return @default;
        }

        public string[] GetSections() => _sections.Select(s => s.section).ToArray();
        public string[] GetSectionKeys(string section) => Section(section, false)?.Select(k => k.key).ToArray() ?? Array.Empty<string>();

        public Error Save(string path)
        {
            var text = new StringBuilder();
            foreach (var (section, keys) in _sections)
            {
                if (text.Length > 0) text.Append('\n');
                text.Append('[').Append(section).Append("]\n\n");
                foreach (var (key, value) in keys) text.Append(key).Append('=').Append(Write(value)).Append('\n');
            }
            // A file that can't be written makes File.WriteAllText throw here, where Godot's Save
            // returns an error code.
            File.WriteAllText(ProjectSettings.GlobalizePath(path), text.ToString());
            return Error.Ok;
        }

        public Error Load(string path)
        {
            string file = ProjectSettings.GlobalizePath(path);
            if (!File.Exists(file)) return Error.FileNotFound;
            _sections.Clear();
            List<(string key, Variant value)> current = null;
            foreach (var raw in File.ReadAllLines(file))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { current = Section(line[1..^1], true); continue; }
                int eq = line.IndexOf('=');
                if (current == null || eq < 0) return Error.ParseError;
                current.Add((line[..eq].Trim(), Read(line[(eq + 1)..].Trim())));
            }
            return Error.Ok;
        }

        private static string Write(Variant value) => value.Obj switch
        {
            double d when d == Math.Floor(d) && !double.IsInfinity(d) => d.ToString("0.0", CultureInfo.InvariantCulture),
            double d => d.ToString("G15", CultureInfo.InvariantCulture),
            string s => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"",
            _ => value.ToString()
        };

        private static Variant Read(string text)
        {
            if (text == "true" || text == "false") return text == "true";
            if (text.StartsWith("\"")) return text[1..^1].Replace("\\\"", "\"").Replace("\\\\", "\\");
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return l;
            // Only booleans, quoted strings and plain numbers are read, so any other value text
            // makes double.Parse throw a FormatException, while Godot's parser also reads vectors,
            // arrays, dictionaries and the other Variant types.
            return double.Parse(text.Replace("inf", "Infinity"), CultureInfo.InvariantCulture);
        }
    }

    public partial class Json : GodotObject
    {
        /// <summary>Numbers become floats, as in Godot; a parse error gives a null Variant.</summary>
        public static Variant ParseString(string jsonString)
        {
            try
            {
                using var doc = JsonDocument.Parse(jsonString);
                return Convert(doc.RootElement);
            }
            catch (JsonException e)
            {
                GD.PrintErr($"ERROR: JSON parse error: {e.Message}");
                return default;
            }
        }

        private static Variant Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Collections.Dictionary();
                    foreach (var p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JsonValueKind.Array: return new Collections.Array(e.EnumerateArray().Select(Convert));
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return default;
            }
        }
    }
}
