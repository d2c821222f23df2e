using UnityEngine;
using System.Collections.Generic;

// The texts of Resources/texts.txt by table: a line "[table]" starts a table, then one
// "ID = text" a line; "\n" in a text is a line break, quotes around a text keep its spaces.
public static class Languages
{
	private static Dictionary<string, Dictionary<string, string>> tables;

	public static Translator GetTranslator(string table)
	{
		Load();
		Dictionary<string, string> texts;
		if (!tables.TryGetValue(table, out texts))
		{
			Debug.LogWarning("No text table " + table);
			texts = new Dictionary<string, string>();
			tables[table] = texts;
		}
		return new Translator(texts);
	}

	// The texts ship with the game, so they are ready at once.
	public static Coroutine WaitForTranslator()
	{
		Load();
		return null;
	}

	static void Load()
	{
		if (tables != null)
			return;
		tables = new Dictionary<string, Dictionary<string, string>>();
		Dictionary<string, string> current = null;
		TextAsset asset = (TextAsset)Resources.Load("texts");
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.Trim().Length == 0 || line.StartsWith("#"))
				continue;
			if (line.StartsWith("["))
			{
				current = new Dictionary<string, string>();
				tables[line.Trim().Trim('[', ']')] = current;
				continue;
			}
			int eq = line.IndexOf(" = ");
			string text = line.Substring(eq + 3);
			if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
				text = text.Substring(1, text.Length - 2);
			current[line.Substring(0, eq).Trim()] = text.Replace("\\n", "\n");
		}
	}
}
