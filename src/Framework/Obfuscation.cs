using System.Text;

/// <summary>
/// Encodes the data files so that they can't be read or changed by hand.
/// </summary>
public static class Obfuscation
{
	/// <summary>
	/// Each character XOR the key's character at that place, the key repeating; the same call
	/// decodes.
	/// </summary>
	public static string Xor(string text, string key)
	{
		var result = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
			result.Append((char)(text[i] ^ key[i % key.Length]));
		return result.ToString();
	}

	/// <summary>
	/// A key derived from another: each character moved by offset places.
	/// </summary>
	public static string ImproveString(string key, int offset)
	{
		var result = new StringBuilder(key.Length);
		foreach (var character in key)
			result.Append((char)(character + offset));
		return result.ToString();
	}
}
