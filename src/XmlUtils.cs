using System.Text;
using System.Xml;

public static class XmlUtils
{
	/// <summary>
	/// Removes the characters that XML 1.0 cannot hold (control characters, lone surrogates), so a
	/// name typed by the player can be saved in an XML file.
	/// </summary>
	public static string SanitizeXmlString(string text)
	{
		if (string.IsNullOrEmpty(text)) {
			return text;
		}

		StringBuilder buffer = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++) {
			if (char.IsSurrogatePair(text, i)) {
				buffer.Append(text, i, 2);
				i++;
			} else if (XmlConvert.IsXmlChar(text[i])) {
				buffer.Append(text[i]);
			}
		}
		return buffer.ToString();
	}
}
