/*
 * Drives the market sell screen. It lists the player's sale listings together with owned boxers
 * and shows the centered one on a 3D stage. A tapped row leads to listing the boxer, collecting a
 * finished sale, or taking an unsold boxer back. Server commands report back through the Handle
 * callbacks, which update the manager, the list and analytics. lastItem carries the tapped row
 * across these asynchronous steps and is cleared after a successful put back or sale collection.
 * On close, the centered boxer's id is saved in the UI context and used to restore the selection
 * on the next open.
 */
using System;
using UnityEngine;

public class CharacterSell : MonoBehaviour
{
	public string cameraName = "CameraMarket";

	public GameObject stage;

	public GameObject scrollView;

	public GameObject sellOptionsView;

	public GameObject no_boxers;

	private ListView listView;

	private ArrayListAdapter<CharacterOnSale> listAdapter;

	private bool started;

	private CharacterOnSale lastItem;

	private void OnChangePanel()
	{
		lastItem = null;
	}

	private void OnClosing()
	{
		GetComponentInChildren<UIBoxerTexture>().Release();
		stage.GetComponent<Character3DSelection>().ResetRenderStage();
		// Stores the centered row's character id so RefreshPageContents can recenter on it next
		// time. A null value means the list starts at the first row.
		if (listView.centeredItem >= 0)
		{
			CharacterOnSale characterOnSale = listAdapter[listView.centeredItem];
			UIManager.Context.SetString("Market/Sell/Selection", characterOnSale.characterId);
		}
		else
		{
			UIManager.Context.SetString("Market/Sell/Selection", null);
		}
		// The adapter is emptied on close because each refresh appends all rows again.
		listAdapter.Clear();
		listAdapter.NotifyDataInvalidated();
	}

	private void Start()
	{
		listAdapter = new ArrayListAdapter<CharacterOnSale>(16);
		listView = GetComponent<ListView>();
		listView.adapter = listAdapter;
		listView.autoCenter = true;
		listView.onCentered = OnSelectionChanged;
		listView.SetScrollView(scrollView);
		// Once started is set, later RefreshContents calls rebuild the page, but only after Start
		// has wired up the list view.
		started = true;
		RefreshPageContents();
	}

