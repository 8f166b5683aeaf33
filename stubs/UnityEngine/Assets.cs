// Stand-in for the Unity engine's assets: Resources read from the Resources folder beside the
// program, PlayerPrefs kept in a file in the data folder, textures, sprites and materials.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object { }

    public class Texture : Object
    {
        [SerializeField] internal int w, h;
        public int width => w;
        public int height => h;
        public FilterMode filterMode;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// ReadPixels and Apply do nothing here, so the texture keeps no pixels; Unity copies the
        /// active render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>A real PNG of the texture's size, blank (transparent).</summary>
        public byte[] EncodeToPNG() => Png.Blank(w, h);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public bool useDynamicScale;
        public int antiAliasing;
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public float pixelsPerUnit = 100;
        public Rect rect => new Rect(0, 0, texture.width, texture.height);
        public Rect textureRect => rect;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(texture.width / pixelsPerUnit, texture.height / pixelsPerUnit, 0));
        /// <summary>
        /// The rect and pivot are ignored, so the sprite covers the whole texture, where Unity cuts
        /// the sprite from the given rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
        internal static Sprite FromPng(string name, byte[] png)
        {
            var (w, h) = Png.Size(png);
            return new Sprite { name = name, texture = new Texture2D(w, h) { name = name } };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a shader here; Unity returns null for a shader it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public void SetFloat(string n, float v) => values[n] = v;
        public void SetTexture(string n, Texture t) => values[n] = t;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string n, float v) => values[n] = v;
        public void SetColor(string n, Color c) => values[n] = c;
    }

    internal static class Png
    {
        internal static (int, int) Size(byte[] png) => (BigEndian(png, 16), BigEndian(png, 20));
        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        internal static byte[] Blank(int w, int h)
        {
            var raw = new byte[(w * 4 + 1) * h];
            var ms = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(ms, System.IO.Compression.CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var outp = new MemoryStream();
            outp.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(outp, "IHDR", Be(w).Concat(Be(h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(outp, "IDAT", ms.ToArray());
            Chunk(outp, "IEND", new byte[0]);
            return outp.ToArray();
        }
        static uint Crc(IEnumerable<byte> data)
        {
            uint c = 0xFFFFFFFF;
            foreach (var b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
        static byte[] Be(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        static void Chunk(Stream s, string type, byte[] data)
        {
            var t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(Be(data.Length));
            s.Write(t); s.Write(data);
            s.Write(Be((int)Crc(t.Concat(data))));
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        /// <summary>The Resources folder beside the program.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Files are read from disk on first use and cached per type and file; a type other than
        /// TextAsset, Sprite, Texture2D or Object finds no file and gives null, unlike Unity.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            foreach (var ext in Extensions(typeof(T)))
            {
                var file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return (T)FromFile(file, path, typeof(T));
            }
            return null;
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            var dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) return new T[0];
            var exts = Extensions(typeof(T));
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => exts.Contains(Path.GetExtension(f)))
                .Select(f => (T)FromFile(f, Path.GetRelativePath(Root, f)[..^Path.GetExtension(f).Length].Replace('\\', '/'), typeof(T)))
                .Where(o => o != null).ToArray();
        }

        static string[] Extensions(Type t) =>
            t == typeof(TextAsset) ? new[] { ".txt" } : t == typeof(Sprite) || t == typeof(Texture2D) ? new[] { ".png" } : t == typeof(Object) ? new[] { ".txt", ".png" } : new string[0];

        static Object FromFile(string file, string path, Type t)
        {
            var key = t.Name + ":" + file;
            if (!cache.TryGetValue(key, out var o)) cache[key] = o = FromBytes(File.ReadAllBytes(file), Path.GetFileName(path), Path.GetExtension(file), t);
            return o;
        }

        internal static Object FromBytes(byte[] bytes, string name, string ext, Type t)
        {
            if (ext == ".txt") return new TextAsset { name = name, text = System.Text.Encoding.UTF8.GetString(bytes) };
            if (ext == ".png")
            {
                var s = Sprite.FromPng(name, bytes);
                return t == typeof(Texture2D) ? s.texture : s;
            }
            return null;
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> loaded;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (loaded == null)
                    loaded = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
                return loaded;
            }
        }
        public static string GetString(string key, string def = "") => Prefs.TryGetValue(key, out var v) ? v : def;
        /// <summary>
        /// Every set writes the whole file at once; Unity writes PlayerPrefs on Save or when the
        /// application quits.
        /// </summary>
        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
        public static void Save() => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Prefs));
    }
}
