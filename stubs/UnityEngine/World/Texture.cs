// Stand-in for Unity's textures: Texture, Texture2D (keeps pixels, encodes a real PNG), RenderTexture, TextureFormat.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		RGB565 = 7,
		DXT1 = 10,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public class Texture : Object
	{
		[SerializeField]
		protected int m_Width = 4;
		[SerializeField]
		protected int m_Height = 4;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		private Color[] m_Pixels;
		private TextureFormat m_Format = TextureFormat.RGBA32;

		public Texture2D() : this(4, 4)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// mipChain is ignored and no mip levels exist here, unlike Unity, which builds a mip chain
		/// when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Format = textureFormat;
			Reinitialize(width, height);
		}

		public TextureFormat format { get { return m_Format; } }

		public bool Reinitialize(int width, int height)
		{
			m_Width = Math.Max(1, width);
			m_Height = Math.Max(1, height);
			m_Pixels = new Color[m_Width * m_Height];
			Color blank = HasAlpha ? new Color(0f, 0f, 0f, 0f) : new Color(0f, 0f, 0f, 1f);
			Array.Fill(m_Pixels, blank);
			return true;
		}

		public bool Resize(int width, int height)
		{
			return Reinitialize(width, height);
		}

		public Color GetPixel(int x, int y)
		{
			EnsurePixels();
			// Coordinates are always clamped here, whatever wrapMode holds, whereas Unity repeats
			// them when wrapMode is Repeat.
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			EnsurePixels();
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
			{
				m_Pixels[y * m_Width + x] = Store(color);
			}
		}

		public void SetPixels(Color[] colors)
		{
			EnsurePixels();
			if (colors.Length != m_Pixels.Length)
			{
				throw new ArgumentException("Texture2D.SetPixels: array size " + colors.Length + " does not match " + m_Pixels.Length);
			}
			for (int i = 0; i < colors.Length; i++)
			{
				m_Pixels[i] = Store(colors[i]);
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			EnsurePixels();
			if (colors.Length != m_Pixels.Length)
			{
				throw new ArgumentException("Texture2D.SetPixels32: array size " + colors.Length + " does not match " + m_Pixels.Length);
			}
			for (int i = 0; i < colors.Length; i++)
			{
				m_Pixels[i] = Store(colors[i]);
			}
		}

		/// <summary>
		/// Apply does nothing here, since SetPixel writes straight into the kept pixels, while
		/// Unity uploads the changes to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			EnsurePixels();
			RenderTexture active = RenderTexture.active;
			Color screen = Color.black;
			// With no active RenderTexture, Unity reads the screen; here every pixel becomes the
			// main camera's background colour at full alpha, or black without a main camera.
			if (active == null && Camera.main != null)
			{
				screen = Camera.main.backgroundColor;
			}
			screen.a = 1f;
			int width = (int)source.width;
			int height = (int)source.height;
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Color color = active != null ? active.ReadPixel((int)source.x + x, (int)source.y + y) : screen;
					SetPixel(destX + x, destY + y, color);
				}
			}
		}

		public byte[] EncodeToPNG()
		{
			EnsurePixels();
			int channels = HasAlpha ? 4 : 3;
			byte[] raw = new byte[(m_Width * channels + 1) * m_Height];
			int index = 0;
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw[index++] = 0;
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[y * m_Width + x];
					raw[index++] = c.r;
					raw[index++] = c.g;
					raw[index++] = c.b;
					if (channels == 4)
					{
						raw[index++] = c.a;
					}
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				zlib.Write(raw, 0, raw.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)m_Width);
			WriteBigEndian(header, 4, (uint)m_Height);
			header[8] = 8;
			header[9] = (byte)(channels == 4 ? 6 : 2);
			WritePngChunk(png, "IHDR", header);
			WritePngChunk(png, "IDAT", compressed.ToArray());
			WritePngChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private bool HasAlpha
		{
			get { return m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.RGB565 && m_Format != TextureFormat.DXT1; }
		}

		private Color Store(Color i_Color)
		{
			if (!HasAlpha)
			{
				i_Color.a = 1f;
			}
			return i_Color;
		}

		private void EnsurePixels()
		{
			if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height)
			{
				Reinitialize(m_Width, m_Height);
			}
		}

		private static void WritePngChunk(Stream i_Stream, string i_Type, byte[] i_Data)
		{
			byte[] chunk = new byte[i_Data.Length + 12];
			WriteBigEndian(chunk, 0, (uint)i_Data.Length);
			for (int i = 0; i < 4; i++)
			{
				chunk[4 + i] = (byte)i_Type[i];
			}
			Array.Copy(i_Data, 0, chunk, 8, i_Data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8 + i_Data.Length; i++)
			{
				crc ^= chunk[i];
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			WriteBigEndian(chunk, 8 + i_Data.Length, crc ^ 0xFFFFFFFFu);
			i_Stream.Write(chunk, 0, chunk.Length);
		}

		private static void WriteBigEndian(byte[] i_Buffer, int i_Offset, uint i_Value)
		{
			i_Buffer[i_Offset] = (byte)(i_Value >> 24);
			i_Buffer[i_Offset + 1] = (byte)(i_Value >> 16);
			i_Buffer[i_Offset + 2] = (byte)(i_Value >> 8);
			i_Buffer[i_Offset + 3] = (byte)i_Value;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		private Color[] m_Pixels;

		public RenderTexture() : this(256, 256, 24)
		{
		}

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
		}

		public int depth { get; set; }

		/// <summary>
		/// Create allocates nothing and always reports success here, and pixels exist only after
		/// Fill, unlike Unity, where Create allocates the hardware texture.
		/// </summary>
		public bool Create()
		{
			return true;
		}

		public void Release()
		{
			m_Pixels = null;
		}

		internal void Fill(Color i_Color)
		{
			m_Pixels = new Color[m_Width * m_Height];
			Array.Fill(m_Pixels, i_Color);
		}

		internal Color ReadPixel(int i_X, int i_Y)
		{
			if (m_Pixels == null || i_X < 0 || i_Y < 0 || i_X >= m_Width || i_Y >= m_Height || m_Pixels.Length != m_Width * m_Height)
			{
				return Color.black;
			}
			return m_Pixels[i_Y * m_Width + i_X];
		}

		internal static void ResetStatics()
		{
			active = null;
		}
	}
}
