// Stand-in for Unity's textures (Texture, Texture2D, RenderTexture, Sprite; Unity engine): blank
// images that only know their size. Nothing is drawn.
namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum SpriteMeshType { FullRect = 0, Tight = 1 }

	public class Texture : Object
	{
		internal int widthValue = 1, heightValue = 1;
		public virtual int width { get { return widthValue; } set { widthValue = value; } }
		public virtual int height { get { return heightValue; } set { heightValue = value; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture, ICloneableAsset
	{
		public TextureFormat format { get; private set; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			widthValue = width; heightValue = height; this.format = format;
		}

		/// <summary>Nothing is decoded: the size comes from a PNG or JPEG header, else the texture becomes 1x1.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null) return false;
			int w, h;
			// Data that is neither PNG nor JPEG still returns true here, leaving a 1x1 texture;
			// Unity returns false.
			if (!ImageSize(data, out w, out h)) w = h = 1;
			widthValue = w; heightValue = h;
			return true;
		}

		object ICloneableAsset.CloneAsset() { return new Texture2D(widthValue, heightValue, format, true) { name = name, wrapMode = wrapMode }; }

		internal static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return w > 0 && h > 0;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					int marker = d[i + 1];
					if (marker == 0xD8 || marker == 0x01 || marker >= 0xD0 && marker <= 0xD7 || marker == 0xFF) { i++; continue; }
					int len = d[i + 2] << 8 | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = d[i + 5] << 8 | d[i + 6];
						w = d[i + 7] << 8 | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture { }

	/// <summary>A sprite knows its texture; nothing is drawn.</summary>
	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
		{
			if (texture == null) return null;
			// Only the texture is kept; rect, pivot, pixelsPerUnit, extrude and meshType are
			// ignored, while Unity builds the sprite from them.
			return new Sprite { texture = texture };
		}
	}
}
