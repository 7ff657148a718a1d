// Stand-in for Unity's Texture2D (engine not available here): a real pixel array (row 0 is the bottom row, as in
// Unity), images decoded with StbImageSharp and encoded with StbImageWriteSharp. Nothing is uploaded or drawn;
// mipmaps are not kept, so a mip level argument reads and writes level 0. Coordinates outside the texture repeat.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		Color32[] m_Pixels;

		// The blank placeholder that Resources gives for missing art: 2x2 opaque white.
		public Texture2D() : this(2, 2)
		{
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				m_Pixels[i] = new Color32(255, 255, 255, 255);
			}
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.format = format;
			SetSize(width, height);
		}

		public TextureFormat format { get; private set; }

		internal override Object CloneObject()
		{
			var copy = (Texture2D)base.CloneObject();
			copy.m_Pixels = (Color32[])m_Pixels.Clone();
			return copy;
		}

		void SetSize(int w, int h)
		{
			if (w < 0 || h < 0)
			{
				throw new ArgumentException("Texture size must not be negative");
			}
			width = w;
			height = h;
			m_Pixels = new Color32[w * h];
			if (format == TextureFormat.RGB24)
			{
				for (int i = 0; i < m_Pixels.Length; i++)
				{
					m_Pixels[i].a = 255;
				}
			}
		}

		int Index(int x, int y)
		{
			x %= width;
			y %= height;
			return (y < 0 ? y + height : y) * width + (x < 0 ? x + width : x);
		}

		// A texture without alpha reads back opaque, whatever was written.
		Color32 Stored(Color32 c)
		{
			if (format == TextureFormat.RGB24)
			{
				c.a = 255;
			}
			return c;
		}

		void CheckBlock(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
			{
				throw new ArgumentException("Texture rectangle is out of bounds");
			}
		}

		void CheckLength(Array colors, int count)
		{
			if (colors == null || colors.Length < count)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
		}

		public Color GetPixel(int x, int y)
		{
			return m_Pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			m_Pixels[Index(x, y)] = Stored(color);
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * width - 0.5f;
			float y = v * height - 0.5f;
			int x0 = Mathf.FloorToInt(x);
			int y0 = Mathf.FloorToInt(y);
			float tx = x - x0;
			float ty = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		public Color[] GetPixels(int miplevel = 0)
		{
			return GetPixels(0, 0, width, height, miplevel);
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			var colors = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				for (int col = 0; col < blockWidth; col++)
				{
					colors[row * blockWidth + col] = m_Pixels[(y + row) * width + x + col];
				}
			}
			return colors;
		}

		public Color32[] GetPixels32(int miplevel = 0)
		{
			return (Color32[])m_Pixels.Clone();
		}

		public void SetPixels(Color[] colors, int miplevel = 0)
		{
			SetPixels(0, 0, width, height, colors, miplevel);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			CheckLength(colors, blockWidth * blockHeight);
			for (int row = 0; row < blockHeight; row++)
			{
				for (int col = 0; col < blockWidth; col++)
				{
					m_Pixels[(y + row) * width + x + col] = Stored(colors[row * blockWidth + col]);
				}
			}
		}

		public void SetPixels32(Color32[] colors, int miplevel = 0)
		{
			CheckLength(colors, m_Pixels.Length);
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				m_Pixels[i] = Stored(colors[i]);
			}
		}

		/// <summary>
		/// Apply is empty in this stub, so makeNoLongerReadable is ignored and the pixels stay
		/// readable. Unity uploads the pixels to the GPU here and, when makeNoLongerReadable is
		/// true, discards the CPU copy of the pixel data.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
		}

		/// <summary>
		/// Compress is empty here, so format and pixels stay as they were; Unity compresses the
		/// texture and changes its format.
		/// </summary>
		public void Compress(bool highQuality)
		{
		}

		// Nothing is rendered here, so a screen read leaves the pixels as they are.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			StbImageSharp.ImageResult image;
			try
			{
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (image == null || image.Data == null)
			{
				return false;
			}
			bool alpha = image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
			format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
			SetSize(image.Width, image.Height);
			byte[] d = image.Data;
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int s = ((height - 1 - y) * width + x) * 4;
					m_Pixels[y * width + x] = Stored(new Color32(d[s], d[s + 1], d[s + 2], d[s + 3]));
				}
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			int components = format == TextureFormat.RGB24 ? 3 : 4;
			var stream = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(components), width, height, WriterComponents(components), stream);
			return stream.ToArray();
		}

		public byte[] EncodeToJPG()
		{
			return EncodeToJPG(75);
		}

		public byte[] EncodeToJPG(int quality)
		{
			var stream = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(3), width, height, WriterComponents(3), stream, Mathf.Clamp(quality, 1, 100));
			return stream.ToArray();
		}

		static StbImageWriteSharp.ColorComponents WriterComponents(int components)
		{
			return components == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha;
		}

		// Image files start with the top row.
		byte[] TopDownBytes(int components)
		{
			var bytes = new byte[width * height * components];
			int i = 0;
			for (int y = height - 1; y >= 0; y--)
			{
				for (int x = 0; x < width; x++)
				{
					Color32 c = m_Pixels[y * width + x];
					bytes[i++] = c.r;
					bytes[i++] = c.g;
					bytes[i++] = c.b;
					if (components == 4)
					{
						bytes[i++] = c.a;
					}
				}
			}
			return bytes;
		}
	}
}
