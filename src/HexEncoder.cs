using System;

public static class HexEncoder {

	/// <summary>
	/// Two lower-case hex digits a byte.
	/// </summary>
	public static string HexDigits(byte[] data) {
		return Convert.ToHexStringLower(data);
	}
}
