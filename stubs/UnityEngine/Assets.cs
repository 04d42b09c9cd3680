// Stand-in for the Unity engine's asset types: TextAsset, ScriptableObject, textures, audio clips, materials, fonts, animation clips.
using System;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		internal TextAsset(byte[] bytes) { m_bytes = bytes ?? new byte[0]; }

		public byte[] bytes { get { return m_bytes; } }

		// Text without a byte order mark.
		public string text
		{
			get
			{
				int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
			}
		}

		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineCore.s_otherObjects.Add(so);
			return so;
		}

	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		[SerializeField] internal int m_Width = 2;
		[SerializeField] internal int m_Height = 2;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;

		Texture2D() { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; } = TextureFormat.ARGB32;

		Color[] Pixels
		{
			get
			{
				if (m_pixels == null || m_pixels.Length != m_Width * m_Height) m_pixels = new Color[m_Width * m_Height];
				return m_pixels;
			}
		}

		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

		public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			Color[] p = Pixels;
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					p[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
		}

		public bool Resize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			// Dropping the pixels makes the next read all zero colours; in Unity the contents
			// after a resize are undefined.
			m_pixels = null;
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		/// <summary>
		/// Set pixels are read straight back from the array, so nothing is uploaded; Unity copies
		/// them to the GPU here.
		/// </summary>
		public void Apply() { }

		/// <summary>
		/// Reads nothing and leaves the pixels as they were; Unity copies the given screen area
		/// into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
	}

	public class AudioClip : Object
	{
		[SerializeField] internal float m_Length = 1f;

		public AudioClip() { }

		public float length { get { return m_Length; } }
	}

	public class AnimationClip : Object
	{
		[SerializeField] internal float m_Length = 1f;

		public float length { get { return m_Length; } }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader carrying the name, even one no asset has; Unity returns null
		/// for an unknown shader.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Font : Object { }

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

	public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Material : Object
	{
		[SerializeField] internal Color m_Color = Color.white;
		[SerializeField] internal Texture m_MainTex;
		[SerializeField] internal Vector2 m_MainTextureScale = new Vector2(1f, 1f);
		[SerializeField] internal int m_RenderQueue = 2000;
		[SerializeField] internal Shader m_Shader;
		readonly System.Collections.Generic.Dictionary<string, Texture> m_textures = new System.Collections.Generic.Dictionary<string, Texture>();

		Material() { }

		public Material(Shader shader) { m_Shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			m_Color = source.m_Color;
			m_MainTex = source.m_MainTex;
			m_MainTextureScale = source.m_MainTextureScale;
			m_RenderQueue = source.m_RenderQueue;
			m_Shader = source.m_Shader;
			foreach (var pair in source.m_textures) m_textures[pair.Key] = pair.Value;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Texture mainTexture { get { return m_MainTex; } set { m_MainTex = value; } }
		public Vector2 mainTextureScale { get { return m_MainTextureScale; } set { m_MainTextureScale = value; } }
		public int renderQueue { get { return m_RenderQueue; } set { m_RenderQueue = value; } }

		public Texture GetTexture(string propertyName)
		{
			if (propertyName == "_MainTex") return m_MainTex;
			Texture t;
			return m_textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			if (propertyName == "_MainTex") m_MainTex = texture;
			else m_textures[propertyName] = texture;
		}
	}
}
