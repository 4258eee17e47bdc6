public static class StringUtils {

	/// <summary>
	/// The value with that many decimals: (1.5, 2) gives "1.50".
	/// </summary>
	public static string FormatWithPrecision(float value, int decimals) {
		return value.ToString("F" + decimals);
	}
}
