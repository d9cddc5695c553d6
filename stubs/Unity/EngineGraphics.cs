// Stand-in for Unity's graphics objects (Texture, Texture2D, RenderTexture, Graphics.Blit, ImageConversion,
// Sprite, Shader, Material, MaterialPropertyBlock, Mesh, MeshFilter, the renderers, Camera). Nothing is
// drawn: textures keep their pixels in memory (PNG is read and written for real), materials and property
// blocks keep the values set on them, meshes keep their data, and renderers keep what they are given.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    /// <summary>A picture kept as rows of pixels, bottom row first, as Unity stores them.</summary>
    public class Texture : Object
    {
        internal Color32[] Pixels = new Color32[0];
        internal int Width;
        internal int Height;

        public int width => Width;
        public int height => Height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        internal void Resize(int newWidth, int newHeight)
        {
            Width = newWidth;
            Height = newHeight;
            Pixels = new Color32[newWidth * newHeight];
        }

        /// <summary>The pixel at (x, y), with x and y clamped or repeated as <see cref="wrapMode"/> says.</summary>
        internal Color32 PixelAt(int x, int y)
        {
            if (Width == 0 || Height == 0) return default;
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, Width - 1);
                y = Mathf.Clamp(y, 0, Height - 1);
            }
            else
            {
                x = ((x % Width) + Width) % Width;
                y = ((y % Height) + Height) % Height;
            }
            return Pixels[y * Width + x];
        }

        internal override void AfterCopy() => Pixels = (Color32[])Pixels.Clone();
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// The format and mipChain arguments are ignored; every texture holds Color32 pixels, all
        /// clear at first.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => Resize(width, height);

        public Color GetPixel(int x, int y) => PixelAt(x, y);

        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < Width * Height)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            Array.Copy(colors, Pixels, Width * Height);
        }

        /// <summary>Would upload the pixels to the graphics card; the stand-in's pixels are already where they are read.</summary>
        public void Apply() { }

        /// <summary>Copies the <paramref name="source"/> area of the active render texture to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            // With no active render texture this stub copies nothing, whereas Unity reads from the
            // screen in that case.
            if (from == null) return;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= from.Width || sy >= from.Height || dx < 0 || dy < 0 || dx >= Width || dy >= Height) continue;
                    Pixels[dy * Width + dx] = from.Pixels[sy * from.Width + sx];
                }
            }
        }
    }

    /// <summary>A texture the graphics card draws into; here, a picture Graphics.Blit copies into.</summary>
    public sealed class RenderTexture : Texture
    {
        private RenderTexture(int width, int height) => Resize(width, height);

        public static RenderTexture active { get; set; }

        /// <summary>
        /// This stub always makes a new texture and ignores depthBuffer and format; Unity keeps
        /// released temporaries in a pool and may hand one back.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) =>
            new RenderTexture(width, height) { name = "TempBuffer" };

        /// <summary>
        /// This stub destroys the texture at once, whereas Unity returns it to its pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) => DestroyImmediate(temp);
    }

    public static class Graphics
    {
        /// <summary>Copies <paramref name="source"/> into <paramref name="dest"/>, stretched to its size (nearest pixel).</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // The copy always takes the nearest pixel, whatever filterMode says. Unlike Unity,
            // dest does not become RenderTexture.active afterwards, so a ReadPixels after Blit
            // reads whatever texture was active before.
            if (source == null || dest == null || source.Width == 0 || source.Height == 0) return;
            for (int y = 0; y < dest.Height; y++)
            {
                for (int x = 0; x < dest.Width; x++)
                {
                    dest.Pixels[y * dest.Width + x] = source.Pixels[(y * source.Height / dest.Height) * source.Width + x * source.Width / dest.Width];
                }
            }
        }
    }

    /// <summary>PNG to and from textures.</summary>
    public static class ImageConversion
    {
        private static readonly byte[] _signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] _crcTable;

        /// <summary>
        /// Replaces the texture with the PNG in <paramref name="data"/>, taking its size. 8-bit, non-interlaced
        /// PNGs are read pixel for pixel; other PNGs give their size with clear pixels. False when it is no PNG.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only PNG is read in this stub; Unity's LoadImage also reads JPG, which gives false
            // here.
            if (data == null || data.Length < 33 || !data.Take(8).SequenceEqual(_signature)) return false;
            int width = 0, height = 0, bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, transparency = null;
            var compressed = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = BigEndian(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (length < 0 || body + length > data.Length) break;
                if (type == "IHDR" && length >= 13)
                {
                    width = BigEndian(data, body);
                    height = BigEndian(data, body + 4);
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE") palette = data.Skip(body).Take(length).ToArray();
                else if (type == "tRNS") transparency = data.Skip(body).Take(length).ToArray();
                else if (type == "IDAT") compressed.Write(data, body, length);
                else if (type == "IEND") break;
                pos = body + length + 4;
            }
            if (width <= 0 || height <= 0) return false;
            tex.Resize(width, height);
            int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (bitDepth != 8 || interlace != 0 || channels == 0 || compressed.Length < 2) return true;
            byte[] raw = Unfilter(Inflate(compressed.ToArray()), width, height, channels);
            if (raw == null) return true;
            for (int row = 0; row < height; row++)
            {
                for (int x = 0; x < width; x++)
                {
                    int at = (row * width + x) * channels;
                    Color32 color;
                    switch (colorType)
                    {
                        case 0: color = new Color32(raw[at], raw[at], raw[at], 255); break;
                        case 2: color = new Color32(raw[at], raw[at + 1], raw[at + 2], 255); break;
                        case 3:
                            int index = raw[at];
                            color = palette != null && index * 3 + 2 < palette.Length
                                ? new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2],
                                    transparency != null && index < transparency.Length ? transparency[index] : (byte)255)
                                : default;
                            break;
                        case 4: color = new Color32(raw[at], raw[at], raw[at], raw[at + 1]); break;
                        default: color = new Color32(raw[at], raw[at + 1], raw[at + 2], raw[at + 3]); break;
                    }
                    // PNG rows run top to bottom; the texture's run bottom to top.
                    tex.Pixels[(height - 1 - row) * width + x] = color;
                }
            }
            return true;
        }

        /// <summary>The texture as an 8-bit RGBA PNG.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int width = tex.Width, height = tex.Height;
            var raw = new byte[height * (width * 4 + 1)];
            int at = 0;
            for (int row = 0; row < height; row++)
            {
                raw[at++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = tex.Pixels[(height - 1 - row) * width + x];
                    raw[at++] = c.r;
                    raw[at++] = c.g;
                    raw[at++] = c.b;
                    raw[at++] = c.a;
                }
            }
            var png = new MemoryStream();
            png.Write(_signature, 0, _signature.Length);
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", Deflate(raw));
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] Inflate(byte[] zlib)
        {
            try
            {
                using var input = new MemoryStream(zlib, 2, zlib.Length - 2);
                using var inflater = new DeflateStream(input, CompressionMode.Decompress);
                using var output = new MemoryStream();
                inflater.CopyTo(output);
                return output.ToArray();
            }
            catch (InvalidDataException)
            {
                return new byte[0];
            }
        }

        private static byte[] Deflate(byte[] raw)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (var deflater = new DeflateStream(output, CompressionLevel.Optimal, true))
            {
                deflater.Write(raw, 0, raw.Length);
            }
            uint a = 1, b = 0;
            foreach (byte value in raw)
            {
                a = (a + value) % 65521;
                b = (b + a) % 65521;
            }
            var adler = new byte[4];
            WriteBigEndian(adler, 0, (int)((b << 16) | a));
            output.Write(adler, 0, 4);
            return output.ToArray();
        }

        /// <summary>Undoes PNG's per-row filters; null when the data is short.</summary>
        private static byte[] Unfilter(byte[] data, int width, int height, int channels)
        {
            int stride = width * channels;
            if (data.Length < height * (stride + 1)) return null;
            var raw = new byte[height * stride];
            for (int row = 0; row < height; row++)
            {
                int filter = data[row * (stride + 1)];
                int source = row * (stride + 1) + 1, target = row * stride;
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= channels ? raw[target + i - channels] : 0;
                    int up = row > 0 ? raw[target - stride + i] : 0;
                    int upLeft = row > 0 && i >= channels ? raw[target - stride + i - channels] : 0;
                    int predicted = filter switch
                    {
                        1 => left,
                        2 => up,
                        3 => (left + up) / 2,
                        4 => Paeth(left, up, upLeft),
                        _ => 0,
                    };
                    raw[target + i] = (byte)(data[source + i] + predicted);
                }
            }
            return raw;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static void WriteChunk(Stream png, string type, byte[] body)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, body.Length);
            png.Write(length, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            png.Write(typeBytes, 0, 4);
            png.Write(body, 0, body.Length);
            var crc = new byte[4];
            WriteBigEndian(crc, 0, (int)Crc(typeBytes.Concat(body)));
            png.Write(crc, 0, 4);
        }

        private static uint Crc(IEnumerable<byte> bytes)
        {
            if (_crcTable == null)
            {
                _crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    _crcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte value in bytes) crc = _crcTable[(crc ^ value) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        private static int BigEndian(byte[] data, int at) => (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];

        private static void WriteBigEndian(byte[] data, int at, int value)
        {
            data[at] = (byte)(value >> 24);
            data[at + 1] = (byte)(value >> 16);
            data[at + 2] = (byte)(value >> 8);
            data[at + 3] = (byte)value;
        }
    }

    /// <summary>A part of a texture, drawn at a size set by its pixels per unit around its pivot.</summary>
    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>The pivot in pixels from the rect's bottom left corner.</summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        /// <summary>The box the sprite covers in its own space, around its pivot.</summary>
        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        /// <param name="pivot">The pivot relative to the rect: (0, 0) bottom left, (1, 1) top right.</param>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite
        {
            texture = texture,
            rect = rect,
            pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
            pixelsPerUnit = pixelsPerUnit,
        };
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        private Shader() { }

        /// <summary>The shader with this name; the stand-in has no shader files, so every name is found.</summary>
        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it cannot find.
            if (!_shaders.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader { name = name };
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    /// <summary>A shader with values for its properties; unset numbers read as 0.</summary>
    public class Material : Object
    {
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(Shader shader) => this.shader = shader;

        /// <summary>A copy of <paramref name="source"/>: its shader, texture, values and name.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
            name = source.name;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;

        public void SetFloat(string name, float value) => _floats[name] = value;

        public void SetColor(string name, Color value) => _colors[name] = value;

        internal override void AfterCopy()
        {
            _floats = new Dictionary<string, float>(_floats);
            _colors = new Dictionary<string, Color>(_colors);
        }
    }

    /// <summary>Per-renderer property values, by shader property id.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        internal readonly Dictionary<int, Color> Colors = new Dictionary<int, Color>();

        public void SetFloat(int nameID, float value) => Floats[nameID] = value;

        public void SetColor(int nameID, Color value) => Colors[nameID] = value;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            Floats.Clear();
            Colors.Clear();
            if (other == null) return;
            foreach (var pair in other.Floats) Floats[pair.Key] = pair.Value;
            foreach (var pair in other.Colors) Colors[pair.Key] = pair.Value;
        }
    }

    /// <summary>Vertices, normals, texture coordinates and triangles, kept as given.</summary>
    public sealed class Mesh : Object
    {
        internal List<Vector3> Vertices = new List<Vector3>();
        internal List<Vector3> Normals = new List<Vector3>();
        internal Dictionary<int, List<Vector2>> Uvs = new Dictionary<int, List<Vector2>>();
        internal List<int> Triangles = new List<int>();

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

        /// <summary>Meshes made at run time keep their data readable.</summary>
        public bool isReadable => true;

        public Bounds bounds { get; private set; }

        public void SetVertices(List<Vector3> inVertices) => Vertices = new List<Vector3>(inVertices);

        public void SetNormals(List<Vector3> inNormals) => Normals = new List<Vector3>(inNormals);

        public void SetUVs(int channel, List<Vector2> uvs) => Uvs[channel] = new List<Vector2>(uvs);

        public void SetTriangles(List<int> triangles, int submesh)
        {
            // The submesh index is ignored and a single triangle list is kept. Unity's
            // SetTriangles by default also recalculates bounds, but here bounds stay as they were
            // until RecalculateBounds is called.
            if (triangles.Count % 3 != 0 || triangles.Any(index => index < 0 || index >= Vertices.Count))
            {
                throw new ArgumentException("Failed setting triangles: the indices must come in threes and refer to vertices of the mesh.");
            }
            Triangles = new List<int>(triangles);
        }

        /// <summary>The box around the vertices.</summary>
        public void RecalculateBounds()
        {
            if (Vertices.Count == 0)
            {
                bounds = default;
                return;
            }
            var box = new Bounds(Vertices[0], Vector3.zero);
            foreach (Vector3 vertex in Vertices) box.Encapsulate(vertex);
            bounds = box;
        }

        internal override void AfterCopy()
        {
            Vertices = new List<Vector3>(Vertices);
            Normals = new List<Vector3>(Normals);
            Uvs = Uvs.ToDictionary(pair => pair.Key, pair => new List<Vector2>(pair.Value));
            Triangles = new List<int>(Triangles);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>Draws its GameObject with materials; here it keeps them and its property block.</summary>
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        private readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                if (_materials.Length == 0) _materials = new Material[1];
                _materials[0] = value;
            }
        }

        /// <summary>A copy of the materials; assign the array back to change them.</summary>
        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        /// <summary>Fills <paramref name="properties"/> with the renderer's own property values.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(_block);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block.CopyFrom(properties);
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>A perspective camera looking along its forward axis (60 degrees high, the screen's shape wide).</summary>
    public class Camera : Behaviour
    {
        private const float _fieldOfView = 60f;

        /// <summary>(0, 0) bottom left to (1, 1) top right of the view; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Rotate(Quaternion.Inverse(transform.rotation), position - transform.position);
            float halfHeight = (float)Math.Tan(_fieldOfView * Math.PI / 360.0);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            if (Math.Abs(local.z) < 1e-6f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(
                0.5f + local.x / (local.z * halfWidth) * 0.5f,
                0.5f + local.y / (local.z * halfHeight) * 0.5f,
                local.z);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1,
    }
}
