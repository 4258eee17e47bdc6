/*
 * Holds a coin, gem and item reward read from JSON or a CSV row. JSON parsing defaults missing
 * coin and gem fields to zero and clears item.
 */
using BC_Json;

public class GenericReward : JsonParsable, CSVImport {
	public int coins;
	public int gems;
	public string item;

	public GenericReward() {
		coins = gems = 0;
	}

	public GenericReward(int _coins, int _gems) {
		coins = _coins;
		gems = _gems;
		item = null;
	}

	public void ParseFromJSON( object data ) {

		JsonObject json = data as JsonObject;
		
		coins = json.ParseInt("coins", 0);
		gems = json.ParseInt("gems", 0);
		item = null;
	}

	public void FromCSV(CSVImporter importer) {
		// CSV import leaves item as it was.
		coins = importer.TryGetInt("coins");
		gems = importer.TryGetInt("gems");
	}
}
