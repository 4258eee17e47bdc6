/// <summary>
/// Holds one gym slot's entry for the boxer list: the boxer shown, or null for an empty or locked
/// slot, its slot index, UI flags for selection, arrows and injury, and the unlock price. SetEmpty
/// clears the boxer and UI flags but keeps the lock state and price.
/// </summary>
public class BoxerData
{
	public Character character;
	public int slotNumber;
	public bool statsPressed;
	public bool current;
	public bool showEquipArrow;
	public bool showTrainArrow;
	public bool slotLocked;
	public bool nextToUnlock;
	public bool injured;
	public VirtualCurrency.Credits unlockPrice;

	public BoxerData()
	{
	}

	public BoxerData(Character data, int slot)
	{
		character = data;
		slotNumber = slot;
		statsPressed = false;
		showEquipArrow = false;
		showTrainArrow = false;
		slotLocked = false;
		nextToUnlock = false;
		current = false;
		injured = false;
		unlockPrice = VirtualCurrency.Zero;
	}

	public BoxerData(int slot, bool locked, int coins, int gems)
	{
		character = null;
		slotNumber = slot;
		statsPressed = false;
		showEquipArrow = false;
		showTrainArrow = false;
		current = false;
		nextToUnlock = false;
		injured = false;
		slotLocked = locked;
		unlockPrice.coins = coins;
		unlockPrice.gems = gems;
	}

	public void SetEmpty()
	{
		character = null;
		current = false;
		showEquipArrow = false;
		showTrainArrow = false;
		statsPressed = false;
	}
}
