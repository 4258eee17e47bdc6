/*
 * Static helpers that apply gameplay outcomes to the current player: they spend energy and
 * credits, grant coins, gems, XP and items, report each change through the event publisher and
 * analytics, and build localized alert texts. Purchases share static state. BeginPurchase records
 * the price; when coins fall short, it turns the missing coins into extra gems, stores the
 * callback and shows a conversion prompt. ConvertCurrency later runs that callback if the gems
 * suffice, and ApplyPriceCost reads the stored price and conversion to deduct and report the
 * spend. ResetConversion clears that state when a purchase is dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using BoxingRules;

public class GameActivities
{
	/// <summary>
	/// Price the pending purchase will charge, after any coin shortfall has been moved into gems;
	/// ApplyPriceCost deducts exactly this value.
	/// </summary>
	private static VirtualCurrency.Credits lastPrice = VirtualCurrency.Zero;
	/// <summary>
	/// Coins that were missing at BeginPurchase and the gems charged for them instead; both are
	/// zero when no conversion is pending.
	/// </summary>
	private static VirtualCurrency.Credits converted = VirtualCurrency.Zero;
	/// <summary>
	/// Purchase callback held while the conversion prompt is open; ConvertCurrency schedules it and
	/// then clears it.
	/// </summary>
	private static Action paymentDelegate = null;

	/// <summary>
	/// The setter replaces the stored price without touching the conversion or the pending
	/// callback.
	/// </summary>
	public static VirtualCurrency.Credits LastPrice { get { return lastPrice; } set { lastPrice = value; } }
	public static VirtualCurrency.Credits Converted { get { return converted; } }


	public static bool ChallengeRequireTraining(Character current, int challengeLevel)
	{
		// True when the challenge is at least the configured delta above the training level: with
		// a delta of 3 and training level 5, challenge 8 gives true and challenge 7 gives false.
		return challengeLevel - current.trainingLevel >= Singleton<GameDatabase>.Instance.Configuration.hintTrainingLevelDelta;
	}

	public static bool IsStrongOpponent(Character current, Character opponent)
	{
		float myLevel = current.GetActualTrainingLevel();
		float opponentLevel = opponent.GetActualTrainingLevel();

		// Compares actual training levels as floats: an opponent at 6.5 against an own level of
		// 5.0 counts as strong with a delta of 1.5.
		return opponentLevel - myLevel >= Singleton<GameDatabase>.Instance.Configuration.strongOpponentDelta;
	}
	

	public static void ApplyEnergyCost(int energy, Character currentCharacter, string context, string activityId)
	{
		// The event and analytics fire only when UseEnergy reports success; the event carries the
		// negative amount as a delta.
		if( currentCharacter.UseEnergy(energy) )
		{
			Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_ENERGY_CHANGED, -energy);
			Analytics.Sink("energy", energy, context, activityId);
		}
	}

	public static void ApplyPriceCost(string itemType, string itemId)
	{
		VirtualCredits credits = Singleton<PlayerData>.Instance.Credits;
		// Charges the price stored by BeginPurchase rather than a parameter, so BeginPurchase must
		// have run for this same purchase.
		VirtualCurrency.Credits cost = lastPrice;

		credits.ConsumeCoins(cost.coins);
		credits.ConsumeGems(cost.gems);
		if (cost.coins > 0)
			Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CREDITS_CHANGED, "coins", -cost.coins);
		if (cost.gems > 0)
			Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CREDITS_CHANGED, "gems", -cost.gems);

		// In the conversion case, the gems spent on missing coins are reported as a bucks sink
		// plus a matching coins source, and the item sink uses the full coin price. Example: an
		// item costs 500 coins and the player has 300, so lastPrice.coins is 300, converted.coins
		// is 200 and the item sink reports 500.
		if (converted.coins > 0 && converted.gems > 0)
		{
			Analytics.Sink("bucks", converted.gems, "MoneyConv", "BuyCoins");
			Analytics.Source("coins", converted.coins, "MoneyConv", "BuyCoins");
			Analytics.Sink("coins", cost.coins + converted.coins, itemType, itemId);
			Analytics.SetCustom2();
		}
		else if (cost.coins > 0)
		{
			Analytics.Sink("coins", cost.coins, itemType, itemId);
		}
		else if (cost.gems > 0)
		{
			Analytics.SetCustom2();
			Analytics.Sink("bucks", cost.gems, itemType, itemId);
		}

		// The updated balance goes to AdsManager and the spent amount goes into player stats, both
		// after the deduction.
		AdsManager.RegisterCurrency(credits);
		Singleton<PlayerData>.Instance.Stats.UpdateSpent(cost);
	}

	public static void BeginPurchase(VirtualCurrency.Credits price, Action OnPurchase)
	{
		VirtualCredits credits = Singleton<PlayerData>.Instance.Credits;

		// Gems cannot be made from coins, so a gem shortfall aborts the purchase and clears any
		// earlier conversion.
		if( price.gems > credits.Gems )
		{
			ResetConversion();
			Shorcuts.ShowNotEnoughBucks(price.gems);
		}
		else
		{
			lastPrice = price;
			// Cleared here so a previous conversion cannot leak into ApplyPriceCost for this
			// purchase.
			converted.coins = 0;
			converted.gems = 0;

			if( price.coins > credits.Coins )
			{
				// Example: the price is 500 coins plus 10 gems and the player holds 300 coins. The
				// 200 missing coins are priced in gems by VirtualCurrency, and lastPrice becomes
				// 300 coins plus 10 + converted.gems gems.
				converted.coins = price.coins - credits.Coins;
				converted.gems = VirtualCurrency.ConvertCoinsToGems(converted.coins);
				lastPrice.coins = credits.Coins;
				lastPrice.gems += converted.gems;
				// The callback is not invoked here; only ConvertCurrency runs it.
				paymentDelegate = OnPurchase;

				Shorcuts.ShowBucksConversion();
			}
			else if( OnPurchase != null )
				OnPurchase();
		}
	}

	public static void ConvertCurrency()
	{
		// Rechecks gems against the converted total, because BeginPurchase only checked the
		// original gem price.
		if( Singleton<PlayerData>.Instance.Credits.HasEnoughGems(lastPrice.gems) )
		{
			// ExecuteLate defers the callback; lastPrice and converted are left in place so
			// ApplyPriceCost can still read them afterwards.
			GameManager.Instance.ExecuteLate(paymentDelegate);
			paymentDelegate = null;
		}
		else
		{
			Shorcuts.ShowNotEnoughBucks(lastPrice.gems);
			ResetConversion();
		}
	}
	
	/// <summary>
	/// After this, ApplyPriceCost would charge nothing until BeginPurchase runs again.
	/// </summary>
	public static void ResetConversion()
	{
		lastPrice.gems = 0;
		lastPrice.coins = 0;
		converted.gems = 0;
		converted.coins = 0;

		paymentDelegate = null;
	}

	public static void ApplyInstantActions(ShopItem shopItem)
	{
		// Instant energy items restore energy once per action, using each action's first upgrade
		// value as the percentage and the weight category as the analytics item id.
		if (shopItem.itemClass == ShopItemClass.InstantEnergy)
		{
			foreach (ItemAction action in shopItem.actions)
			{
				RestoreEnergy(action.updgradeValues[0], shopItem.weight_category);
			}
			return;
		}

		if (shopItem.itemClass == ShopItemClass.InstantTraining)
		{
			// Instant training items boost the training whose id is stored under this UI context
			// key.
			string trainingId = UIManager.Context.GetString("Training/Activity/TrainingId");
			Character current = CharacterManager.CurrentCharacter();
			current.AddTrainingBoost(trainingId, shopItem);
		}
	}

	public static void RestoreEnergy(int energyPercent, string item_id)
	{
		Character character = CharacterManager.CurrentCharacter();

		character.RestoreEnergy(energyPercent);
		// The event reports the percentage restored, not the resulting energy amount.
		Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_ENERGY_CHANGED, energyPercent);

		Analytics.Source("energy", energyPercent, "EnergyShop", item_id);
	}

	public static bool ApplyBattleXp(Character character, int battleXp)
	{
		// XP of zero or less is ignored and the method returns false.
		if( battleXp > 0 )
		{
			int gainedLevels = character.GetLevel().EarnXp(battleXp);

			if( gainedLevels != 0 )
			{
				// EarnXp returns the number of levels gained, and the XP event fires for any
				// nonzero gain. The gym power update, the level-up events and the true result
				// follow only if LevelUp also succeeds.
				Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_LEVEL_XP_CHANGED, gainedLevels);

				// Return true only if the character leveled up!
				if( character.GetLevel().LevelUp() ) 
				{	
					Singleton<PlayerData>.Instance.gymPower.UpdatePower(character);
					Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_LEVEL_UP, gainedLevels);
					GameManager.Instance.Events.AddCharacterEvent(GameEvents.BoxerEvent.LEVEL_UP, character);
					GameManager.Instance.Events.AddCharacterEvent(GameEvents.BoxerEvent.NEW_CHALLENGES, character);
					return true;
				}
			}
		}

		return false;
	}

	public static bool ApplyActivityGains(SortedList<string, int> activityGains, TrainingBoost trainingBoost, Character currentCharacter, out SortedList<string, int> realGains)
	{
		// Capacity leaves room for the extra training_level entry added after the loop.
		realGains = new SortedList<string, int>(activityGains.Count + 1);

		int level_gains = 0;

		foreach( var xpPair in activityGains )
		{
			// Zero gains are skipped and get no entry in realGains.
			if (xpPair.Value == 0)
			{
				continue;
			}

			string attributeKey = xpPair.Key;
			int earnedXp = xpPair.Value;

			// The boost for this attribute key, or zero without a TrainingBoost, scales the raw XP
			// through TrainingActivity.GetGainValue.
			int boost = trainingBoost == null ? 0 : trainingBoost.GetBoost(xpPair.Key);
			earnedXp = TrainingActivity.GetGainValue(earnedXp, boost);

			XpBasedAttribute attribute = currentCharacter.GetStat(attributeKey); 
			int xp = attribute.EarnXp(earnedXp);

			// XP actually taken by the attribute also feeds the overall training level, and the
			// levels it gains are summed.
			level_gains += currentCharacter.GetTrainingLevel().EarnXp(xp) ;

			// Capped attributes report 0 in realGains, even though the XP returned by EarnXp was
			// still passed to the training level.
			if (attribute.isCapped)
			{
				realGains[attributeKey] = 0;
			} else
			{
				realGains[attributeKey] = xp;
			}

			// Ok, this is bit of a hack because the attributes do not notify that
			// they have leveled up...
			attribute.LevelUp();
		}

		// The training_level entry is written whenever the summed level gain is not negative, so
		// it exists even at 0; the XP-changed event fires only if LevelUp succeeds.
		if( level_gains >= 0 )
		{
			realGains["training_level"] = level_gains;

			if( currentCharacter.GetTrainingLevel().LevelUp() ) {
				Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_TRAINING_XP_CHANGED, realGains["training_level"]);
			}
		}

		return false;
	}

	public static void ApplyChallengeGains(Challenge challenge, ChallengePrize prize)
	{
		// Analytics use Tutorial as the item id while the main tutorial runs, and the current
		// tournament tier otherwise.
		if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			ApplyCreditsGains(prize.coins, prize.gems, "Challenge", "Tutorial");
		}
		else
		{
			ApplyCreditsGains(prize.coins, prize.gems, "Challenge", Singleton<TournamentManager>.Instance.currentTier);
		}

		// Career earnings of the challenge's player are updated in both cases.
		challenge.Player.career.UpdateEarnings(prize.coins, prize.gems);
	}

	/// <summary>
	/// Unlike ApplyCreditsGains, shop purchases are not added to the player's earnings stats.
	/// </summary>
	public static void BoughtCurrency(int coins, int gems, string itemId)
	{
		if (coins > 0)
		{
			Singleton<PlayerData>.Instance.Credits.GainCoins(coins);
			Analytics.Source("coins", coins, "MoneyShop", itemId);
		}
		if (gems > 0)
		{
			Singleton<PlayerData>.Instance.Credits.GainGems(gems);
			Analytics.Source("bucks", gems, "MoneyShop", itemId);
		}

		AdsManager.RegisterCurrency(Singleton<PlayerData>.Instance.Credits);
	}

	public static void ApplyCreditsGains(int coins, int gems, string context, string itemId)
	{
		if (coins > 0)
		{
			Singleton<PlayerData>.Instance.Credits.GainCoins(coins);
			Analytics.Source("coins", coins, context, itemId);
		}
		if (gems > 0)
		{
			Singleton<PlayerData>.Instance.Credits.GainGems(gems);
			Analytics.Source("bucks", gems, context, itemId);
		}

		AdsManager.RegisterCurrency(Singleton<PlayerData>.Instance.Credits);

		// Earnings stats receive both amounts exactly as passed.
		Singleton<PlayerData>.Instance.Stats.UpdateEarnings(coins, gems);
	}

	public static void ApplyMissionGain(GenericReward prize, string itemId)
	{
		VirtualCredits credits	= Singleton<PlayerData>.Instance.Credits;
		Inventory inventory		= Singleton<PlayerData>.Instance.Inventory;

		if(prize.coins > 0)
		{
			credits.GainCoins(prize.coins);
			Analytics.Source("coins", prize.coins, "Missions", itemId);
		}

		if(prize.gems > 0)
		{
			credits.GainGems(prize.gems);
			Analytics.Source("bucks", prize.gems, "Missions", itemId);
		}

		if(prize.item != null)
		{
			// Item prizes are looked up by id in the shop catalog and added in the product's own
			// quantity.
			ShopProductProxy product = Singleton<GameDatabase>.Instance.ShopDB.GetProductById(prize.item);
			inventory.AddProduct(product, product.Quantity);
		}

		// Unlike ApplyCreditsGains, earnings stats are not updated here.
		AdsManager.RegisterCurrency(credits);
	}

	public static string BuildNotEnoughEnergyForTrainingMessage()
	{
		return TextManager.GetText("TXT_alert_no_energy");
	}

	public static string BuildTrainingLimitConstraintMessage(Character currentCharacter, int level)
	{
		return TextManager.GetFormattedText("TXT_alert_training_level", level);
	}

	public static string BuildLimitConstraintMessage(Character currentCharacter, ShopItem product)
	{
		string item = TextManager.GetText(product.id);

		return TextManager.GetFormattedText("TXT_alert_buy_min_level", currentCharacter.Name, product.limit_level, item);
	}

	public static string BuildInjuredMessage(Character current)
	{
		string severityLevel;

		// Any severity other than severe or average, null included, falls back to the light text.
		if( current.InjurySeverity == "severe" )
			severityLevel = TextManager.GetText("TXT_injury_level_heavy");
		else if( current.InjurySeverity == "average" )
			severityLevel = TextManager.GetText("TXT_injury_level_middle");
		else
			severityLevel = TextManager.GetText("TXT_injury_level_light");


		return TextManager.GetFormattedText("TXT_popup_injured", severityLevel);

	}

	public static string BuildQuickUnlockMessage(VirtualCurrency.Credits quickUnlock, string format1)
	{
		string coins = TextManager.GetText("TXT_coins");
		string gems = TextManager.GetText("TXT_gems");
		string text = null;

		// The gem amount is shown whenever gems are positive, otherwise the coin amount, so a
		// price with both mentions only gems.
		if( quickUnlock.gems > 0 )
			text = TextManager.GetFormattedText(format1, quickUnlock.gems, gems);
		else
			text = TextManager.GetFormattedText(format1, quickUnlock.coins, coins);
		return text;
	}

	public static string BuildBuyConfirmMessage(string textID, string itemID, int coins, int gems)
	{
		string coinsText = TextManager.GetText("TXT_coins");
		string gemsText = TextManager.GetText("TXT_gems");

		// The text id gets the suffix _2 when both currencies are present and _1 for a single one;
		// the single case shows gems whenever coins are zero.
		if( coins > 0 && gems > 0 )
			return TextManager.GetFormattedText(textID + "_2", itemID, coins, coinsText, gems, gemsText);
		else if( coins > 0 )
			return TextManager.GetFormattedText(textID + "_1", itemID, coins, coinsText);
		else
			return TextManager.GetFormattedText(textID + "_1", itemID, gems, gemsText);
	}

	public static void PlayGainAnimation(int coins, int gems, Transform obj, string child)
	{
		// Resolves the named child first, then defers to the overload below.
		PlayGainAnimation(coins, gems, obj.FindChild(child));
	}

	public static void PlayGainAnimation(int coins, int gems, Transform obj)
	{
		// Bonus animations start at icon children that are found by name under obj.
		if( coins > 0 && gems > 0 )
		{
			BonusAnimations.Instance.SpawnCoinsBonus(coins, obj.FindChild("img_ico_coins").position, true);
			BonusAnimations.Instance.SpawnGemsBonus(gems,  obj.FindChild("img_ico_dollars").position, true);
		}
		else if( coins > 0 )
		{
			BonusAnimations.Instance.SpawnCoinsBonus(coins, obj.FindChild("img_ico_coins").position, true);
		}
		else if( gems > 0 )
		{
			BonusAnimations.Instance.SpawnGemsBonus(gems,  obj.FindChild("img_ico_coins").position, true);
		}
	}
}
