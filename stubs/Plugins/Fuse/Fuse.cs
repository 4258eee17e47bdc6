// Stands in for the Fuse ads SDK (FuseSDK, a MonoBehaviour on the prefab the game instantiates, and
// FuseMisc): no session starts offline and no ad is available; a preload answers "none available" on
// the next frame.
using System;
using System.Collections.Generic;
using FuseMisc;
using UnityEngine;

namespace FuseMisc
{
	public static class Constants
	{
		public const string RewardedAdOptionKey_ShowPreRoll = "FuseRewardedAdOptionKey_ShowPreRoll";
		public const string RewardedAdOptionKey_ShowPostRoll = "FuseRewardedAdOptionKey_ShowPostRoll";
	}

	public enum FuseError { error_NONE }
	public enum IAPState { PURCHASED }

	public class Product
	{
		public string ProductId;
		public string PriceLocale;
		public float Price;
	}

	public class RewardedInfo { }
}

public class FuseSDK : MonoBehaviour
{
	public bool registerForPushNotifications;

	public static event Action SessionStartReceived, AdWillClose, AdFailedToDisplay;
	public static event Action<FuseError> SessionLoginError;
	public static event Action<bool, FuseError> AdAvailabilityResponse;
	public static event Action<int, int> AdDidShow;
	public static event Action<RewardedInfo> RewardedAdCompletedWithObject;

	public static bool IsAdAvailableForZoneID(string zoneId) { return false; }

	public static void PreloadAdForZoneID(string zoneId)
	{
		PluginRunner.Later(() => { if (AdAvailabilityResponse != null) AdAvailabilityResponse(false, FuseError.error_NONE); });
	}

	public static void ShowAdForZoneID(string zoneId, Dictionary<string, string> options) { }
	public static void SetRewardedVideoUserID(string userId) { }
	public static void RegisterLevel(int level) { }
	public static void RegisterCurrency(int type, int balance) { }
	public static void RegisterIOSInAppPurchaseList(Product[] products) { }
	public static void RegisterIOSInAppPurchase(string productId, string transactionId, byte[] transactionReceiptBuffer, IAPState transactionState) { }
	public static void RegisterAndroidInAppPurchase(IAPState purchaseState, string purchaseToken, string productId, string orderId, long purchaseTime, string developerPayload, double price, string currency) { }
}
