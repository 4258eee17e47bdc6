/*
 * Defines the two currencies, coins and gems, with their key names, icons and text ids, a Credits
 * pair of amounts, and conversions between gems and coins. The conversion ratio is a static value,
 * 100 until SetConversionRatio replaces it. Every conversion after that call uses the new ratio.
 */
using System;
using System.Collections.Generic;

using BC_Json;

//--------------------------------------------------------------------------------
public class VirtualCurrency {
	public const string COINS = "coins";
	public const string GEMS = "gems";

	public const string COINS_ICON = "ico_coins";
	public const string GEMS_ICON = "ico_dollars";

	public const string TXT_COINS = "TXT_coins";
	public const string TXT_GEMS = "TXT_gems";

	public const string PriceFMT = "Price: C:{0} G:{1}";

	/// <summary>
	/// Credits is a struct, so readers get a copy and Zero itself cannot be changed.
	/// </summary>
	static public readonly Credits Zero = new Credits(0, 0);
	private static int GEMS_COINS_CONVERSION = 100;

	//--------------------------------------------------------------------------------
	public enum Type {
		Coins,
		Gems,
	}

	//--------------------------------------------------------------------------------
	public struct Credits : JsonParsable, CSVImport {
		public int coins;
		public int gems;

		//--------------------------------------------------------------------------------
		public Credits(int _coins, int _gems)
		{
			coins = _coins;
			gems = _gems;
		}

		#region misc scripting
		public void Init(Dictionary<string, int> dict)
		{
			int val = 0;
			// A key missing from the dictionary gives 0.
			coins = dict.TryGetValue(COINS, out val) ? val : 0;
			gems = dict.TryGetValue(GEMS, out val) ? val : 0;
		}

		public void Set(int c, int g)
		{
			coins = c;
			gems = g;
		}

		public bool IsZero {
			get {return coins == 0 && gems == 0;}
		}

		public bool NotZero {
            // Only positive amounts count here, so a pair such as (-5, 0) is neither IsZero nor
            // NotZero.
            get {return coins > 0 || gems > 0;}
        }
		#endregion

		#region json operations
		public void FromCSV(CSVImporter importer)
		{
			coins = importer.GetInt(COINS, 0);
			gems = importer.GetInt(GEMS, 0);
		}

		public void ParseFromJSON(object data)
		{
			JsonObject json = data as JsonObject;

			coins = json.ParseInt(COINS, 0);
			gems = json.ParseInt(GEMS, 0);
		}
		#endregion

		public void Log()
		{

		}
	}

	public static string GetTypeName(Type type)
	{
		// Any value other than Coins maps to the gem entry; the two lookups below do the same.
		return type == Type.Coins ? COINS : GEMS;
	}

	public static string GetIcon(Type type)
	{
		return type == Type.Coins ? COINS_ICON : GEMS_ICON;
	}

	public static string GetTextID(Type type)
	{
		return type == Type.Coins ? TXT_COINS : TXT_GEMS;
	}

	public static bool IsCurrency(string currencyName)
	{
		return (currencyName == COINS) || (currencyName == GEMS);
	}

	public static int ComputeTotalCoins(Credits credits)
	{
		return credits.coins + credits.gems * GEMS_COINS_CONVERSION;
	}

	public static int ComputeTotalCoins(int coins, int gems)
	{
		return coins + gems * GEMS_COINS_CONVERSION;
	}

	public static int ConvertToCoins(int gems)
	{
		return gems * GEMS_COINS_CONVERSION;
	}

	public static int ConvertCoinsToGems(int coins)
	{
		// Rounds up: at a ratio of 100, 250 coins need 3 gems and 200 coins need exactly 2.
		return (coins + GEMS_COINS_CONVERSION - 1) / GEMS_COINS_CONVERSION;
	}

	public static Type GetCurrencyType(string type)
	{
		if (type == COINS) {
			return Type.Coins;
		}
		else if (type == GEMS) {
			return Type.Gems;
		}

		// An unknown name is logged and treated as coins, so a CSV row with a bad type becomes a
		// coin pack.
		DbgUtil.Error("INVALID CURRECY " + type);
		return Type.Coins;
	}

	public static void SetConversionRatio(int coinsBucksRatio)
	{
		GEMS_COINS_CONVERSION = coinsBucksRatio;
	}

	/// <summary>
	/// Expects "coins:gems", so "50:2" gives 50 coins and 2 gems. int.Parse throws on a non-number,
	/// and input without a colon has no second part to read.
	/// </summary>
	public static Credits ParseCredits(string s)
	{
		Credits data;
		string[] coinsGems = s.Split(':');
		data.coins = int.Parse(coinsGems[0]);
		data.gems = int.Parse(coinsGems[1]);
		return data;
	}
}
