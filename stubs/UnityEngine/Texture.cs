// Stand-in for Unity's UnityEngine.Texture, Texture2D, TextureFormat and Sprite (Unity is not available on this machine).
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels are kept as RGBA bytes, bottom row first (Unity's order); PNG/JPG go through StbImageSharp/StbImageWriteSharp.
    public class Texture2D : Texture
    {
        private byte[] data;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipmap argument is ignored: no mip levels are made, where Unity builds a mip chain
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            data = new byte[width * height * 4];
        }

        public Color[] GetPixels()
        {
            Color[] c = new Color[width * height];
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], format == TextureFormat.RGB24 ? (byte)255 : data[i * 4 + 3]);
            }
            return c;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != width * height)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int i = 0; i < colors.Length; i++)
            {
                data[i * 4] = ToByte(colors[i].r);
                data[i * 4 + 1] = ToByte(colors[i].g);
                data[i * 4 + 2] = ToByte(colors[i].b);
                data[i * 4 + 3] = format == TextureFormat.RGB24 ? (byte)255 : ToByte(colors[i].a);
            }
        }

        private static byte ToByte(float v) { return (byte)(Mathf.Clamp01(v) * 255f + 0.5f); }

        /// <summary>
        /// Does nothing, unlike Unity, which uploads the pixels to the GPU; here the byte array is
        /// the only copy, so SetPixels and LoadImage take effect without it.
        /// </summary>
        public void Apply() { }

        // There is no renderer: the screen is blank, so what is read is opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height); y++)
            {
                for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, width); x++)
                {
                    int i = (y * width + x) * 4;
                    data[i] = data[i + 1] = data[i + 2] = 0;
                    data[i + 3] = 255;
                }
            }
        }

        public bool LoadImage(byte[] bytes)
        {
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (img == null || img.Data == null)
            {
                return false;
            }
            width = img.Width;
            height = img.Height;
            format = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha
                ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            data = Flip(img.Data, 4);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            int n = format == TextureFormat.RGB24 ? 3 : 4;
            using (MemoryStream s = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(Flip(data, n), width, height,
                    n == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
                return s.ToArray();
            }
        }

        // Turns RGBA rows upside down (PNG is top row first) into n components per pixel.
        private byte[] Flip(byte[] src, int n)
        {
            byte[] dst = new byte[width * height * n];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Array.Copy(src, ((height - 1 - y) * width + x) * 4, dst, (y * width + x) * n, n);
                }
            }
            return dst;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The pivot argument is dropped, whereas Unity keeps it as the sprite's pivot.
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }
}
