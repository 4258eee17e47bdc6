/// <summary>
/// Contract for types that fill their fields from a CSVImporter row.
/// </summary>
public interface CSVImport
{
	void FromCSV(CSVImporter importer);
}

public interface CSVParser
{
	void ParseCSV(string[] data);
}
