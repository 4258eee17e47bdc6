/*
 * Splits the shop's CSV descriptor into coin packs and bucks packs and looks packs up by id.
 * SetDiscount compares each paid pack's quantity per unit of value with that of the paid pack with
 * the smallest quantity. It stores the percentage gain in each pack's discount field. Both shop
 * controllers call it after their prices are set.
 */
using System;
using System.Collections.Generic;


//--------------------------------------------------------------------------------
public class CreditsSKUCatalog {
	private List<CreditsSKU> _bucks;
	private List<CreditsSKU> _coins;
	private string[] _skuIds;

	public CreditsSKUCatalog()
	{
		_bucks = new List<CreditsSKU>();
		_coins = new List<CreditsSKU>();
	}

	//--------------------------------------------------------------------------------
	public void LoadDescriptor(string data)
	{
		// Reloading replaces both lists rather than appending to them.
		_bucks.Clear();
		_coins.Clear();

		CSVImporter importer = new CSVImporter(data, true, true);
		CreditsSKU credSku;
		while (importer.ParseRow<CreditsSKU>(out credSku)) {
			if (credSku.type == VirtualCurrency.Type.Coins) {
				_coins.Add(credSku);
			}
			else {
				_bucks.Add(credSku);
			}
		}
	}

	//--------------------------------------------------------------------------------
	public static void SetDiscount(List<CreditsSKU> packs)
	{
		CreditsSKU smaller = null;

		// The reference pack is the paid pack with the smallest quantity; on a tie the earlier one
		// stays.
		foreach (CreditsSKU pack in packs) {
			if (pack.isFree) continue;

			if (smaller == null) {
				smaller = pack;
			}
			else {
				//find pack with smaller quantity, usually has the lower value
				if (pack.quantity < smaller.quantity)
					smaller = pack;
			}
		}

		foreach (CreditsSKU pack in packs) {
			// With no paid pack, or a reference value that is not positive, every discount is 0.
			if (pack.isFree || (smaller == null) || (smaller.value <= 0)) pack.discount = 0;
			else {
				if (pack.value == 0) {
					pack.discount = 0;
				}
				else {
					//value of the packlet not the discounted value
					int packlet_coins = 1000 * pack.quantity / pack.value;
					int smaller_coins = 1000 * smaller.quantity / smaller.value;
					pack.discount = 100 * packlet_coins / smaller_coins - 100;
				}
			}
		}
	}

	//--------------------------------------------------------------------------------
	public List<CreditsSKU> bucksPacks {
		get { return _bucks; }
	}

	public List<CreditsSKU> coinsPacks {
		get { return _coins; }
	}

	//--------------------------------------------------------------------------------
	public CreditsSKU GetBucksPack(string skuID)
	{
		// Find returns null when no pack has this id.
		return _bucks.Find(sku => sku.id == skuID);
	}

	//--------------------------------------------------------------------------------
	public CreditsSKU GetCoinsPack(string skuID)
	{
		return _coins.Find(sku => sku.id == skuID);
	}
}
