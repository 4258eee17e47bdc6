// Stands in for the OpenIAB billing plug-in's data types (OnePF): the store inventory, product
// details and purchases. Offline no store answers: an inventory holds only what a test adds.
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
		readonly Dictionary<string, SkuDetails> skus = new Dictionary<string, SkuDetails>();

		public void AddSkuDetails(SkuDetails details) { skus[details.ProductId] = details; }
		public bool HasDetails(string sku) { return skus.ContainsKey(sku); }
		public SkuDetails GetSkuDetails(string sku) { SkuDetails d; skus.TryGetValue(sku, out d); return d; }
		public List<SkuDetails> GetAllAvailableSkus() { return new List<SkuDetails>(skus.Values); }
	}
}
