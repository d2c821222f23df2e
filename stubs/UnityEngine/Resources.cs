// Stand-in for Unity 3's Resources and TextAsset: text files read from the program's Resources folder; art and sounds are blank placeholders.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		static Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		public static Object Load(string path, System.Type type)
		{
			if (type == typeof(AudioClip))
				return Placeholder("clip:" + path, () => new AudioClip(path, 1f));
			if (type != typeof(Texture2D) && type != typeof(Texture))
			{
				string dir = System.AppContext.BaseDirectory + "Resources/";
				string file = File.Exists(dir + path + ".txt") ? dir + path + ".txt" : File.Exists(dir + path) ? dir + path : null;
				if (file != null)
				{
					TextAsset asset = new TextAsset();
					asset.name = Path.GetFileName(path);
					asset.text = File.ReadAllText(file);
					return asset;
				}
				if (type != null)
					return null;
			}
			return Placeholder("texture:" + path, () =>
			{
				Texture2D t = new Texture2D(64, 64);
				t.name = path;
				return t;
			});
		}

		// One blank object per path, as Unity gives the same asset each time.
		static Object Placeholder(string key, System.Func<Object> make)
		{
			Object o;
			if (!placeholders.TryGetValue(key, out o) || o == null)
			{
				o = make();
				placeholders[key] = o;
			}
			return o;
		}
	}
}
