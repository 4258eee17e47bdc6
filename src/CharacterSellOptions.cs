/*
 * Runs the sell-options subpanel for the row stored in the UI context under Market/Sell/Character.
 * It clamps the asking price into the configured range, lets the player pick a promotion from
 * checkboxes matched by index to the promotion list, and confirms in two steps. After the
 * confirmation dialog, the promotion price is paid through BeginPurchase and the sell command is
 * sent. The response then moves the boxer from the owned list into sales before the panel steps
 * back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSellOptions : MonoBehaviour
{
	private CharacterOnSale currentSelection;

	private CharacterSaleOptions currentOptions;

	public UILabel boxerName;

	public IntegerGauge coinsGauge;

	public GameObject promoGroup;

	private bool started;

	public CharacterSaleOptions options => currentOptions;

	public void Awake()
	{
		// Created in Awake so that options exists before Start and before any refresh.
		currentOptions = new CharacterSaleOptions();
	}

	public void Start()
	{
		started = true;
		RefreshDialog();
	}

	public void RefreshContents()
	{
		if (started)
		{
			RefreshDialog();
		}
	}

	private void RefreshDialog()
	{
		currentSelection = (UIManager.Context.GetObject("Market/Sell/Character") as CharacterOnSale);
		coinsGauge.MinValue = Singleton<GameDatabase>.Instance.Configuration.sellMinCoins;
		coinsGauge.MaxValue = Singleton<GameDatabase>.Instance.Configuration.sellMaxCoins;
		currentOptions.Copy(currentSelection.options);
		// Stored coins are clamped into the gauge range. For example, with limits 100 and 1000, a
		// stored 50 starts the gauge at 100 and a stored 1500 starts it at 1000.
		if (currentOptions.coins < coinsGauge.MinValue)
		{
			currentOptions.coins = coinsGauge.MinValue;
		}
		else if (currentOptions.coins > coinsGauge.MaxValue)
		{
			currentOptions.coins = coinsGauge.MaxValue;
		}
		UITools.SetFormattedText(boxerName, "{0} \"{1}\"", currentSelection.character.Name, currentSelection.character.Alias);
		if (currentOptions != null)
		{
			coinsGauge.StartValue = currentOptions.coins;
		}
		ConfigurePromotions();
	}

	private void ConfigurePromotions()
	{
		SellPromotionList promotions = Singleton<GameDatabase>.Instance.Promotions;
		int childCount = promoGroup.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			// Child i of promoGroup shows promotions[i], so the promotion list needs at least as
			// many entries as promoGroup has children.
			SellPromotion sellPromotion = promotions[i];
			Transform child = promoGroup.transform.GetChild(i);
			// The price widget is filled only for promotions that cost something.
			if (sellPromotion.price.NotZero)
			{
				UITools.FillSinglePrice(child.gameObject, sellPromotion.price.coins, sellPromotion.price.gems);
			}
			UITools.SetLocalizedText(child, "txt_promo", sellPromotion.id, 0);
			UICheckbox checkbox = child.GetComponentInChildren<UICheckbox>();
			if (currentOptions.promotion != null && currentOptions.promotion == sellPromotion)
			{
				checkbox.isChecked = true;
			}
		}
	}

	private SellPromotion CurrentPromotion()
	{
		int i = 0;
		for (int childCount = promoGroup.transform.childCount; i < childCount; i++)
		{
			UICheckbox checkbox = promoGroup.transform.GetChild(i).GetComponentInChildren<UICheckbox>();
			// The first checked box wins. With none checked, an error is logged and the last
			// promotion is used.
			if (checkbox.isChecked)
			{
				return Singleton<GameDatabase>.Instance.Promotions[i];
			}
		}
		DbgUtil.Error("Promition not found");
		return Singleton<GameDatabase>.Instance.Promotions[Singleton<GameDatabase>.Instance.Promotions.Count - 1];
	}

	private void OnConfirm(GameObject btnConfirm)
	{
		SellPromotion sellPromotion = CurrentPromotion();
		currentOptions.coins = coinsGauge.Value;
		currentOptions.gems = 0;
		currentOptions.promotion = sellPromotion;
		UIManager.ShowDialogMessage(TextManager.GetFormattedText("TXT_character_sell_confirm", currentSelection.character.Name), base.gameObject, "OnConfirmDialogOK");
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "MARKET_SELL", "Confirm", currentSelection.category);
	}

	private void OnConfirmDialogOK(GameObject confirmButton)
	{
		SellPromotion sellPromotion = CurrentPromotion();
		// The promotion is read again from the checkboxes here, and its price is charged before
		// OnSellCharacter runs.
		GameActivities.BeginPurchase(sellPromotion.price, OnSellCharacter);
	}

	private void OnSellCharacter()
	{
		CharacterSellCommand characterSellCommand = new CharacterSellCommand(currentSelection, currentOptions);
		// The cost arguments are taken from GameActivities.LastPrice, not from the promotion
		// directly.
		characterSellCommand.SetArg("cost.coins", GameActivities.LastPrice.coins);
		characterSellCommand.SetArg("cost.gems", GameActivities.LastPrice.gems);
		characterSellCommand.OnComplete += HandleSellCommandOnComplete;
		characterSellCommand.Send();
	}

	private System.Collections.IEnumerator PutCharacterOnSale(Dictionary<string, object> response)
	{
		// Waits until the end of the frame before applying the server response to the listing and
		// to the character lists.
		yield return new WaitForEndOfFrame();
		currentSelection.ParseFromJSON(response);
		Singleton<CharacterManager>.Instance.Characters.RemoveCharacter(currentSelection.character);
		Singleton<CharacterManager>.Instance.AddToSales(currentSelection);
		if (currentSelection.options.promotion != null)
		{
			GameActivities.ApplyPriceCost("Market", currentSelection.options.promotion.id);
		}
		Analytics.SendDesignEvent(Analytics.EventArea.GP, currentOptions.coins, "MARKET_SELL", "Sell", currentSelection.category);
		Analytics.SendValueEvent(Analytics.EventArea.GP, "MARKET_SELL", "Promo", currentOptions.promotion.id);
		Analytics.Sink("energy", currentSelection.character.energy.value, "Market", currentSelection.character.Weight);
		Singleton<PlayerData>.Instance.Stats.IncrementCharacterSell();
		Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_ON_SALE);
		// Steps the UI back once after the listing has been applied.
		UIManager.Instance.Back(1);
	}

	private void HandleSellCommandOnComplete(AsyncCommand command)
	{
		CharacterSellCommand characterSellCommand = command as CharacterSellCommand;
		StartCoroutine(PutCharacterOnSale(characterSellCommand.GetJsonObject()));
	}

	private void UpdatePromotionPrices(Dictionary<string, object> jsonData)
	{
		if (jsonData.ContainsKey("promo_prices"))
		{
			// Replaces the promotion prices from a promo_prices entry and redraws the promotion
			// rows.
			Singleton<GameDatabase>.Instance.Promotions.ParseFromJSON(jsonData["promo_prices"]);
			ConfigurePromotions();
		}
	}
}
