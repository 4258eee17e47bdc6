/*
 * One shop pack read from a CSV row: id, icon, quantity, currency type and price, per-store SKU
 * ids, and a discount that the catalog fills in later. Coin packs keep an integer coin price.
 * Other packs read a decimal price, store it in hundredths and build a dollar label from it.
 */
using System.Collections.Generic;
using System;


//--------------------------------------------------------------------------------
public class CreditsSKU : CSVImport {
	public string id;
	public string icon;
	public int quantity;
	public int value;
	public VirtualCurrency.Type type;
	public string localizedPrice;
	public int discount;
	public bool showDiscount;
	public Dictionary<string, string> storesSku;

	bool isValid;

	//--------------------------------------------------------------------------------
	public void FromCSV(CSVImporter importer)
	{
		id = importer.GetString("id");
		icon = importer.GetString("icon");
		quantity = importer.GetInt("quantity", 0);
        storesSku = importer.GetDictionary<String>("store", CsvFunc.ParseString);
        type = VirtualCurrency.GetCurrencyType(importer.GetString("type"));
		if (type == VirtualCurrency.Type.Coins) {
			value = importer.GetInt("value", 0);
			localizedPrice = value.ToString();
		}
		else {
			// The cast truncates toward zero; a CSV value of 2.5 gives value 250 and label "$2.5".
			float val = importer.TryGetFloat("value");
			value = (int)(val * 100);
			localizedPrice = "$" + val.ToString();
		}
		showDiscount = importer.GetBool("show_discount");
		// Starts at zero; CreditsSKUCatalog.SetDiscount fills it in once prices are known.
		discount = 0;
		isValid = true;
	}

	public string credits_icon {
		get { return VirtualCurrency.GetIcon(type); }
	}

	public string credits_type {
		get { return VirtualCurrency.GetTypeName(type); }
	}

	public bool isFree {
		// A pack with zero quantity counts as free, whatever its value.
		get { return quantity == 0; }
	}

	public bool valid {
		get { return isValid; }
		set { isValid = value; }
	}
}
