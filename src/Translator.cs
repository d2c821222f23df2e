using System.Collections.Generic;

// One table of texts (Languages.GetTranslator).
public class Translator
{
	private Dictionary<string, string> texts;

	public Translator(Dictionary<string, string> texts)
	{
		this.texts = texts;
	}

	// An id the table lacks comes back as is, so already translated text passes through.
	public string Translate(string id)
	{
		string text;
		if (id != null && texts.TryGetValue(id, out text))
			return text;
		return id;
	}
}
