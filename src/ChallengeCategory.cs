/// <summary>
/// Holds one challenge category read from a CSV row: the icon fields from the base class, a
/// category type parsed from the "type" column, and four weight, requirement and prize strings
/// copied unchanged from their columns.
/// </summary>
public class ChallengeCategory : BaseItemWithIcon 
{
    public enum Type
    {
        CHAMP,
        MIX,
        FRIENDS
    }

	public Type				type;

    public string weigthCategory;
    public string cat_required;
    public string belt_required;
    public string belt_prize;

    public override void FromCSV(CSVImporter importer)
    {
        // The base fields are read first from the same importer row.
        base.FromCSV(importer);

        string type_str = importer.GetString("type");

        if (type_str == "MIX")
        {
            type = Type.MIX;
        }
        else if (type_str == "CHAMP")
        {
            type = Type.CHAMP;
        }
        else if (type_str == "FRIENDS")
        {
            type = Type.FRIENDS;
        }
        else
        {
            // Matching is exact. Any other text, such as "mix" or an empty value, logs an error
            // and falls back to MIX.
            DbgUtil.Error("Invalid category type " + type_str);
            type = Type.MIX;
        }

        weigthCategory = importer.GetString("weight_cat");
        cat_required = importer.GetString("cat_required");
        belt_required = importer.GetString("belt_required");
        belt_prize = importer.GetString("belt_prize");
    }
}
