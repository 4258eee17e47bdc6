using UnityEngine;

/// <summary>
/// The catalogue market's edit popup (LocalMarket / CharacterBaseShop boxerEditPopup): once the purchase
/// is confirmed the market puts the offer in the context ("Market/Base/product") and shows it. The
/// player names the new boxer (a random name and alias to start with) and picks a nation; confirm
/// hires it with BuyBaseCharacter. On the server's answer the boxer joins the roster with the new
/// id, the price is charged and CHARACTER_BOUGTH is raised.
/// </summary>
public class BoxerEditPopup : MonoBehaviour
{
	public UIInput nameInput;
	public UIInput aliasInput;
	public NationPicker nationPicker;
	public GameObject btnConfirm;

	CharacterBase product;

	void Start()
	{
		UIEventListener.Get(btnConfirm).onClick += go => OnConfirm();
	}

	void RefreshContents()
	{
		product = UIManager.Context.GetObject<CharacterBase>("Market/Base/product");
		string name, alias;
		Singleton<GameDatabase>.Instance.NameDB.GetRandomName(out name, out alias);
		nameInput.text = name;
		aliasInput.text = alias;
		nationPicker.SetContents(Singleton<GameDatabase>.Instance.Nations);
		nationPicker.SetCurrentSelection(Singleton<GameDatabase>.Instance.Nations[0]);
	}

	void OnConfirm()
	{
		BuyBaseCharacter cmd = new BuyBaseCharacter(product.id, nameInput.text, aliasInput.text, nationPicker.Current.id, product.customization);
		cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
		cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
		cmd.OnComplete += OnHired;
		cmd.Send();
	}

	/// <summary>
	/// The new boxer is the offer's template under the server's id, with the chosen names, full energy
	/// and the template's look; the first boxer becomes the current one.
	/// </summary>
	void OnHired(AsyncCommand cmd)
	{
		BuyBaseCharacterResponse response = new BuyBaseCharacterResponse();
		response.ParseFromJSON(cmd.Result);
		Character boxer = CharacterManager.CreateCharacter();
		boxer.id = response.characterId;
		boxer.Name = nameInput.text;
		boxer.Alias = aliasInput.text;
		boxer.Nation = nationPicker.Current.id;
		boxer.Weight = product.Weight;
		boxer.customization = product.customization;
		boxer.created = ChallengeClient.Now;
		// No career yet: the belts to win are the database's (the challenge results show the next one).
		boxer.career.belts.ParseFromJSON(null);
		boxer.GetLevel().SetXpTable(Singleton<GameDatabase>.Instance.XpChart.GetChart(boxer.Weight));
		boxer.GetLevel().SetCurrentXp(product.levelXp);
		boxer.CopyStatsXp(product);
		boxer.energy.Restore(100);
		boxer.SetVisual(new CustomConfigurationCode(boxer.customization).DecodeVisualConfiguration(boxer.Weight), Singleton<PlayerData>.Instance.Inventory);
		boxer.UpdateStats();

		GameActivities.ApplyPriceCost("Market", "BASE_" + boxer.Weight);
		if (product.timer != null)
			product.SetHired();
		Singleton<CharacterManager>.Instance.AddCharacter(boxer);
		if (CharacterManager.CurrentCharacter() == null)
			CharacterManager.SetCurrent(boxer);
		Singleton<PlayerData>.Instance.Stats.UpdateBaseMarketBuy(boxer.Weight);
		Singleton<GameDatabase>.Instance.ShopDB.UpdateStocks(response.stocks);
		if (Tutorial.Instance.MainTutorial.IsRunning)
			Tutorial.Instance.MainTutorial.DoStep(TutorialPhase.Step6_ConfirmBuy);
		UIManager.CloseView(gameObject);
		EventPublisher.Instance.notifyEvent(GameEvent.CHARACTER_BOUGTH, boxer);
	}
}
