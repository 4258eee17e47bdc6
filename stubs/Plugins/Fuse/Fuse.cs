// Stands in for the Fuse ads SDK (FuseSDK, a MonoBehaviour on the prefab the game instantiates, and
// FuseMisc): the instantiated SDK starts its session on the next frame; every zone has an ad while
// none is showing (a preload answers "available" on the next frame), and a shown ad plays as watched
// on the next frames: AdDidShow, then the rewarded completion if a rewarded user id was set, then
// AdWillClose.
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

	static bool showing;
	static string rewardedUserId;

	void Awake() { PluginRunner.Later(() => { if (SessionStartReceived != null) SessionStartReceived(); }); }

	/// <summary>A reset ends the process's session: its listeners and its ad go.</summary>
	internal static void Reset()
	{
		SessionStartReceived = AdWillClose = AdFailedToDisplay = null;
		SessionLoginError = null;
		AdAvailabilityResponse = null;
		AdDidShow = null;
		RewardedAdCompletedWithObject = null;
		showing = false;
	}

	public static bool IsAdAvailableForZoneID(string zoneId) { return !showing; }

	public static void PreloadAdForZoneID(string zoneId)
	{
		PluginRunner.Later(() => { if (AdAvailabilityResponse != null) AdAvailabilityResponse(!showing, FuseError.error_NONE); });
	}

	public static void ShowAdForZoneID(string zoneId, Dictionary<string, string> options)
	{
		if (showing) return;
		showing = true;
		bool rewarded = rewardedUserId != null;
		rewardedUserId = null;
		PluginRunner.Later(() => {
			if (AdDidShow != null) AdDidShow(0, 0);
			PluginRunner.Later(() => {
				showing = false;
				if (rewarded && RewardedAdCompletedWithObject != null) RewardedAdCompletedWithObject(new RewardedInfo());
				if (AdWillClose != null) AdWillClose();
			});
		});
	}

	public static void SetRewardedVideoUserID(string userId) { rewardedUserId = userId; }
	public static void RegisterLevel(int level) { }
	public static void RegisterCurrency(int type, int balance) { }
	public static void RegisterIOSInAppPurchaseList(Product[] products) { }
	public static void RegisterIOSInAppPurchase(string productId, string transactionId, byte[] transactionReceiptBuffer, IAPState transactionState) { }
	public static void RegisterAndroidInAppPurchase(IAPState purchaseState, string purchaseToken, string productId, string orderId, long purchaseTime, string developerPayload, double price, string currency) { }
}
