// Stands in for the OpenIAB billing plug-in's data types (OnePF): the store inventory, product
// details and purchases. Offline no store answers: an inventory holds nothing.
using System.Collections.Generic;

namespace OnePF
{
	public class SkuDetails
	{
		public string ProductId;
		public string Price;
		public string CurrencyCode;
		/// <summary>Price in cents.</summary>
		public int PriceValue;
	}

	public class Purchase
	{
		public string Sku;
		public string OrderId;
		public string Receipt;
		public string Token;
		public string DeveloperPayload;
		public long PurchaseTime;
	}

	public class Inventory
	{
		public bool HasDetails(string sku) { return false; }
		public SkuDetails GetSkuDetails(string sku) { return null; }
		public List<SkuDetails> GetAllAvailableSkus() { return new List<SkuDetails>(); }
	}
}
