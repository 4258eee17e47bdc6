using System.Collections;
using System.Text;

/// <summary>
/// Keeps emoji out of typed text: EmojiFilter, an NGUI input validator, rejects (returns '\0')
/// the surrogate halves of characters beyond U+FFFF and the symbol, dingbat and emoji-modifier
/// characters of the basic plane. InitFilter builds the table of rejected characters once.
/// </summary>
public static class UIInputFilter
{
	static readonly int[] ranges = {
		0x200D, 0x200D, 0x20E3, 0x20E3, 0x2190, 0x21FF, 0x2300, 0x23FF, 0x2460, 0x27BF,
		0x2900, 0x297F, 0x2B00, 0x2BFF, 0x3030, 0x3030, 0x303D, 0x303D, 0x3297, 0x3299,
		0xD800, 0xDFFF, 0xFE00, 0xFE0F
	};
	static BitArray blocked;

	public static void InitFilter()
	{
		if (blocked != null) {
			return;
		}
		blocked = new BitArray(0x10000);
		for (int i = 0; i < ranges.Length; i += 2) {
			for (int c = ranges[i]; c <= ranges[i + 1]; ++c) {
				blocked[c] = true;
			}
		}
	}

	public static char EmojiFilter(StringBuilder text, char ch)
	{
		InitFilter();
		return blocked[ch] ? '\0' : ch;
	}
}
