/*
 * Packs a boxer's appearance into a dash-separated string of two-character hexadecimal fields and
 * reads it back. Create writes each field in the order fixed by the *_IDX character offsets. The
 * getters read a field back at its offset through CustomCodeUtils, and Verify checks the decoded
 * indices against a BoxerConfig. The visual section (pants, gloves, boots, tattoos) starts at
 * PANTS_IDX. MergeVisual can rewrite that section alone, and DecodeVisualConfiguration turns it
 * back into item names. Offsets count the dashes, so changing any field's order or width means
 * moving every later constant.
 */
using UnityEngine;
using System.Text;

public struct CustomConfigurationCode
{
    /// <summary>
    /// These are character offsets into code, not field numbers. Each index field is two characters
    /// wide, and dashes sit at 8, 17, 20, 27 and 34, so offsets jump by three after a dash. The
    /// hair colour at 21 spans the six characters up to the dash at 27.
    /// </summary>
    public const int MODEL_IDX = 0;
    public const int BODYNESS_IDX = 2;
    public const int RACE_IDX = 4;
    public const int HEAD_IDX = 6;
    public const int HAIRS_IDX = 9;
    public const int BEARD_IDX = 11;
    public const int EYESBROWN_IDX = 13;
    public const int EYES_IDX = 15;
    public const int SCALE_X_IDX = 18;
    public const int HAIR_DIFFUSE_IDX = 21;
    public const int PANTS_IDX = 28;
    public const int GLOVES_IDX = 30;
    public const int BOOTS_IDX = 32;
    public const int TATTOO_INDEX_ARM = 35;
    public const int TATTOO_INDEX_CHEST = 37;
    public const int TATTOO_INDEX_BACK = 39;
    /// <summary>
    /// Follows the same layout as the offsets above and is 41 characters long.
    /// </summary>
    public const string defaultConfiguration = "00000000-00000000-32-303030-000000-FFFFFF";

    /// <summary>
    /// Null in a default-constructed struct, and every getter reads from it directly.
    /// </summary>
    public string code;

    public CustomConfigurationCode(string customCode)
    {
        code = customCode;
    }

