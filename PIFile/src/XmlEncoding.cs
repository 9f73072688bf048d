/// <summary>
/// Encoding names that ToXml picks by index; entry 0 passes no explicit encoding.
/// </summary>
internal sealed class XmlEncoding
{
	public static string[] Types;

	static XmlEncoding()
	{
		Types = new string[7];
		Types[0] = "(Default)";
		Types[1] = "UTF-8";
		Types[2] = "UTF-16";
		Types[3] = "iso-8859-1";
		Types[4] = "Big5";
		Types[5] = "Shift_JIS";
		Types[6] = "GB2312";
	}
}
