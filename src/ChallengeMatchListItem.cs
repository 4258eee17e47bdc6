using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the fight card: both fighters, their win stickers, item bars and the fight/stats
/// buttons for a single bout.
/// </summary>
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
	/// matchNum is zero-based; the label shows it plus one, so bout 0 reads as match 1.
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
		// Only the next bout to be fought gets buttons, items and level bars; earlier bouts show a
		// winner and later ones show neither.
		bool flag = matchNum == challenge.NextMatch;
		bool flag2 = matchNum < challenge.NextMatch;
		bool in_progress = challenge.in_progress;
		if (!flag)
		{
			this.btnStats.SetActive(false);
			this.btnFight.SetActive(false);
		}
		else
		{
			this.btnStats.SetActive(true);
			this.btnFight.SetActive(true);
		}
		if (flag2)
		{
			// Winner 0 is the player, any other value the opponent.
			bool active = challenge.GetMatchResults(matchNum).winner == 0;
			this.playerWin.SetActive(active);
			this.opponenWin.SetActive(!active);
		}
		else
		{
			this.playerWin.SetActive(false);
			this.opponenWin.SetActive(false);
		}
		this.playerTexture.GetComponentInChildren<BoxerSnapTexture>().SetBoxer(player.customization);
		this.opponentTexture.GetComponentInChildren<BoxerSnapTexture>().SetBoxer(character.customization);
		if (flag)
		{
			this.UpdateItemBar(this.playerItems, player, in_progress, enableItems);
			this.UpdateItemBar(this.opponentItems, character, in_progress, enableItems);
			this.btnFight.GetComponent<UIImageButtonEx>().emulateDisableWithColor = true;
			this.btnFight.GetComponent<UIImageButtonEx>().isEnabled = enableSelect;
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
			((base.transform.FindChild("lvl_player") as Component).GetComponent<LevelBar>() as LevelBar).RefreshData(player);
			((base.transform.FindChild("lvl_opponent") as Component).GetComponent<LevelBar>() as LevelBar).RefreshData(character);
			// The change button appears only when changing is allowed and this bout is a rematch.
			UITools.SetActive(base.transform, "ibtn_change", challenge.CanChangeMatch && challenge.IsRematch(matchNum));
		}
		else
		{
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
		Transform transform = this.playerItems.transform.FindChild("buttons");
		// Taking the larger of slots and items covers a character holding more items than slots.
		int num = Mathf.Min(Mathf.Max(character.ItemSlots, character.items.Count), transform.childCount);
		for (int i = 0; i < num; i++)
		{
			(transform.GetChild(i) as Component).GetComponentInChildren<TweenColor>().Play(true);
		}
	}

	public void StopFlash()
	{
		Character character = CharacterManager.CurrentCharacter();
		Transform transform = this.playerItems.transform.FindChild("buttons");
		int num = Mathf.Min(Mathf.Max(character.ItemSlots, character.items.Count), transform.childCount);
		for (int i = 0; i < num; i++)
		{
			(transform.GetChild(i) as Component).GetComponentInChildren<TweenColor>().enabled = false;
			(transform.GetChild(i) as Component).GetComponentInChildren<TweenColor>().Sample(0f, false);
		}
		// Slots past the first empty one are grayed again after the flash, leaving the first empty
		// slot in full colour.
		if (character.items.Count < character.ItemSlots)
		{
			for (int j = character.items.Count + 1; j < num; j++)
			{
				(transform.GetChild(j) as Component).GetComponent<GrayWidgets>().SetGray();
			}
		}
	}

	public void FlashChangeMatch(float duration)
	{
		Transform transform = base.transform.FindChild("ibtn_change");
		transform.gameObject.SetActive(true);
		TweenColor componentInChildren = transform.GetComponentInChildren<TweenColor>();
		componentInChildren.Play(true);
	}

	public void StopChangeMatchFlash()
	{
		Transform transform = base.transform.FindChild("ibtn_change");
		TweenColor componentInChildren = transform.GetComponentInChildren<TweenColor>();
		componentInChildren.enabled = false;
		componentInChildren.Sample(0f, false);
	}

	/// <summary>
	/// Shows up to four equipped item icons and lays out the buy-slot buttons; the bar holds at
	/// most four of each.
	/// </summary>
	private void UpdateItemBar(GameObject target, Character character, bool matchInProgress, bool enableItems)
	{
		target.SetActive(true);
		Transform transform = target.transform;
		Transform transform2 = transform.FindChild("items");
		ShopCatalog shopDB = Singleton<GameDatabase>.Instance.ShopDB;
		for (int i = 0; i < character.items.Count; i++)
		{
			ShopProductProxy productById = shopDB.GetProductById(character.items[i]);
			ShopItem details = productById.Details;
			Transform child = transform2.GetChild(i);
			child.gameObject.SetActive(true);
			child.GetComponent<ChallengeEquipIcon>().SetItem(details);
		}
		// The icon row is assumed to have four children; hidden icons fill the rest.
		for (int j = character.items.Count; j < 4; j++)
		{
			transform2.GetChild(j).gameObject.SetActive(false);
		}
		Transform transform3 = transform.FindChild("buttons");
		// Button count is capped at four, e.g. 6 slots with 2 items gives 4 buttons.
		int num = Mathf.Min(Mathf.Max(character.ItemSlots, character.items.Count), 4);
		if (transform3 != null)
		{
			// With items disabled, every free slot is gray and the bar takes no clicks.
			if (!enableItems)
			{
				for (int k = 0; k < character.items.Count; k++)
				{
					transform3.GetChild(k).gameObject.SetActive(false);
				}
				for (int l = character.items.Count; l < num; l++)
				{
					transform3.GetChild(l).gameObject.SetActive(true);
					transform3.GetChild(l).GetComponent<GrayWidgets>().SetGray();
				}
				for (int m = num; m < transform3.childCount; m++)
				{
					transform3.GetChild(m).gameObject.SetActive(false);
				}
				transform3.GetComponent<Collider>().enabled = false;
			}
			else if (!matchInProgress)
			{
				for (int n = 0; n < character.items.Count; n++)
				{
					transform3.GetChild(n).gameObject.SetActive(false);
				}
				// Starts one past the item count because that first free slot is set in full
				// colour below.
				for (int num2 = character.items.Count + 1; num2 < num; num2++)
				{
					transform3.GetChild(num2).gameObject.SetActive(true);
					transform3.GetChild(num2).GetComponent<GrayWidgets>().SetGray();
				}
				for (int num3 = num; num3 < transform3.childCount; num3++)
				{
					transform3.GetChild(num3).gameObject.SetActive(false);
				}
				if (character.items.Count < character.ItemSlots)
				{
					transform3.GetComponent<Collider>().enabled = true;
					transform3.GetChild(character.items.Count).gameObject.SetActive(true);
					transform3.GetChild(character.items.Count).GetComponent<GrayWidgets>().SetFullColor();
					BoxCollider boxCollider = (transform3.GetComponent<Collider>() as BoxCollider) as BoxCollider;
					// Moves the single collider onto the first free slot so a tap there opens the
					// shop.
					boxCollider.center = transform3.transform.GetChild(character.items.Count).localPosition;
				}
				else
				{
					transform3.GetComponent<Collider>().enabled = false;
				}
			}
			else
			{
				// During a match no slot can be bought, so all buttons are hidden.
				for (int num4 = 0; num4 < transform3.childCount; num4++)
				{
					transform3.GetChild(num4).gameObject.SetActive(false);
				}
				transform3.GetComponent<Collider>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Opens the shop for fight items, masking categories the character already holds so each
	/// category is equipped at most once.
	/// </summary>
	private void OnBuyFightItem(GameObject btn)
	{
		// Ignored while the main tutorial runs.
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
