// Stand-in for the Unity engine: textures, materials, shaders, meshes, renderers and lights (values kept, nothing drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        byte[] image;

        Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.width = width;
            this.height = height;
        }

        internal void SetBlank(int w, int h) { width = w; height = h; image = null; }

        /// <summary>
        /// Unity decodes the pixels; here only width and height are read from a PNG or JPEG header,
        /// and the bytes are kept for EncodeToPNG.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h)) return false;
            width = w;
            height = h;
            image = data;
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }

        /// <summary>
        /// No pixels are kept, so there is nothing to upload and Apply does nothing, unlike Unity.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// A texture loaded from a PNG gives its own bytes back; any other texture, a JPEG
        /// included, gives a blank transparent RGBA PNG of its size, where Unity encodes the real
        /// pixels.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            if (image != null && image[0] == 0x89) return (byte[])image.Clone();
            int w = Math.Max(width, 1), h = Math.Max(height, 1);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * 4];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Be(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Be(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            void Add(byte x) { crc ^= x; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            for (int i = 4; i < 8; i++) Add(head[i]);
            foreach (var x in data) Add(x);
            var c = new byte[4];
            Be(c, 0, (int)~crc);
            s.Write(c, 0, 4);
        }

        /// <summary>
        /// Only positions are worked out, in rows in a square power-of-two atlas; no pixels are
        /// copied, where Unity fills the atlas with the textures.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            var pos = new (int x, int y, int w, int h)[textures.Length];
            int size = 1;
            while (!Pack(textures, padding, size, pos) && size < maximumAtlasSize) size *= 2;
            var rects = new Rect[textures.Length];
            float f = 1f / size;
            for (int i = 0; i < textures.Length; i++)
                rects[i] = new Rect(pos[i].x * f, pos[i].y * f, pos[i].w * f, pos[i].h * f);
            width = height = size;
            return rects;
        }

        static bool Pack(Texture2D[] ts, int pad, int size, (int x, int y, int w, int h)[] pos)
        {
            int x = 0, y = 0, rowH = 0;
            bool fits = true;
            for (int i = 0; i < ts.Length; i++)
            {
                int w = Math.Min(ts[i] != null ? ts[i].width : 0, size), h = Math.Min(ts[i] != null ? ts[i].height : 0, size);
                if (x + w > size) { x = 0; y += rowH + pad; rowH = 0; }
                if (y + h > size) fits = false;
                pos[i] = (x, y, w, h);
                x += w + pad;
                rowH = Math.Max(rowH, h);
            }
            return fits;
        }
    }

    public sealed class Sprite : Object { }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        Material() : this((Shader)null) { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
    }

    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];
        BoneWeight[] weights = new BoneWeight[0];
        Matrix4x4[] poses = new Matrix4x4[0];

        static T[] C<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get => C(verts); set { verts = C(value); RecalculateBounds(); } }
        public Vector3[] normals { get => C(norms); set => norms = C(value); }
        public Vector2[] uv { get => C(uvs); set => uvs = C(value); }
        public int[] triangles { get => C(tris); set => tris = C(value); }
        public BoneWeight[] boneWeights { get => C(weights); set => weights = C(value); }
        public Matrix4x4[] bindposes { get => C(poses); set => poses = C(value); }
        public Bounds bounds { get; set; }
        public int vertexCount => verts.Length;
        public int subMeshCount => verts.Length > 0 ? 1 : 0;

        /// <summary>
        /// Only channel 0 is kept here; Unity also stores the other UV channels.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> list) { if (channel == 0) uvs = list.ToArray(); }

        internal Mesh Copy() => new Mesh { name = name + " Instance", verts = verts, norms = norms, uvs = uvs, tris = tris, weights = weights, poses = poses, bounds = bounds };

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        /// <summary>
        /// mergeSubMeshes is ignored and the result always has at most one submesh, where Unity
        /// keeps one submesh per instance when it is false.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>(); var bw = new List<BoneWeight>();
            foreach (var c in combine)
            {
                var src = c.mesh;
                if (src == null) continue;
                var m = c.transform;
                int offset = v.Count;
                for (int i = 0; i < src.verts.Length; i++)
                {
                    v.Add(useMatrices ? m.MultiplyPoint3x4(src.verts[i]) : src.verts[i]);
                    n.Add(i < src.norms.Length ? (useMatrices ? m.MultiplyVector(src.norms[i]).normalized : src.norms[i]) : Vector3.zero);
                    u.Add(i < src.uvs.Length ? src.uvs[i] : Vector2.zero);
                }
                foreach (var i in src.tris) t.Add(i + offset);
                bw.AddRange(src.weights);
            }
            vertices = v.ToArray();
            norms = n.ToArray();
            uvs = u.ToArray();
            tris = t.ToArray();
            weights = bw.ToArray();
        }
    }

    public class MeshFilter : Component
    {
        readonly List<Mesh> owned = new List<Mesh>();
        public Mesh sharedMesh { get; set; }
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || !owned.Contains(sharedMesh))
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
                    owned.Add(sharedMesh);
                }
                return sharedMesh;
            }
            set { sharedMesh = value; owned.Add(value); }
        }
    }

    public class Renderer : Component
    {
        readonly List<Material> owned = new List<Material>();
        Material[] shared = new Material[0];

        public bool enabled { get; set; } = true;
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set => shared = new[] { value }; }

        public Material material
        {
            get { Instance(); return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; owned.Add(value); }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); owned.AddRange(value); }
        }

        void Instance()
        {
            if (shared.Length == 0) shared = new Material[] { null };
            for (int i = 0; i < shared.Length; i++)
                if (shared[i] == null || !owned.Contains(shared[i]))
                {
                    shared[i] = shared[i] == null ? new Material((Shader)null) { name = "Default-Material (Instance)" } : new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                    owned.Add(shared[i]);
                }
        }

        public virtual Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                Bounds local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                return WorldBounds(local);
            }
        }

        internal Bounds WorldBounds(Bounds local)
        {
            var m = transform.localToWorldMatrix;
            var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
            Vector3 e = local.extents;
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(local.center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public SkinQuality quality { get; set; }
        public override Bounds bounds => WorldBounds(sharedMesh != null ? sharedMesh.bounds : new Bounds());
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool autodestruct { get; set; }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
