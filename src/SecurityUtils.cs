using System.Text;

public static class SecurityUtils {

	/// <summary>
	/// Hex MD5 of the UTF-8 text.
	/// </summary>
	public static string MD5(string text) {
		return HexEncoder.HexDigits(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text)));
	}
}
