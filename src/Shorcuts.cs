using System;
using UnityEngine;

/// <summary>
/// Static routes to the main menu's dialogs and shops. The object tagged MainMenu is looked up and
/// cached, and each call fetches the component that does the work from it, so those components must
/// sit on that object. The quick dialog getters look up by path through UIManager instead.
/// </summary>
public class Shorcuts
{
	private static GameObject shortcutObject;
	
	private static GameObject GetShortcutDelegate()
	{
		// Unity's overloaded null check is also true for a destroyed object, so the lookup runs
		// again after the cached object is gone.
		if(shortcutObject == null)
		{
			shortcutObject = GameObject.FindGameObjectWithTag("MainMenu");
		}
		return shortcutObject;
	}
	
	public static void ShowNotEnoughEnergy()
	{
		GetShortcutDelegate().GetComponent<NotEnoughEnergy>().ShowNotEnoughEnergy();
	}

	public static void ShowTrainHint(string message, Action onCancel = null)
	{
		GetShortcutDelegate().GetComponent<TrainingShortcut>().Show(message, onCancel);
	}

	public static void ShowShopHint(string message, bool categoryLink, string filter = null, Action onShortOKCallback = null)
	{
		GetShortcutDelegate().GetComponent<ShopShortcut>().ShowShortcutRequest(message, categoryLink, filter, onShortOKCallback);		
	}

	public static void GoToTrainingBoost()
	{
		GetShortcutDelegate().GetComponent<ShopShortcut>().OnGoToBoosts();
	}

	public static void GoToShopCategories(string filter = null)
	{
		GetShortcutDelegate().GetComponent<ShopShortcut>().OnGoToCategory(filter);
	}

	public static void GoToEnergyShop()
	{
		GetShortcutDelegate().GetComponent<NotEnoughEnergy>().ShowEnergyShop();
	}

	public static void GoToCreditsShop(string currency)
	{
		GetShortcutDelegate().GetComponent<NotEnoughCredits>().ShowCreditsShop(currency);
	}

	public static void ShowBucksConversion()
	{
		GetShortcutDelegate().GetComponent<NotEnoughCredits>().ShowConversionDialog();
	}

	public static void ShowNotEnoughBucks(int bucks)
	{
		GetShortcutDelegate().GetComponent<NotEnoughCredits>().ShowNotEnoughBucks(bucks);
	}
	
	public static GameObject GetQuickSkipDialog()
	{
		return UIManager.Find("dialogs/QuickSkipDialog");
	}

	public static GameObject GetQuickActionDialog()
	{
		return UIManager.Find("dialogs/QuickActionDialog");
	}
}