	private void RefreshContents()
	{
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "MARKET_SELL", "View");
		if (started)
		{
			RefreshPageContents();
		}
	}

	private bool CheckCanSellBoxers()
	{
		CharacterList characters = Singleton<CharacterManager>.Instance.Characters;
		CharacterSales sales = Singleton<CharacterManager>.Instance.Sales;
		// Selling is offered while more than one boxer is owned or any listing exists. For
		// example, one owned boxer and no listings shows the no-boxers message.
		if (characters.Count > 1 || sales.Count > 0)
		{
			no_boxers.SetActive(false);
			return true;
		}
		no_boxers.SetActive(true);
		no_boxers.GetComponentInChildren<TextBaloon>().SetLocalizedText("TXT_sell_noboxers");
		return false;
	}

	private void RefreshPageContents()
	{
		stage.GetComponent<Character3DSelection>().InitRenderStage(cameraName, true);
		GetComponentInChildren<UIBoxerTexture>().Init(stage.GetComponent<Character3DSelection>().mainCamera);
		Character character = CharacterManager.CurrentCharacter();
		CharacterList characters = Singleton<CharacterManager>.Instance.Characters;
		CharacterSales sales = Singleton<CharacterManager>.Instance.Sales;
		listAdapter.Add(sales.List);
		int i = 0;
		for (int count = characters.Count; i < count; i++)
		{
			// The second argument flags the boxer that is the current character.
			CharacterOnSale characterOnSale = new CharacterOnSale(characters.Get(i), characters.Get(i) == character);
			listAdapter.Add(characterOnSale);
		}
		listAdapter.Sort(CharacterSort);
		listAdapter.NotifyDataChanged(true);
		string lastSaleId = UIManager.Context.GetString("Market/Sell/Selection");
		int selectedIndex = 0;
		if (lastSaleId != null)
		{
			// Falls back to the first row when the saved id is no longer in the list.
			selectedIndex = listAdapter.FindIndex((CharacterOnSale onSale) => lastSaleId == onSale.characterId);
			if (selectedIndex < 0)
			{
				selectedIndex = 0;
			}
		}
		listView.Recenter(selectedIndex, true);
		if (CheckCanSellBoxers())
		{
			SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_SELLWORLD, false);
		}
	}

	/// <summary>
	/// Orders rows by descending SortValue, so sort values 3 and 1 put the 3 first. On a tie, rows
	/// are ordered by earlier end date when s1 is on sale, and otherwise by earlier creation date.
	/// </summary>
	private static int CharacterSort(CharacterOnSale s1, CharacterOnSale s2)
	{
		int sort1 = s1.SortValue();
		int sort2 = s2.SortValue();
		if (sort1 == sort2)
		{
			if (s1.IsOnSale)
			{
				return DateTime.Compare(s1.endDate, s2.endDate);
			}
			return DateTime.Compare(s1.character.created, s2.character.created);
		}
		if (sort1 > sort2)
		{
			return -1;
		}
		return 1;
	}

	private void OnSelectionChanged()
	{
		int centeredItem = listView.centeredItem;
		if (centeredItem < 0 || centeredItem >= listAdapter.Count)
		{
			stage.GetComponent<Character3DSelection>().HideCharacter(true);
			return;
		}
		CharacterOnSale characterOnSale = listAdapter[centeredItem];
		stage.GetComponent<Character3DSelection>().ChangeCharacter(characterOnSale.character);
	}

	private void OnItemSell(GameObject saleItem)
	{
		CharacterOnSale item = saleItem.GetComponent<CharacterSaleItem>().item;
		lastItem = item;
		// A row that is not listed opens the sell options panel with the row stored in the
		// context. A sold row collects the proceeds. A listed but inactive row tries to bring the
		// boxer back, and an active listing does nothing.
		if (!item.IsOnSale)
		{
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "MARKET_SELL", "Choose", item.category);
			UIManager.Context.SetObject("Market/Sell/Character", item);
			UIManager.ShowView(sellOptionsView, UIManager.OpenMode.SubPanel, null);
		}
		else if (item.IsSold)
		{
			CharacterSellCompleteTransaction characterSellCompleteTransaction = new CharacterSellCompleteTransaction(item);
			characterSellCompleteTransaction.OnComplete += HandleSellCompleteOnComplete;
			characterSellCompleteTransaction.Send();
		}
		else if (!item.IsActive)
		{
			TryRedeemItem();
		}
	}

	private void TryRedeemItem()
	{
		int gymSlotCount = Singleton<PlayerData>.Instance.GymSlotCount;
		int numSlots = Singleton<GameDatabase>.Instance.BoxerSlotsConfig.numSlots;
		// A free gym slot allows the put back. Otherwise, if fewer slots are owned than the
		// configured maximum, a hint offers to buy one; if not, bringing the boxer back is
		// refused.
		if (Singleton<CharacterManager>.Instance.Characters.Count < gymSlotCount)
		{
			CharacterPutBack characterPutBack = new CharacterPutBack(lastItem);
			characterPutBack.OnComplete += HandleButBackToGymOnComplete;
			characterPutBack.OnFailure += HandleButBackToGymFailed;
			characterPutBack.Send();
		}
		else if (gymSlotCount < numSlots)
		{
			UIManager.ShowActionDialog(TextManager.GetText("HINT_BUY_SLOT"), TextManager.GetText("TXT_goto_boxers"), this, "OnGotoBoxerAction", null);
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "HINT", "BuySlot", "View");
		}
		else
		{
			UIManager.ShowLocalizedAlert("TXT_nobringback", null, "OnDialogClosed");
		}
	}

	private void OnGotoBoxerAction(GameObject dlg)
	{
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "HINT", "BuySlot", "Use");
		UIManager.Instance.GetMenuBar().ActivateTab("tab_boxers");
		UIManager.Context.SetBool("BoxerSelFreeSlotMode", true);
	}

	private void HandleButBackToGymOnComplete(AsyncCommand command)
	{
		Singleton<CharacterManager>.Instance.BackToGym(lastItem);
		lastItem.Reset();
		listAdapter.Sort(CharacterSort);
		listAdapter.NotifyDataChanged(true);
		listView.Recenter(-1, true);
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "MARKET_SELL", "GetBack", lastItem.category);
		Analytics.Source("energy", lastItem.character.energy.value, "Market", lastItem.character.Weight);
		lastItem = null;
	}

	private void HandleButBackToGymFailed(AsyncCommand command)
	{
		// Status 2004 means the listing has been sold, so the row is marked sold and a later tap
		// collects the sale instead.
		if (command.Status == 2004)
		{
			lastItem.IsSold = true;
			listAdapter.NotifyDataChanged(true);
			string message = $"PUT BACK FAILED. Boxer {lastItem.characterId} User {Singleton<PlayerData>.Instance.Player.userID} was sold";
			Debug.LogWarning(message);
			UIManager.ShowLocalizedAlert("TXT_error_mktplace_not_avail", null, "OnDialogClosed");
		}
		else
		{
			DbgUtil.Error("Invalid sell command error: " + command.Status);
			GameManager.Instance.ShowServerErrorDialog();
		}
	}

	private void HandleSellCompleteOnComplete(AsyncCommand command)
	{
		// The index is taken first because both the gain animation and the delayed removal start
		// from the row at this position.
		int index = listAdapter.IndexOf(lastItem);
		Singleton<CharacterManager>.Instance.Sold(lastItem);
		GameActivities.ApplyCreditsGains(lastItem.options.coins, lastItem.options.gems, "Market", lastItem.category);
		GameActivities.PlayGainAnimation(lastItem.options.coins, lastItem.options.gems, listView.GetObject(index).transform, "price");
		Analytics.SendDesignEvent(Analytics.EventArea.GP, lastItem.options.coins, "MARKET_SELL", "Redeem", lastItem.category);
		Singleton<PlayerData>.Instance.Stats.IncrementCharacterSold();
		Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_SOLD);
		StartCoroutine(WaitAndRemove(index));
		lastItem = null;
	}

	private System.Collections.IEnumerator WaitAndRemove(int itemIndex)
	{
		// The row object and item are captured before waiting. Removal then looks the item up
		// again instead of reusing itemIndex, because the adapter can change while it waits.
		GameObject obj = listView.GetObject(itemIndex);
		CharacterOnSale item = listAdapter[itemIndex];
		obj.GetComponent<CharacterSaleItem>().btnSell.SetActive(false);
		// Removal waits until no bonus animation is active, so the gain animation started from
		// this row can finish.
		while (BonusAnimations.Instance.HasActiveAnimations)
		{
			yield return null;
		}
		listAdapter.RemoveAt(listAdapter.IndexOf(item));
		CheckCanSellBoxers();
	}
}
