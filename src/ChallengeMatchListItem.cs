/*
 * Fills one row of a challenge's match list with names, portraits and win markers. For the match
 * that is next to be fought, it also shows the fight and stats buttons, level bars, a change-match
 * button and each fighter's item bar. SetMatchData is the entry point and uses challenge.NextMatch
 * to treat each row as fought, next or still to come. UpdateItemBar lays out the "buttons"
 * children of the item bar, and the flash methods later animate those same children on the
 * player's bar. OnBuyFightItem opens the shop's collect categories, masked by the categories the
 * current character already owns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeMatchListItem : MonoBehaviour
{
	public GameObject btnFight;

	public GameObject btnStats;

	public GameObject txtFight;

	public GameObject playerName;

	public GameObject opponentName;

	public GameObject playerWin;

	public GameObject opponenWin;

	public GameObject playerTexture;

	public GameObject opponentTexture;

	public GameObject opponentItems;

	public GameObject playerItems;

	private bool refreshStats;

	/// <summary>
	/// matchNum is zero-based, so the label shows matchNum + 1.
	/// </summary>
	public void SetMatchData(Challenge challenge, int matchNum, bool enableInfo, bool enableItems, bool enableSelect)
	{
		Character character = challenge.GetMatch(matchNum);
		Character player = challenge.Player;
		UITools.SetLocalizedFormattedText(txtFight, "TXT_match_num", new object[]
		{
			matchNum + 1
		});
		UITools.SetCharacterName2Row(playerName, player.Name, player.Alias);
		UITools.SetCharacterName2Row(opponentName, character.Name, character.Alias);
		// Example with NextMatch = 2: rows 0 and 1 count as fought and show their winner. Row 2
		// gets the buttons, item bars and level bars. Rows 3 and up show only names and portraits.
		bool isNextMatch = matchNum == challenge.NextMatch;
		bool isFought = matchNum < challenge.NextMatch;
		bool in_progress = challenge.in_progress;
		if (!isNextMatch)
		{
			this.btnStats.SetActive(false);
			this.btnFight.SetActive(false);
		}
		else
		{
			this.btnStats.SetActive(true);
			this.btnFight.SetActive(true);
		}
		if (isFought)
		{
			// A winner of 0 marks the player's win; any other value lights the opponent's marker
			// instead.
			bool playerWon = challenge.GetMatchResults(matchNum).winner == 0;
			this.playerWin.SetActive(playerWon);
			this.opponenWin.SetActive(!playerWon);
		}
		else
		{
			this.playerWin.SetActive(false);
			this.opponenWin.SetActive(false);
		}
		this.playerTexture.GetComponentInChildren<BoxerSnapTexture>().SetBoxer(player.customization);
		this.opponentTexture.GetComponentInChildren<BoxerSnapTexture>().SetBoxer(character.customization);
		if (isNextMatch)
		{
			this.UpdateItemBar(this.playerItems, player, in_progress, enableItems);
			this.UpdateItemBar(this.opponentItems, character, in_progress, enableItems);
			// The fight button stays visible even when enableSelect is false, and shows its
			// disabled state by color.
			this.btnFight.GetComponent<UIImageButtonEx>().emulateDisableWithColor = true;
			this.btnFight.GetComponent<UIImageButtonEx>().isEnabled = enableSelect;
			// With enableInfo off, the stats button stays visible but cannot be tapped, because
			// its collider is turned off and its sprite is greyed.
			if (enableInfo)
			{
				this.btnStats.GetComponent<Collider>().enabled = true;
				this.btnStats.GetComponentInChildren<UISprite>().color = Color.white;
			}
			else
			{
				this.btnStats.GetComponent<Collider>().enabled = false;
				this.btnStats.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			UITools.SetActive(base.transform, "lvl_opponent", true);
			UITools.SetActive(base.transform, "lvl_player", true);
			base.transform.FindChild("lvl_player").GetComponent<LevelBar>().RefreshData(player);
			base.transform.FindChild("lvl_opponent").GetComponent<LevelBar>().RefreshData(character);
			// The change button appears only when the challenge allows changing and this match is
			// a rematch.
			UITools.SetActive(base.transform, "ibtn_change", challenge.CanChangeMatch && challenge.IsRematch(matchNum));
		}
		else
		{
			// Rows other than the next match hide both item bars directly, without going through
			// UpdateItemBar.
			this.playerItems.SetActive(false);
			this.opponentItems.SetActive(false);
			UITools.SetActive(base.transform, "ibtn_change", false);
			UITools.SetActive(base.transform, "lvl_opponent", false);
			UITools.SetActive(base.transform, "lvl_player", false);
		}
	}

	/// <summary>
	/// Flashes every slot button the bar holds for the current character, counting items beyond the slot count too.
	/// </summary>
	public void FlashItemBar(float flashDuration)
	{
		Character character = CharacterManager.CurrentCharacter();
		Transform buttons = this.playerItems.transform.FindChild("buttons");
		// Example: with 2 slots, 3 items and 4 button children, min(max(2, 3), 4) = 3, so buttons
		// 0 to 2 flash.
		int flashCount = Mathf.Min(Mathf.Max(character.ItemSlots, character.items.Count), buttons.childCount);
		for (int i = 0; i < flashCount; i++)
		{
			buttons.GetChild(i).GetComponentInChildren<TweenColor>().Play(true);
		}
	}

	/// <summary>
	/// Stops each tween and samples it at 0 to put back its starting color. When slots are free,
	/// buttons from items.Count + 1 up are regreyed; the button at items.Count keeps the color
	/// UpdateItemBar gave it.
	/// </summary>
	public void StopFlash()
	{
		Character character = CharacterManager.CurrentCharacter();
		Transform buttons = this.playerItems.transform.FindChild("buttons");
		int flashCount = Mathf.Min(Mathf.Max(character.ItemSlots, character.items.Count), buttons.childCount);
		for (int i = 0; i < flashCount; i++)
		{
			buttons.GetChild(i).GetComponentInChildren<TweenColor>().enabled = false;
			buttons.GetChild(i).GetComponentInChildren<TweenColor>().Sample(0f, false);
		}
		if (character.items.Count < character.ItemSlots)
		{
			for (int j = character.items.Count + 1; j < flashCount; j++)
			{
				buttons.GetChild(j).GetComponent<GrayWidgets>().SetGray();
			}
		}
	}

	/// <summary>
	/// Forces the change button visible even if SetMatchData hid it, then starts its color tween.
	/// </summary>
	public void FlashChangeMatch(float duration)
	{
		Transform changeButton = base.transform.FindChild("ibtn_change");
		changeButton.gameObject.SetActive(true);
		changeButton.GetComponentInChildren<TweenColor>().Play(true);
	}

	public void StopChangeMatchFlash()
	{
		Transform changeButton = base.transform.FindChild("ibtn_change");
		TweenColor tween = changeButton.GetComponentInChildren<TweenColor>();
		tween.enabled = false;
		tween.Sample(0f, false);
	}

	/// <summary>
	/// The icons under "items" get one entry per owned item, filled from the shop catalog, and
	/// indices up to 3 are hidden. The bar therefore expects four icon children. Buttons are capped
	/// at min(max(ItemSlots, items), 4) and set in one of three modes: items disabled, free slot
	/// shown because no match is in progress, or all hidden during a match.
	/// </summary>
	private void UpdateItemBar(GameObject target, Character character, bool matchInProgress, bool enableItems)
	{
		target.SetActive(true);
		Transform bar = target.transform;
		Transform icons = bar.FindChild("items");
		ShopCatalog shopDB = Singleton<GameDatabase>.Instance.ShopDB;
		for (int i = 0; i < character.items.Count; i++)
		{
			ShopProductProxy product = shopDB.GetProductById(character.items[i]);
			ShopItem details = product.Details;
			Transform child = icons.GetChild(i);
			child.gameObject.SetActive(true);
			child.GetComponent<ChallengeEquipIcon>().SetItem(details);
		}
		// Hides the icons from the first unused index up to index 3, so an item count of 4 hides
		// none.
		for (int j = character.items.Count; j < 4; j++)
		{
			icons.GetChild(j).gameObject.SetActive(false);
		}
		Transform buttons = bar.FindChild("buttons");
		int buttonCount = Mathf.Min(Mathf.Max(character.ItemSlots, character.items.Count), 4);
		// A bar without a "buttons" child only gets its icons set.
		if (buttons != null)
		{
			// With items disabled, buttons for owned items are hidden and the remaining slot
			// buttons show grey. The shared collider is turned off, so the bar cannot be tapped.
			if (!enableItems)
			{
				for (int k = 0; k < character.items.Count; k++)
				{
					buttons.GetChild(k).gameObject.SetActive(false);
				}
				for (int l = character.items.Count; l < buttonCount; l++)
				{
					buttons.GetChild(l).gameObject.SetActive(true);
					buttons.GetChild(l).GetComponent<GrayWidgets>().SetGray();
				}
				for (int m = buttonCount; m < buttons.childCount; m++)
				{
					buttons.GetChild(m).gameObject.SetActive(false);
				}
				buttons.GetComponent<Collider>().enabled = false;
			}
			else if (!matchInProgress)
			{
				for (int n = 0; n < character.items.Count; n++)
				{
					buttons.GetChild(n).gameObject.SetActive(false);
				}
				for (int i = character.items.Count + 1; i < buttonCount; i++)
				{
					buttons.GetChild(i).gameObject.SetActive(true);
					buttons.GetChild(i).GetComponent<GrayWidgets>().SetGray();
				}
				for (int i = buttonCount; i < buttons.childCount; i++)
				{
					buttons.GetChild(i).gameObject.SetActive(false);
				}
				// The buttons parent has a single BoxCollider. Moving its center onto the first
				// free slot's local position makes taps register only there; with no free slot the
				// collider is turned off.
				if (character.items.Count < character.ItemSlots)
				{
					buttons.GetComponent<Collider>().enabled = true;
					buttons.GetChild(character.items.Count).gameObject.SetActive(true);
					buttons.GetChild(character.items.Count).GetComponent<GrayWidgets>().SetFullColor();
					BoxCollider boxCollider = buttons.GetComponent<Collider>() as BoxCollider;
					boxCollider.center = buttons.transform.GetChild(character.items.Count).localPosition;
				}
				else
				{
					buttons.GetComponent<Collider>().enabled = false;
				}
			}
			else
			{
				// While a match is in progress, every slot button is hidden and the bar takes no
				// taps.
				for (int i = 0; i < buttons.childCount; i++)
				{
					buttons.GetChild(i).gameObject.SetActive(false);
				}
				buttons.GetComponent<Collider>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Does nothing while the main tutorial runs. Otherwise it gathers the shop categories of items
	/// the character already owns, and the HashSet collapses duplicates. That set is stored under
	/// "Shop/Category/Mask" in the UI context before the COLLECT categories open. The second
	/// tutorial is advanced if it is running; otherwise an analytics event with the character's
	/// weight is sent.
	/// </summary>
	private void OnBuyFightItem(GameObject btn)
	{
		if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			return;
		}
		Character character = CharacterManager.CurrentCharacter();
		ShopCatalog shopDB = Singleton<GameDatabase>.Instance.ShopDB;
		HashSet<string> hashSet = new HashSet<string>();
		foreach (string current in character.items)
		{
			ShopProductProxy productById = shopDB.GetProductById(current);
			hashSet.Add(productById.Category);
		}
		UIManager.Context.SetObject("Shop/Category/Mask", hashSet);
		Shorcuts.GoToShopCategories("COLLECT");
		if (SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.IsRunning)
		{
			SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.DoStep(FightTutorSteps.Fight_Step9_ConfirmFightItem);
		}
		else
		{
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_EQUIP", new object[]
			{
				"View",
				character.Weight
			});
		}
	}
}
