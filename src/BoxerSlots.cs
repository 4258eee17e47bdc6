/// <summary>
/// Loads the gym slot configuration from CSV text, one SlotConfig per row with locked, coins and
/// gems columns. numSlots is the row count, and numFreeSlots counts rows whose coins and gems are
/// both zero, which IsFree checks.
/// </summary>
public class BoxerSlots
{
	public int numSlots;
	public int numFreeSlots;
	public SlotConfig[] slotParams;

	public BoxerSlots()
	{
	}

	public void LoadDescriptor(string data)
	{
		CSVImporter csv = new CSVImporter(data, true, true);
		numSlots = 0;
		numFreeSlots = 0;
		System.Collections.Generic.List<SlotConfig> slots = new System.Collections.Generic.List<SlotConfig>(5);
		while (csv.MoveNext())
		{
			SlotConfig config = new SlotConfig();
			config.locked = csv.GetBool("locked");
			config.coins = csv.GetInt("coins");
			config.gems = csv.GetInt("gems");
			slots.Add(config);
			if (config.IsFree)
				numFreeSlots++;
		}
		numSlots = slots.Count;
		slotParams = slots.ToArray();
	}

	public class SlotConfig 
	{
		public bool locked;
		public int coins;
		public int gems;

		public SlotConfig()
		{
		}

		public bool IsFree { get { return coins == 0 && gems == 0; } }
	}
}
