// Stand-in for Unity 3's Material, Shader and textures: named property bags and sizes; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Material : Object
	{
		public Shader shader;
		internal Renderer owner; // the renderer that made this copy
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		// Starts with the properties Unity's built-in shaders declare: a main texture and a tint
		// (white "_Color"; the particle shaders' grey "_TintColor").
		public Material(Shader shader)
		{
			this.shader = shader;
			textures["_MainTex"] = null;
			if (shader != null && shader.name != null && shader.name.StartsWith("Particles/"))
				colors["_TintColor"] = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			else
				colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
		}

		public Vector2 mainTextureScale = Vector2.one;
		public Vector2 mainTextureOffset;

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color GetColor(string property)
		{
			Color c;
			colors.TryGetValue(property, out c);
			return c;
		}

		public void SetColor(string property, Color value)
		{
			colors[property] = value;
		}

		public Texture GetTexture(string property)
		{
			Texture t;
			textures.TryGetValue(property, out t);
			return t;
		}

		public void SetTexture(string property, Texture value)
		{
			textures[property] = value;
		}

		public bool HasProperty(string property)
		{
			return colors.ContainsKey(property) || textures.ContainsKey(property);
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		// Any name is found; the same name gives the same shader.
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				found[name] = s;
			}
			return s;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public bool isPowerOfTwo;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}
}
