using UnityEngine;
using System.Text;

// PlayerPrefs with neither key nor value readable: both are XORed with a secret and Base64
// encoded (values also with their key, so equal values differ per key).
public static class EncryptedPrefs
{
	private const string secret = "kArT-r4c3R";

	public static string Get(string key, string defaultValue)
	{
		string k = Encode(key, secret);
		if (!PlayerPrefs.HasKey(k))
			return defaultValue;
		return Decode(PlayerPrefs.GetString(k), secret + key);
	}

	public static int GetInt(string key, int defaultValue)
	{
		int v;
		return int.TryParse(Get(key, string.Empty), out v) ? v : defaultValue;
	}

	public static void Set(string key, string value)
	{
		PlayerPrefs.SetString(Encode(key, secret), Encode(value, secret + key));
	}

	static string Encode(string s, string pad)
	{
		return System.Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(s), pad));
	}

	static string Decode(string s, string pad)
	{
		return Encoding.UTF8.GetString(Xor(System.Convert.FromBase64String(s), pad));
	}

	static byte[] Xor(byte[] data, string pad)
	{
		byte[] p = Encoding.UTF8.GetBytes(pad);
		for (int i = 0; i < data.Length; i++)
			data[i] ^= p[i % p.Length];
		return data;
	}
}
