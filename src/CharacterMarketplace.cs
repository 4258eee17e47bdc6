/*
 * Runs the world marketplace screen, where boxers are listed in pages fetched from the server for
 * the selected category tab. Paging goes through a PagedListAdapter wrapping a CharacterShopQuery
 * whose "category" argument follows the tab; switching tabs clears the adapter and fetches the
 * first page again. A purchase runs in stages: OnMarketBuy checks slots and starts payment,
 * MakePurchase posts a BuyUserMadeCharacter command, and the success or failure handler reads the
 * item again from _lastSelection. On success the boxer joins the roster and a CHARACTER_BOUGTH
 * event is published.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterMarketplace : MonoBehaviour {

	public GameObject scrollView;
	public GameObject pageTitle;
	public GameObject detailsView;
	public TabBar tabs;
	public AudioClip boughtClip;

	GameObject no_boxers;

	/// <summary>
	/// The row last used for info or purchase. The buy command handlers read the purchased item
	/// from it after the server answers.
	/// </summary>
	private GameObject _lastSelection = null;
	private bool started = false;
	private ListView listView;
	private PagedListAdapter listAdapter;

	/// <summary>
	/// The adapter requests 20 entries per page and is given 3 as its page cache count.
	/// </summary>
	private int pageSize = 20;
	private int cachePages = 3;
	public int listItemCount = 8;
	
	// Use this for initialization
	void Start () {
		listView = GetComponent<ListView>();
		listView.SetScrollView(scrollView);
		listAdapter= new PagedListAdapter(new CharacterShopQuery(null), "characterList", pageSize, cachePages);
		listAdapter.onDataFetched = OnDateFetched;
		listAdapter.query.SetArg("category", tabs.selection);
		listView.adapter=listAdapter;

		tabs.tabEventDelegate += OnCategoryChanged;

		no_boxers = transform.Find("no_boxers").gameObject;

		started = true;
		RefreshCategory();
	
	}

	private static CharacterMarketplaceData Factory(object data){
		CharacterMarketplaceData obj = new CharacterMarketplaceData();
		obj.ParseFromJSON (data);
		return obj;
	}

	private void OnChangePanel() {
		_lastSelection = null;
		listAdapter.Clear();
		listAdapter.NotifyDataInvalidated();
	}

	/// <summary>
	/// After each fetch, an empty adapter shows the "no boxers" balloon; otherwise the help screen
	/// for this market is shown.
	/// </summary>
	private void OnDateFetched() {
		if(listAdapter.Count == 0) {
			ShowNoBoxer(true);
		} else {
			ShowNoBoxer(false);
		}
	}

	private void ShowNoBoxer(bool show){
		no_boxers.SetActive(show);
		if (show) {
			no_boxers.GetComponentInChildren<TextBaloon>().SetLocalizedText("TXT_shop_noboxers");
		} else {
			// Session 19 Help: Boxer Marketplace
			Tutorial.Instance.ShowHelpScreem(TutorText.HELP_BUYWORLD);
		}
	}
	
	private void RefreshContents() {
		if (started) {RefreshCategory();}
	}

	private void RefreshCategory() {
		// Fetches only when a tab is selected and nothing is loaded yet, so a refresh with data
		// already present keeps the existing pages.
		if(tabs.selection != null && listAdapter.Count == 0){
			ShowNoBoxer(false);
			listAdapter.FetchNextPage();
		
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "MARKET_WORLD",  "View", tabs.selection);
		}
	}

	private void OnCategoryChanged(string tab, bool active) {
		if (active) {
			ShowNoBoxer(false);
			// The query argument is changed before Clear and FetchNextPage, so the first page is
			// requested for the newly chosen category.
			listAdapter.query.SetArg("category", tabs.selection);
			listAdapter.Clear();
			listAdapter.NotifyDataInvalidated();
			listAdapter.FetchNextPage();
			
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "MARKET_WORLD",  "View", tabs.selection);
		}
	}

	private void OnMarketInfo(GameObject obj) {
		_lastSelection = obj;
		WorldMarketData data = obj.GetComponentInChildren<CharacterMarketplaceItem>().item;
		UIManager.Context.SetObject("CharacterViewData", data.character);
		UIManager.ShowView(detailsView, UIManager.OpenMode.SubPanel);
		Analytics.SendDesignEvent (Analytics.EventArea.GP, "MARKET_WORLD", "Boxer_Info", "View");

	}

	private void OnMarketBuy(GameObject obj){
		_lastSelection = obj;
		if (GetComponent<BoxerSlotCheck>().CheckEnoughtSlots()) {
			WorldMarketData data = _lastSelection.GetComponentInChildren<CharacterMarketplaceItem>().item;
			GameActivities.BeginPurchase(data.price, MakePurchase);
		}
	}

	private void MakePurchase() {
		WorldMarketData data = _lastSelection.GetComponentInChildren<CharacterMarketplaceItem>().item;
		BuyUserMadeCharacter cmd = new BuyUserMadeCharacter(data);
		// Sends the coins and gems of the price GameActivities recorded for the last purchase
		// along with the buy command.
		cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
		cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
		cmd.OnComplete += HandleBuyCommandNotifySuccess;
		cmd.OnFailure += HandleBuyCommandNotifyFailure;
		ChallengeClient.PostCommand(cmd);
	}
	
	private void HandleBuyCommandNotifyFailure(AsyncCommand command) {
		WorldMarketData item = _lastSelection.GetComponentInChildren<CharacterMarketplaceItem>().item;
		// Statuses 2003 and 2004 both tell the player the boxer is no longer available and drop it
		// from the list. Any other status logs an error and shows the generic server error dialog.
		switch (command.Status) {
		case 2003:
		case 2004:
			string message;
			string boxerName = TextManager.GetText(item.id);
			message = TextManager.GetFormattedText("TXT_error_mktplace_not_avail", boxerName);
			UIManager.ShowAlert(message, gameObject, "OnDialogClosed");
			listAdapter.Remove(item);
			break;
		default:
			// An unknown error occured, just go back to the lobby
			DbgUtil.Error("Invalid world marketplace error " + command.Status.ToString());
			GameManager.Instance.ShowServerErrorDialog();
			break;
		}
	}

	private void HandleBuyCommandNotifySuccess(AsyncCommand command) {
		WorldMarketData item = _lastSelection.GetComponentInChildren<CharacterMarketplaceItem>().item;
		Character newCharacter = JsonUtils.ParseCharacter(command.Result, false, true);
		// The cost is labelled with "WORLD_" followed by the listing's category.
		GameActivities.ApplyPriceCost("Market", "WORLD_" + item.category);
		AddNewCharacter(item, newCharacter);
		
		// Session 19: Boxer buy
		Tutorial.Instance.ShowTutor(TutorText.HELP_BOXER_HIRED);

		Analytics.SendValueEvent (Analytics.EventArea.GP, "MARKET_WORLD",  "Buy", tabs.selection);
		Analytics.Source("energy", newCharacter.energy.value, "Market", newCharacter.Weight);
	}

	private void AddNewCharacter(WorldMarketData item, Character newCharacter) {
		CharacterManager.Instance.Characters.AddCharacter(newCharacter);
		Singleton<PlayerData>.Instance.Stats.UpdateWorldMarketBuy(newCharacter.Weight);
		
		// Event new character
		EventPublisher.Instance.notifyEvent(GameEvent.CHARACTER_BOUGTH, newCharacter);
		
		NGUITools.PlaySound(this.boughtClip);
		
		// Removing the bought entry keeps it from being offered again in the current list.
		listAdapter.Remove(item);
		listAdapter.NotifyDataChanged(true);
	}
}
