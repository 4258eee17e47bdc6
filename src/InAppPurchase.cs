using OnePF;

public enum InAppPurchaseResult
{
	IAP_CANCELLED,
	IAP_NOT_AVAILABLE
}

/// <summary>
/// The shop screen that asked for a purchase: told of the failure.
/// </summary>
public interface PurchaseProductDelegate
{
	void OnPurchaseFailed(SkuDetails skuDetails, InAppPurchaseResult result);
}

public static class InAppPurchaseUtils
{
	public static void ShowErrorDialog(InAppPurchaseResult result)
	{
		UIManager.ShowLocalizedAlert(result == InAppPurchaseResult.IAP_NOT_AVAILABLE ? "TXT_billing_notavail" : "TXT_billing_error");
	}
}

/// <summary>
/// The app-store billing. The store's product details fill Inventory once billing is set up; this
/// build has no store service (only the billing data types), so billing stays disabled and every
/// purchase fails as not available: nothing is ever granted without a paid purchase.
/// </summary>
public class InAppPurchase : Singleton<InAppPurchase>
{
	public bool isBillingEnabled;
	public bool isInitFailed;
	public bool isQueryFailed;
	public OnePF.Inventory Inventory;

	public InAppPurchase()
	{
		// No billing service answers the set-up.
		isInitFailed = true;
	}

	/// <summary>
	/// from: the screen that opened the shop (kept for the purchase's analytics).
	/// </summary>
	public void Purchase(string sku, string from, PurchaseProductDelegate callback)
	{
		callback.OnPurchaseFailed(Inventory != null ? Inventory.GetSkuDetails(sku) : null, InAppPurchaseResult.IAP_NOT_AVAILABLE);
	}
}
