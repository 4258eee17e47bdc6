/*
 * Holds one tournament category read from a CSV row: a required ID and optional normal and locked
 * icon names.
 */
using BC_Json;

public class TournamentCategory : CSVImport
{
    public int index;
	public string id;
	public string icon;
	public string iconLocked;

	public TournamentCategory() : base()
	{
	}

	public void FromCSV (CSVImporter importer)
	{
		id 	= importer.GetString("ID");
		icon 	= importer.TryGetString("Icon");
		iconLocked 	= importer.TryGetString("Icon_locked");
	}
}
