using System.Collections.Generic;

/// <summary>
/// Special offers from the CSV descriptor (columns id, icon); the items they sell are the shop
/// items flagged for_offer.
/// </summary>
public class OffersCatalog
{
	public List<BaseItemWithIcon> offers = new List<BaseItemWithIcon>();

	public void LoadDescriptor(string data)
	{
		offers = new CSVImporter(data, true, true).Parse<BaseItemWithIcon>();
	}
}

/// <summary>
/// Decides whether the offer ad may be shown to this player.
/// </summary>
public class Offers
{
	/// <summary>
	/// True while some offer has not been bought yet and the shop holds items for offers. precache
	/// tells that the check only prepares the ad.
	/// </summary>
	public bool CheckEligibleForOffers(bool precache)
	{
		PlayerData player = Singleton<PlayerData>.Instance;
		GameDatabase db = Singleton<GameDatabase>.Instance;
		return player != null && db.ShopDB.GetItemsForOffers().Count > 0
			&& db.Offers.offers.Exists(offer => !player.HasBougthOffer(offer.id));
	}
}
