// Stands in for the Unity engine's renderer (nothing is drawn): Camera, Renderer, Projector, Material, blank textures, TextMesh.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        // The enabled camera tagged "MainCamera", else the first enabled one.
        public static Camera main
        {
            get
            {
                // When no enabled camera is tagged MainCamera, this falls back to the first
                // enabled camera. Unity returns null in that case.
                Camera first = null;
                foreach (GameObject go in StandInEngine.s_Objects)
                {
                    if (go.m_Destroyed || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam == null || !cam.enabled) continue;
                    if (go.CompareTag("MainCamera")) return cam;
                    if (first == null) first = cam;
                }
                return first;
            }
        }

        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

        // Pixels per world unit at distance 1 (perspective) or in the view plane (orthographic).
        float Scale { get { return orthographic ? pixelRect.height / (2f * orthographicSize) : pixelRect.height / (2f * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad)); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float k = orthographic ? Scale : Scale / local.z;
            Rect r = pixelRect;
            return new Vector3(r.x + r.width / 2f + local.x * k, r.y + r.height / 2f + local.y * k, local.z);
        }
    }

    public class Renderer : Component
    {
    }

    public class Projector : Behaviour
    {
        public Material material;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        public Color color = Color.white;
        public Material() { }
        public Material(Material source)
        {
            color = source.color;
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            name = source.name;
        }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out Texture t) ? t : null; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
        /// <summary>
        /// ReadPixels and Apply do nothing here, so the texture stays blank. In Unity, ReadPixels
        /// copies pixels from the active render target and Apply uploads them.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // A blank (transparent) PNG of the texture's size.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + 4 * width];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> 24 - 8 * i);
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ crc >> 1 : crc >> 1;
            }
            BigEndian(b, 8 + data.Length, (int)~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }
}
