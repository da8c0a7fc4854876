// Stand-in for the Unity engine: Resources and the assets it loads (views, text, sprites, audio, materials).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { ARGB32 }
    public enum RenderTextureFormat { ARGB32 }

    /// <summary>A texture of blank pixels: the stand-in renders nothing.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// ReadPixels and Apply do nothing here, unlike Unity, where ReadPixels copies from
        /// RenderTexture.active into the texture and Apply uploads it; EncodeToPNG therefore always
        /// gives a blank picture of the texture's size.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public byte[] EncodeToPNG() { return Png.Blank(width, height); }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; }
        public Vector2 pivot { get; set; }
        public Texture2D texture { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "sprite" };
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Font : Object { }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>Reads Resources/&lt;path&gt; with the extension of its kind; a missing asset gives null.</summary>
        public static Object Load(string path, Type type)
        {
            var key = type.Name + ":" + path;
            // Loaded assets stay in this cache for good, keyed by type and path, so the same path
            // and type give the same object on every call; UnloadUnusedAssets below frees nothing,
            // unlike Unity's.
            if (cache.TryGetValue(key, out var hit)) return hit;
            var o = Read(path, type);
            if (o != null) { o.name = Path.GetFileName(path); cache[key] = o; }
            return o;
        }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        static string FileOf(string path, string ext)
        {
            var f = Path.Combine(Settings.ResourcesPath, path + ext);
            return File.Exists(f) ? f : null;
        }

        static Object Read(string path, Type type)
        {
            string f;
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                if ((f = FileOf(path, ".prefab")) != null) return ViewReader.Read(f, Path.GetFileName(path));
                if (type == typeof(GameObject)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
                if ((f = FileOf(path, ".txt")) != null || (f = FileOf(path, "")) != null)
                    return new TextAsset { text = File.ReadAllText(f) };
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture))
            {
                if ((f = FileOf(path, ".png")) == null) return null;
                // Only the width and height are read from the PNG header; the pixels are not
                // loaded, unlike a texture Unity imports.
                var (w, h) = Png.Size(File.ReadAllBytes(f));
                var tex = new Texture2D(w, h) { name = Path.GetFileName(path) };
                if (type != typeof(Sprite)) return tex;
                return Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(AudioClip))
            {
                if ((f = FileOf(path, ".wav")) == null) return null;
                var b = File.ReadAllBytes(f);
                // Only the clip length is taken, from the byte rate at offset 28 and the data size
                // at offset 40 of a canonical 44-byte WAV header, and no samples are loaded,
                // unlike Unity's AudioClip; a byte rate of 176400 and 352800 data bytes give 2 s.
                int byteRate = BitConverter.ToInt32(b, 28), dataSize = BitConverter.ToInt32(b, 40);
                return new AudioClip { length = byteRate == 0 ? 0 : (float)dataSize / byteRate };
            }
            if ((f = FileOf(path, ".mat")) != null || (f = FileOf(path, ".asset")) != null)
            {
                var o = (Object)Activator.CreateInstance(type, true);
                foreach (var line in File.ReadAllLines(f))
                {
                    var i = line.IndexOf('=');
                    if (i > 0 && !line.StartsWith("#")) ViewReader.SetMember(o, line.Substring(0, i).Trim(), line.Substring(i + 1).Trim());
                }
                return o;
            }
            return null;
        }
    }

    /// <summary>
    /// Reads a view (.prefab) from its plain text form. One object a line; two spaces of indent per
    /// level of children. A line is: name, then optional flags and components, e.g.
    ///   opbt0 inactive tag=cha pos=0,-120 scale=1,1,1 layer=5 : Image(sprite=ui/btn) Button Text(text="Go" fontSize=30)
    /// Components come after the colon; each takes (key=value ...) for the values the code reads,
    /// set by name on the component (numbers, true/false, x,y[,z] vectors, r,g,b[,a] colours,
    /// enum names, and asset paths for sprites, clips, materials and sprite meshes).
    /// `RectTransform(sizeDelta=200,40)` makes the object a UI object. `Animator(eventMethod=endp eventTime=1.5)`
    /// stands for an animation event: endp is sent to the object's scripts 1.5 s after the animation
    /// starts playing (when the object first runs, or on Animator.Play). Types are found by name in
    /// the engine and in the game's own assembly. Lines starting with # are comments.
    /// </summary>
    public static class ViewReader
    {
        public static GameObject Read(string file, string name)
        {
            GameObject top = null;
            var stack = new List<(int depth, GameObject go)>();
            foreach (var raw in File.ReadAllLines(file))
            {
                if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                var line = raw.Trim();
                var colon = IndexOutsideQuotes(line, ':');
                var head = Tokens(colon < 0 ? line : line.Substring(0, colon));
                var comps = colon < 0 ? new List<string>() : Tokens(line.Substring(colon + 1));
                bool rect = comps.Any(c => c.StartsWith("RectTransform")) || (stack.Count > 0 && stack[0].go.transform is RectTransform);
                var go = new GameObject(Unquote(head[0]), rect, true);
                while (stack.Count > 0 && stack[stack.Count - 1].depth >= depth) stack.RemoveAt(stack.Count - 1);
                if (stack.Count > 0) go.transform.SetParent(stack[stack.Count - 1].go.transform, false);
                else top = go;
                go.isAsset = true;
                stack.Add((depth, go));
                foreach (var flag in head.Skip(1))
                {
                    if (flag == "inactive") go.selfActive = false;
                    else if (flag.StartsWith("tag=")) go.tag = Unquote(flag.Substring(4));
                    else if (flag.StartsWith("layer=")) go.layer = int.Parse(flag.Substring(6));
                    else if (flag.StartsWith("pos=")) go.transform.localPosition = (Vector3)Convert(flag.Substring(4), typeof(Vector3));
                    else if (flag.StartsWith("scale=")) go.transform.localScale = (Vector3)Convert(flag.Substring(6), typeof(Vector3));
                    else throw new FormatException(file + ": unknown flag " + flag);
                }
                foreach (var spec in comps)
                {
                    var p = spec.IndexOf('(');
                    var typeName = p < 0 ? spec : spec.Substring(0, p);
                    Component c = typeName == "RectTransform" ? go.transform : typeName == "Transform" ? go.transform : go.AddComponent(FindType(typeName, file));
                    if (p < 0) continue;
                    foreach (var kv in Tokens(spec.Substring(p + 1, spec.Length - p - 2)))
                    {
                        var e = kv.IndexOf('=');
                        SetMember(c, kv.Substring(0, e), Unquote(kv.Substring(e + 1)));
                    }
                }
            }
            if (top != null) top.name = name;
            return top;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static Type FindType(string name, string file)
        {
            if (types.TryGetValue(name, out var known)) return known;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in asm.GetTypes())
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) return types[name] = t;
            throw new FormatException(file + ": unknown component " + name);
        }

        static int IndexOutsideQuotes(string s, char ch)
        {
            bool q = false; int paren = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '"') q = !q;
                else if (!q && s[i] == '(') paren++;
                else if (!q && s[i] == ')') paren--;
                else if (!q && paren == 0 && s[i] == ch) return i;
            }
            return -1;
        }

        /// <summary>Splits on spaces outside quotes and parentheses.</summary>
        static List<string> Tokens(string s)
        {
            var list = new List<string>(); var cur = new StringBuilder(); bool q = false; int paren = 0;
            foreach (var ch in s)
            {
                if (ch == '"') q = !q;
                if (!q && ch == '(') paren++;
                if (!q && ch == ')') paren--;
                if (ch == ' ' && !q && paren == 0) { if (cur.Length > 0) list.Add(cur.ToString()); cur.Clear(); continue; }
                cur.Append(ch);
            }
            if (cur.Length > 0) list.Add(cur.ToString());
            return list;
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2).Replace("\\n", "\n") : s;
        }

        public static void SetMember(object target, string key, string value)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var prop = t.GetProperty(key, all | BindingFlags.DeclaredOnly);
                if (prop != null && prop.CanWrite) { prop.SetValue(target, Convert(value, prop.PropertyType)); return; }
                if (prop != null && prop.GetSetMethod(true) != null) { prop.GetSetMethod(true).Invoke(target, new[] { Convert(value, prop.PropertyType) }); return; }
                var field = t.GetField(key, all | BindingFlags.DeclaredOnly);
                if (field != null) { field.SetValue(target, Convert(value, field.FieldType)); return; }
            }
            throw new FormatException("no member " + key + " on " + target.GetType().Name);
        }

        static object Convert(string v, Type t)
        {
            var inv = CultureInfo.InvariantCulture;
            float[] Nums() { return v.Split(',').Select(x => float.Parse(x, inv)).ToArray(); }
            if (t == typeof(string)) return v;
            if (t == typeof(int)) return int.Parse(v, inv);
            if (t == typeof(float)) return float.Parse(v, inv);
            if (t == typeof(bool)) return bool.Parse(v);
            if (t.IsEnum) return Enum.Parse(t, v);
            if (t == typeof(Vector2)) { var n = Nums(); return new Vector2(n[0], n[1]); }
            if (t == typeof(Vector3)) { var n = Nums(); return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0); }
            if (t == typeof(Color)) { var n = Nums(); return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1); }
            if (typeof(Object).IsAssignableFrom(t)) return Resources.Load(v, t) ?? throw new FileNotFoundException("no asset " + v + " (" + t.Name + ")");
            return System.Convert.ChangeType(v, t, inv);
        }
    }

    /// <summary>Minimal PNG: reads the size from the header, writes blank pictures.</summary>
    static class Png
    {
        public static (int, int) Size(byte[] b)
        {
            return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
        }

        public static byte[] Blank(int w, int h)
        {
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var hdr = new byte[13];
            Be(hdr, 0, w); Be(hdr, 4, h); hdr[8] = 8; hdr[9] = 6;
            Chunk(ms, "IHDR", hdr);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                // Each row is a filter byte of 0 and width*4 zero bytes of 8-bit RGBA (colour type
                // 6), so every pixel is transparent black; 1024 by 1024 gives 1024 rows of 4097
                // bytes.
                var row = new byte[1 + w * 4];
                for (int y = 0; y < h; y++) z.Write(row);
            }
            Chunk(ms, "IDAT", raw.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        static void Be(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; Be(len, 0, data.Length); s.Write(len);
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var x in body) { crc ^= x; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            var c = new byte[4]; Be(c, 0, (int)~crc); s.Write(c);
        }
    }
}
