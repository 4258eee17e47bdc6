/// <summary>
/// Reads a category row from CSV into a type tag and a visibility flag, and matches the type
/// exactly against a filter string.
/// </summary>
public class Category : BaseItemWithIcon, CSVImport
{
	public	string	type; //"VISUAL" "COLLECT" 
	public	bool visible;

	public override void FromCSV(CSVImporter importer)
	{
        base.FromCSV(importer);
		type	= importer.GetString("type");
		visible	= importer.GetBool("visible");
	}
	
	public bool Filter(string filter)
	{
		return type == filter;
	}
}
