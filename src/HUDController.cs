/*
 * Drives the fight HUD for one battle. Start indexes the flyer children by name and hides them.
 * InitBattle binds the simulation and fills each fighter's name, items, HP and stats. The round,
 * knockdown, knockout and match events then switch HUD parts and flyers on and off, with timed
 * coroutines where sounds are involved. Update refreshes the round timer and both HP bars while
 * the HUD is visible. InitBattle must run before ShowHUD, Update or the event methods, because
 * they all read _simulation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDController : MonoBehaviour
{
	public GameObject[] energybar;
	public GameObject[] statsbar;
	public GameObject[] items;
	public GameObject skipBtn;
	public UILabel roundTimer;
	public UILabel roundDetail;
	public GameObject flyersGroup;
	public HUDRecovery recoveryHUD;
	public GameObject strategyBar;
	public HUDBoxerEvents events;

	/// <summary>
	/// Flyers are looked up by child name ("round", "knockdown", "knockout"). A name with no
	/// matching child throws KeyNotFoundException, and two children with the same name make Start
	/// throw on Add.
	/// </summary>
	Dictionary<string, GameObject> flyers;

	BoxingSimulation _simulation;

	/// <summary>
	/// Last floored countdown value that was written to the label. It is set to -1 so that the next
	/// Update rewrites the timer.
	/// </summary>
	int lastTime;
	/// <summary>
	/// True only between RoundStart and RoundEnd. It keeps the timer and round detail hidden even
	/// when ShowHUD(true) is called between rounds.
	/// </summary>
	bool roundStarted;
	bool hudIsVisible;

	void Start()
	{
		flyers = new Dictionary<string, GameObject>();
		foreach(Transform fly in flyersGroup.transform)
		{
			flyers.Add(fly.name, fly.gameObject);
			fly.gameObject.SetActive(false);
		}

		//evento de skip
		skipBtn.AddComponent<UIEventListener>().onClick = OnSkipPressed;
		recoveryHUD.Hide();
	}


	/// <summary>
	/// The timer and detail appear only when enable is true and a round is running. The strategy
	/// bar also needs interactiveSim. The skip button is hidden only in the case enable=false with
	/// disableSkip=true; every other combination shows it.
	/// </summary>
	public void ShowHUD(bool enable, bool disableSkip = false)
	{
		// para no mostrar timer cuando chocan pero porque se reinicia el conteo por algun motivo

		roundTimer.gameObject.SetActive(enable && roundStarted);
		roundDetail.gameObject.SetActive(enable && roundStarted);
		foreach (GameObject item in items)
		{
			item.SetActive(enable);
		}

		foreach (GameObject stats in statsbar)
		{
			stats.SetActive(enable);
		}

		foreach (GameObject eBar in energybar)
		{
			eBar.SetActive(enable);
		}
		events.gameObject.SetActive(enable);

		flyersGroup.SetActive(enable);
		strategyBar.SetActive(_simulation.Logic.interactiveSim && enable);

		if (!enable && disableSkip)
		{
			skipBtn.SetActive(false);
		}
		else
		{
			skipBtn.SetActive(true);
		}
		hudIsVisible = enable;
	}
	
	public void InitBattle(ChallengeBattle battle, BoxingSimulation sim)
	{
		_simulation = sim;
		lastTime = -1;
		roundStarted = false;
		
		// energybar, items and statsbar are parallel arrays indexed by fighter index, so items and
		// statsbar need at least energybar.Length entries.
		for(int i = 0; i < energybar.Length; i++)
		{	
			FillBoxerName(energybar[i], battle.GetFighter(i));
			FillPlayerItems(items[i], battle.GetFighter(i).Items);
			SetBoxerEnergyAndKo(energybar[i], _simulation.GetBoxer(i));
			statsbar[i].GetComponent<HUDStats>().RefreshData(_simulation.GetFighter(i));
			energybar[i].GetComponentInChildren<BoxerSnapTexture>().SetBoxer(battle.GetFighter(i).customization);
		}
	}

	public void StartIntro()
	{
		ShowHUD(false, false);
		UITools.ChangeSprite(skipBtn, "skip_icon", false, true);
	}

	public void FlashStat(string stat, int index)
	{
		statsbar[index].GetComponent<HUDStats>().FlashStat(stat);
	}

	public HUDStrategyBar GetStrategyBar()
	{
		return strategyBar.GetComponentInChildren<HUDStrategyBar>();
	}
	
	void FillBoxerName(GameObject bar, Fighter player)
	{
		UITools.SetCharacterName1Row(bar.transform, "txt_name", player.Name, player.Alias);
		// Only fighter index 0 gets the focus marker.
		UITools.SetActive(bar, "img_focus", player.index == 0);
	}

	void SetBoxerEnergyAndKo(GameObject bar, BoxerGameController boxer)
	{
		//HP
		bar.transform.FindChild("boxer_ko").GetComponent<HUDEnergyBar>().SetValue(boxer.HitPoints, boxer.HitPointsPercent);
	
	}

	void UpdateBoxerEnergyAndKo(GameObject bar, BoxerGameController boxer)
	{
		//Boxer HP
		bar.transform.FindChild("boxer_ko").GetComponent<HUDEnergyBar>().UpdateValue(boxer.HitPoints, boxer.HitPointsPercent);
	
	}

	//HELPERS
	void FillPlayerItems(GameObject fighterItems, List<string> items)
	{
		ShopCatalog catalog = Singleton<GameDatabase>.Instance.ShopDB;
		
		int i = 0;
		foreach(string id in items)
		{
			ShopProductProxy prod = catalog.GetProductById(id);
			ShopItem item = prod.Details;
			Transform itemGO = fighterItems.transform.GetChild(i);

			ChallengeEquipIcon icon = itemGO.GetComponent<ChallengeEquipIcon>();
			icon.SetItem(item);

			i++;
		}

		for(int k = items.Count; k < fighterItems.transform.childCount; k++)
			fighterItems.transform.GetChild(k).gameObject.SetActive(false);
	}

	/// <summary>
	/// The slot plays its use effect and is hidden 0.9 s later (see UseItemCoro).
	/// </summary>
	public void UseItem(int fighter, int slot)
	{
		StartCoroutine(UseItemCoro(fighter, slot));

	}

	public void RoundStart(int roundNum)
	{
		UITools.SetLocalizedFormattedText(roundDetail.gameObject, "TXT_round_num", roundNum);
		UITools.SetLabelValue(roundTimer, 0);
		StartCoroutine(ShowRoundStart(roundNum));
		// Resetting lastTime makes the first Update of the round write the countdown.
		lastTime = -1;
		roundStarted = true;
		for(int i = 0; i < energybar.Length; i++)
		{	
			UpdateBoxerEnergyAndKo(energybar[i], _simulation.GetBoxer(i));
		}
	}

	public void RoundEnd(int roundNum)
	{
		roundTimer.gameObject.SetActive(false);
		roundDetail.gameObject.SetActive(false);
		flyers["knockdown"].SetActive(false);
		roundStarted = false;
		// The second argument is true only when this round number equals the simulation's
		// configured round count.
		StartCoroutine(ShowRoundEnd(roundNum, roundNum == _simulation.numRounds));
	}

	public void StartKnockoutCount()
	{
		GameObject koFlyer = flyers["knockdown"];
		koFlyer.SetActive(true);
		koFlyer.GetComponent<HUDCountdown>().Init(_simulation);
	}

	public void Knockout()
	{
		GameObject koFlyer = flyers["knockdown"];
		koFlyer.SetActive(false);
		roundTimer.gameObject.SetActive(false);
		// Started by name; ShowKnockout shows the knockout flyer after a 1 s delay.
		StartCoroutine("ShowKnockout");
	}

	public void KnockoutRecovery()
	{
		GameObject koFlyer = flyers["knockdown"];
		koFlyer.SetActive(false);
	}

	public void MatchStart()
	{
		ShowHUD(true, false);
		// In betting mode the button keeps the skip icon; otherwise it becomes a pause button,
		// with the same OnSkipPressed handler.
		if (_simulation.Logic.bettingMode)
			UITools.ChangeSprite(skipBtn, "skip_icon", false, true);
		else
			UITools.ChangeSprite(skipBtn, "pause_icon", false, true);
	}

	public void MatchEnd()
	{	
		ShowHUD(false, true);
		// Disabling the component stops Update, so timer and HP refreshes end with the match.
		enabled = false;
	}

	public void ShowRecoveryGUI(ShopItem koItem, bool sponsored)
	{
		// The round flyer is hidden so it does not stay over the recovery panel.
		GameObject koFlyer = flyers["round"];
		koFlyer.SetActive(false);

		strategyBar.SetActive(false);;
		recoveryHUD.Show(koItem, sponsored);
	}

	public void HideRecoveryGUI()
	{
		strategyBar.SetActive(true);
		recoveryHUD.Hide();
	}

	//auxiliar
	void OnSkipPressed(GameObject btn)
	{
		// Presses before InitBattle has bound a simulation are ignored.
		if (!_simulation)
			return;

		if (_simulation.canSkipMatch)
		{
			// When confirmation is needed, the dialog is shown and the simulation is paused while
			// it waits. The same press resumes the simulation if it was already paused.
			if (_simulation.needConfirmToSkip)
			{
				if (UIManager.Instance != null)
				{
					UIManager.ShowDialogMessage( TextManager.GetText("HUD_skip_match_confirm"), gameObject, "OnSkipMatchConfirm", "OnSkipCancel");
					// The analytics event is sent only once the tutorial is completed, and its
					// name depends on betting mode.
					if (Singleton<PlayerData>.Instance != null && Singleton<PlayerData>.Instance.Tutorial.Completed)
					{
						if (_simulation.Logic.bettingMode)
							Analytics.SendDesignEvent(Analytics.EventArea.GP, "BET_FIGHT_SKIP", new object[]{"SecondSkip","View"});
						else
							Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_SKIP", new object[]{"SecondSkip","View"});
					}
				}
				
				if (!_simulation.Logic.simPaused)
					_simulation.Pause();
				else
					_simulation.Resume();
			}
			else
				_simulation.SkipSim();
		}
		
	}

	void OnSkipCancel(GameObject go)
	{
		_simulation.Resume();	
	}

	/// <summary>
	/// The simulation is resumed before SkipSim, leaving it unpaused from the confirmation dialog.
	/// </summary>
	void OnSkipMatchConfirm(GameObject go)
	{
		_simulation.Resume();
		_simulation.SkipSim();
	}

	void Update()
	{
		if (hudIsVisible)
		{
			//Countdown
			if (roundStarted && roundTimer.gameObject.activeSelf)
			{
				// Flooring means a countdown of 12.7 shows "12" and is written once per
				// whole-second change. lastTime keeps the raw value, while the label shows
				// negatives as 0.
				int time = Mathf.FloorToInt(_simulation.simCountdown);
				if (time != lastTime)
				{
					lastTime = time;
					if (time < 0) time = 0;
					roundTimer.text = time.ToString();
				}
			}
			
			for(int i = 0; i < energybar.Length; i++)
			{	
				UpdateBoxerEnergyAndKo(energybar[i], _simulation.GetBoxer(i));
			}
		}
	}

	//bell, count, text start/end
	IEnumerator ShowRoundEnd(int roundNum, bool matchEnd)
	{
		yield return new WaitForSeconds(0.5f);

		GameObject roundFlyer = flyers["round"];
		roundFlyer.SetActive(true);
		_simulation.speaker.RoundBell();

		UITools.SetLocalizedText(roundFlyer,"txt_event",  "HUD_end_round", 0);
		UITools.SetLabelValue(roundFlyer,"txt_detail", roundNum);
	}

	/// <summary>
	/// The whole sequence lasts 2.5 s: the flyer and timer show at once, the start call comes at
	/// 0.5 s, the round number at 1.5 s, and the flyer hides at 2.5 s.
	/// </summary>
	IEnumerator ShowRoundStart(int roundNo)
	{
		GameObject roundFlyer = flyers["round"];
		roundFlyer.SetActive(true);
		UITools.SetLocalizedText(roundFlyer,"txt_event",  "HUD_start_round", 0);
		UITools.SetLabelValue(roundFlyer,"txt_detail", roundNo);
		roundTimer.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		_simulation.speaker.RoundStart();
		yield return new WaitForSeconds(1f);
		_simulation.speaker.RoundNo(roundNo);
		yield return new WaitForSeconds(1f);
		roundFlyer.SetActive(false);
	}

	IEnumerator ShowKnockout()
	{
		yield return new WaitForSeconds(1f); 
		GameObject koFlyer = flyers["knockout"];
		koFlyer.SetActive(true);
		UITools.SetLocalizedText(koFlyer,"txt_event", "HUD_knockout", 0 );
		_simulation.speaker.KO();
	}

	IEnumerator UseItemCoro(int fighter, int slot)
	{
		Transform item = items[fighter].transform.GetChild(slot);
		item.GetComponent<ChallengeEquipIcon>().UsetItem();
		yield return new WaitForSeconds(0.9f);
		item.gameObject.SetActive(false);
	}

}
