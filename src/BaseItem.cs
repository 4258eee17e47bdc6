/// <summary>
/// Gives every item an id. Items with icons also read icon columns from CSV, and a missing
/// icon_small becomes the icon name plus "_small", but only when an icon is present.
/// </summary>
public class BaseItem
{
    public string id;
}

public class BaseItemWithIcon : BaseItem, CSVImport
{
    public string icon;
    public string icon_small;

    public virtual void FromCSV(CSVImporter importer)
    {
        id = importer.GetString("id");
        icon = importer.TryGetString("icon");
        if (icon != null)
        {
            icon_small = importer.TryGetString("icon_small");
            if (icon_small == null)
            {
                icon_small = icon + "_small";
            }
        }
    }
}
