/*
 * Static helpers that read decimal or hexadecimal digits from a code string at a given index, and
 * convert colors to and from six hex digits.
 */
using UnityEngine;

public class CustomCodeUtils
{
    public static int Dec2ToInt(string code, int index)
    {
        int d1 = char.ToUpper(code[index]) - '0';
        int d0 = char.ToUpper(code[index + 1]) - '0';
        return 10 * d1 + d0;
    }

    public static int DecInt(string code, int index)
    {
        return code[index + 1] - '0';
    }

    /// <summary>
    /// Letters are shifted down by 7 so that 'A' lands on 10; "3F" gives 3*16+15 = 63.
    /// </summary>
    public static int Hex2ToInt(string code, int index)
    {
        int d1 = char.ToUpper(code[index]) - '0';
        int d0 = char.ToUpper(code[index + 1]) - '0';

        if(d1 > 9)
            d1 -= 7;
        if(d0 > 9)
            d0 -= 7;

        return 16 * d1 + d0;
    }

    public static int HexToInt(string code, int index)
    {
        int h0 = char.ToUpper(code[index]) - '0';

        if(h0 > 9)
            h0 -= 7;

        return h0;
    }

    /// <summary>
    /// Six hex digits from index give r, g and b divided by 255; for example, "FF8000" gives 1,
    /// about 0.502 and 0.
    /// </summary>
    public static Color Hex2ToColor(string code, int index)
    {
        const float oneOverDiv = 1.0f / 255.0f;
        Color ret;
        ret.r = oneOverDiv * Hex2ToInt(code, index + 0);
        ret.g = oneOverDiv * Hex2ToInt(code, index + 2);
        ret.b = oneOverDiv * Hex2ToInt(code, index + 4);
        ret.a = 1.0f;
        return ret;
    }

    /// <summary>
    /// Channels are rounded to 0..255 and packed as RRGGBB, so r 1, g 0 and b 0.2 give "FF0033".
    /// </summary>
    public static string EncodeColor(Color color)
    {
        int colorNum = 0;
        colorNum |= Mathf.RoundToInt(color.r * 255.0f) << 16;
        colorNum |= Mathf.RoundToInt(color.g * 255.0f) << 8;
        colorNum |= Mathf.RoundToInt(color.b * 255.0f);
        return colorNum.ToString("X6");
    }
}