    public int GetModelIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, MODEL_IDX);
    }

    public int GetBodynessIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, BODYNESS_IDX);
    }

    public int GetRaceIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, RACE_IDX);
    }

    public int GetHeadIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, HEAD_IDX);
    }

    public int GetEyesIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, EYES_IDX);
    }

    public int GetHairsIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, HAIRS_IDX);
    }

    public int GetHairBrownsIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, EYESBROWN_IDX);
    }

    public int GetBeardIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, BEARD_IDX);
    }

    public Color GetHairDiffuse()
    {
        return CustomCodeUtils.Hex2ToColor(code, HAIR_DIFFUSE_IDX);
    }

    public int GetPantsIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, PANTS_IDX);
    }

    public int GetGlovesIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, GLOVES_IDX);
    }

    public int GetBootsIndex()
    {
        return CustomCodeUtils.Hex2ToInt(code, BOOTS_IDX);
    }

    /// <summary>
    /// These static overloads read visual fields from a raw code string without wrapping it in the
    /// struct.
    /// </summary>
    public static int GetPantsIndex(string code)
    {
        return CustomCodeUtils.Hex2ToInt(code, PANTS_IDX);
    }

    public static int GetGlovesIndex(string code)
    {
        return CustomCodeUtils.Hex2ToInt(code, GLOVES_IDX);
    }

    public static int GetBootsIndex(string code)
    {
        return CustomCodeUtils.Hex2ToInt(code, BOOTS_IDX);
    }

    public static int GetTattooArm(string code)
    {
        return CustomCodeUtils.Hex2ToInt(code, TATTOO_INDEX_ARM);
    }

    public static int GetTattooChest(string code)
    {
        return CustomCodeUtils.Hex2ToInt(code, TATTOO_INDEX_CHEST);
    }

    public static int GetTattooBack(string code)
    {
        return CustomCodeUtils.Hex2ToInt(code, TATTOO_INDEX_BACK);
    }

    /// <summary>
    /// Only one scale field is stored, and it sets both X and Z while Y stays 1. The stored 0–100
    /// maps linearly onto 0.75–1.25: 50 gives t = 0.5 and a scale of 1.0. Lerp clamps t, so stored
    /// values above 100 still give 1.25.
    /// </summary>
    public Vector3 GetScale()
    {
        Vector3 vScale;
        vScale.x = Mathf.Lerp(0.75f, 1.25f, CustomCodeUtils.Hex2ToInt(code, SCALE_X_IDX) * 0.01f);
        vScale.z = Mathf.Lerp(0.75f, 1.25f, CustomCodeUtils.Hex2ToInt(code, SCALE_X_IDX) * 0.01f);
        vScale.y = 1f;
        return vScale;
    }

    public static CustomConfigurationCode Create(CharacterCustomConfiguration customization, BoxerConfig boxerConfig)
    {
        StringBuilder builder = new StringBuilder(64);

        // Append order must match the offsets, and model, bodyness, race and head form the first
        // group.
        builder.Append(boxerConfig.config.IndexOfModel(customization.model).ToString("X2"));
        builder.Append(boxerConfig.config.IndexOfBodyness(customization.bodyness).ToString("X2"));
        builder.Append(boxerConfig.config.IndexOfRace(customization.race).ToString("X2"));
        // Head, hair, beard and eyebrow indices are looked up in the chosen race's lists, so the
        // same number can mean different assets per race. Eyes come from the shared config.
        RaceConfiguration raceCfg = boxerConfig.GetRaceByName(customization.race);
        builder.Append(raceCfg.IndexOfHead(customization.head).ToString("X2"));
        builder.Append('-');
        builder.Append(raceCfg.IndexOfHairs(customization.hairs).ToString("X2"));
        builder.Append(raceCfg.IndexOfBeard(customization.beard).ToString("X2"));
        builder.Append(raceCfg.IndexOfEyesbrown(customization.eyesbrown).ToString("X2"));
        builder.Append(boxerConfig.config.IndexOfEyes(customization.eyes).ToString("X2"));
        builder.Append('-');
        // This is the inverse of GetScale. For example, x = 1.0 gives 100 * 0.25 / 0.5 = 50,
        // written as "32", and fractional results are rounded up.
        int scaleBritle = Mathf.CeilToInt(100 * (customization.scale.x - 0.75f) / 0.5f);
        builder.Append(scaleBritle.ToString("X2"));
        builder.Append('-');
        builder.Append(CustomCodeUtils.EncodeColor(customization.hairColor));
        builder.Append('-');
        EncodeVisualConfiguration(builder, customization.visual);

        // Assigning the struct's only field fully assigns it, so no constructor call is needed.
        CustomConfigurationCode customCode;
        customCode.code = builder.ToString();

        return customCode;
    }

    /// <summary>
    /// 255 is the no-tattoo marker written by EncodeVisualConfiguration, and it yields null instead
    /// of an item name.
    /// </summary>
    private string TatooItem(int tattoo, string weight, string TatoooPrefix)
    {
        if (tattoo != 255)
        {
            return string.Format("{0}_{1}{2:D3}", weight, TatoooPrefix, tattoo);
        }
        return  null;
    }

    /// <summary>
    /// Rebuilds item names as weight, underscore, prefix and a three-digit decimal index. For
    /// example, weight "W" with pants index 12 gives "W_V_SHORT012". Pants, gloves and boots always
    /// get a name, but tattoos may be null.
    /// </summary>
    public VisualConfiguration DecodeVisualConfiguration(string weight)
    {
        VisualConfiguration configuration;
        configuration.pants = string.Format("{0}_{1}{2:D3}", weight, "V_SHORT", GetPantsIndex(code));
        configuration.gloves = string.Format("{0}_{1}{2:D3}", weight, "V_GLOVE", GetGlovesIndex(code));
        configuration.boots = string.Format("{0}_{1}{2:D3}", weight, "V_SHOE", GetBootsIndex(code));
        configuration.tattooArm = TatooItem(GetTattooArm(code), weight, "V_TATTOO_ARM");
        configuration.tattooChest = TatooItem(GetTattooChest(code), weight, "V_TATTOO_CHEST");
        configuration.tattooBack = TatooItem(GetTattooBack(code), weight, "V_TATTOO_BACK");
		return configuration;
    }

    /// <summary>
    /// Takes each item's index from the last three characters of its name as a decimal number and
    /// writes it as two hex digits, so 12 becomes "0C". The prefix, including weight, is dropped,
    /// and only 0–255 fits in two digits. Pants, gloves and boots names are required, since
    /// Substring is called on them directly.
    /// </summary>
    public static void EncodeVisualConfiguration(StringBuilder builder, VisualConfiguration currentConfig)
    {
		int boots = System.Convert.ToInt32(currentConfig.boots.Substring(currentConfig.boots.Length - 3));
        int pants = System.Convert.ToInt32(currentConfig.pants.Substring(currentConfig.pants.Length - 3));
        int gloves = System.Convert.ToInt32(currentConfig.gloves.Substring(currentConfig.gloves.Length - 3));

        // Written as pants, gloves, boots to match PANTS_IDX, GLOVES_IDX and BOOTS_IDX, even
        // though they are parsed in a different order above.
        builder.AppendFormat("{0:X2}", pants);
        builder.AppendFormat("{0:X2}", gloves);
        builder.AppendFormat("{0:X2}", boots);

        builder.Append('-');

        // A missing tattoo is stored as 255 (FF), which TatooItem turns back into null.
        int tattoo_index_arm = 255;
        int tattoo_index_chest = 255;
        int tattoo_index_back = 255;

        if (currentConfig.tattooArm != null)
        {
            string idxArmStr = currentConfig.tattooArm.Substring(currentConfig.tattooArm.Length - 3);
            tattoo_index_arm = System.Convert.ToInt32(idxArmStr);
        }
        if (currentConfig.tattooChest != null)
        {
            string idxChestStr = currentConfig.tattooChest.Substring(currentConfig.tattooChest.Length - 3);
            tattoo_index_chest = System.Convert.ToInt32(idxChestStr);
        }
        if (currentConfig.tattooBack != null)
        {
            string idxBackStr = currentConfig.tattooBack.Substring(currentConfig.tattooBack.Length - 3);
            tattoo_index_back = System.Convert.ToInt32(idxBackStr);
        }

        builder.AppendFormat("{0:X2}", tattoo_index_arm);
        builder.AppendFormat("{0:X2}", tattoo_index_chest);
        builder.AppendFormat("{0:X2}", tattoo_index_back);
    }

    public static string MergeVisual(VisualConfiguration currentConfig, string customCode)
    {
        // Keeps the first PANTS_IDX (28) characters of the existing code, everything through the
        // dash before the visual section, then appends a fresh visual section. customCode must
        // therefore be at least 28 characters long.
        StringBuilder builder = new StringBuilder(customCode, 0, PANTS_IDX, 64);

        EncodeVisualConfiguration(builder, currentConfig);

        return builder.ToString();
    }

    /// <summary>
    /// Race is checked first because the head, hair, beard and eyebrow bounds come from that race's
    /// arrays. Indices are compared only against upper bounds, and scale must lie in 0–100. The
    /// hair colour and visual section are not examined.
    /// </summary>
    public bool Verify(BoxerConfig boxerBaseConfig)
    {
        if (GetRaceIndex() >= boxerBaseConfig.config.races.Length)
        {
            return false;
        }
        RaceConfiguration raceConfig = boxerBaseConfig.config.races[GetRaceIndex()];
        if (GetHeadIndex() >= raceConfig.heads.Length)
        {
            return false;
        }
        if (GetHairsIndex() >= raceConfig.hairs.Length)
        {
            return false;
        }
        if (GetBeardIndex() >= raceConfig.beardsModels.Length)
        {
            return false;
        }
        if (GetHairBrownsIndex() >= raceConfig.eyesbrown.Length)
        {
            return false;
        }
        if (GetModelIndex() >= boxerBaseConfig.config.models.Length)
        {
            return false;
        }
        if (GetBodynessIndex() >= boxerBaseConfig.config.bodyness.Length)
        {
            return false;
        }
        if (GetEyesIndex() >= boxerBaseConfig.config.eyesTextures.Length)
        {
            return false;
        }
        if (CustomCodeUtils.Hex2ToInt(code, SCALE_X_IDX) < 0 || CustomCodeUtils.Hex2ToInt(code, SCALE_X_IDX) > 100)
        {
            return false;
        }
        return true;
    }
}
