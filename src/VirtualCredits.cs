/*
 * Holds a player's coin and gem balances, with affordability checks and methods to spend and add.
 * A spend goes through only when the balance covers it and is otherwise a no-op, so callers check
 * with the HasEnough methods first.
 */
using UnityEngine;

//--------------------------------------------------------------------------------
public class VirtualCredits {
	int _coins;
	int _gems;

	/// <summary>
	/// The defaults of 100 coins and 2 gems apply only when no values are passed.
	/// </summary>
	public VirtualCredits(int startCoins = 100, int startGems = 2)
	{
		_gems = startGems;
		_coins = startCoins;
	}

	#region MISC scripting interface
	public void ParseFromJSON(object data)
	{
		BC_Json.JsonObject json = data as BC_Json.JsonObject;
		if (json != null) {
			// Keys missing from the JSON read as 0 rather than keeping the old balance. A null or
			// non-object argument leaves both balances unchanged.
			_coins = json.ParseInt(VirtualCurrency.COINS, 0);
			_gems = json.ParseInt(VirtualCurrency.GEMS, 0);
		}
		// The balance is registered with AdsManager even when no JSON object was given.
		AdsManager.RegisterCurrency(this);
	}
	#endregion

	#region commons
	public int Coins { get { return _coins; } }
	public int Gems { get { return _gems; } }
	#endregion

	//--------------------------------------------------------------------------------
	public void Initialize(int coins, int gems)
	{
		_coins = coins;
		_gems = gems;
	}

	public bool HasEnoughCoins(int count)
	{
		return _coins >= count;
	}

	public bool HasEnoughGems(int count)
	{
		return _gems >= count;
	}

	public bool HasEnough(int coins, int gems)
	{
		return (_coins >= coins) && (_gems >= gems);
	}

	public bool HasEnough(VirtualCurrency.Credits credits)
	{
		return (credits.coins <= _coins) && (credits.gems <= _gems);
	}

	public int GetTotalCoins()
	{
		// Gems are converted at the current VirtualCurrency ratio; for example, 50 coins and 2
		// gems at 100 make 250.
		return VirtualCurrency.ComputeTotalCoins(_coins, _gems);
	}

	//--------------------------------------------------------------------------------
	public void ConsumeCoins(int amount)
	{
		// A shortfall is ignored, and the balance stays as it was.
		if (_coins >= amount)
			_coins -= amount;
	}

	public void ConsumeGems(int amount)
	{
		if (_gems >= amount)
			_gems -= amount;
	}

	//--------------------------------------------------------------------------------
	public void GainCoins(int amount)
	{
		// Nothing checks the sign or bounds of amount; a negative amount lowers the balance.
		_coins += amount;
	}

	public void GainGems(int amount)
	{
		_gems += amount;
	}

	public void GainCredits(VirtualCurrency.Credits credits)
	{
		GainCoins(credits.coins);
		GainGems(credits.gems);
	}
}
