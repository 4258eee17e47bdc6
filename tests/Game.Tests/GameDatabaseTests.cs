/*
 * Loads the full game database through TestDatabase.Load and checks a sample value from each
 * table, then checks that the tables agree with one another. The second test walks each weight
 * category, covering its tutorial boxers, each shop product's action descriptors and training
 * category, each training's category and the default gloves. It then checks every mission's kind
 * and the category or belt its param1 names.
 */
using System.Collections.Generic;
using BoxingRules;
using Xunit;

public class GameDatabaseTests
{
	[Fact]
	public void LoadsEveryTable()
	{
		GameDatabase db = TestDatabase.Load();

		// An item's price and stat bonus by level.
		ShopProductProxy glove = db.ShopDB.GetProductById("LIGHT_V_GLOVE001");
		Assert.Equal(500, glove.GetUpgradePrice(0).coins);
		Assert.Equal(2000, glove.GetUpgradePrice(3).coins);
		Assert.Equal(30, glove.Details.actions[0].updgradeValues[5]);
		Assert.Equal(ShopItemClass.VisualGloves, glove.Details.itemClass);
		// The free KO recharge for a weight is a product of class CollectKORestore.
		Assert.Equal(ShopItemClass.CollectKORestore, db.ShopDB.GetFreeKoRecharge("HEAVY").Details.itemClass);

		// A training's gains and a minigame's parameters.
		TrainingActivity bag = db.TrainingActivities.GetActivityById("MIDDLE_HEAVYBAG");
		Assert.Equal(60, bag.gains["attack"]);
		Assert.Equal(900, bag.duration);
		TrainingActivity mini = db.TrainingActivities.GetActivityById("MIDDLE_MINI_SPEEDBAG");
		Assert.True(mini.minigame);
		Assert.Equal("MINI03", mini.miniParams.minigameType);
		Assert.Equal(20, mini.gains["defense"]);
		// Multipliers are read per weight and level, for example 300 for LIGHT at level 10.
		Assert.Equal(300, db.TrainingMultipliers.GetGainMultiplier("LIGHT", 10));
		Assert.Equal(130, db.TrainingMultipliers.GetEnergyMultiplier("HEAVY", 3));

		// A challenge category for every boxer level, and the XP charts.
		List<string> cats = db.ChallengeCategories.ConvertAll(c => c.id);
		// Levels run from 1 to NumLevels - 1 of each weight's XP chart, so level 0 needs no
		// category, but every other level needs a CAT_LEVEL_ entry.
		foreach (string w in CharacterAttributes.categories)
			for (int lvl = 1; lvl < db.XpChart.GetChart(w).NumLevels; lvl++)
				Assert.Contains("CAT_LEVEL_" + lvl, cats);
		Assert.Equal(ChallengeCategory.Type.CHAMP, db.ChallengeCategories.Find(c => c.id == "CAT_LEVEL_3").type);
		Assert.Equal(210, db.XpChart.GetChart("attack").GetXpForLevel(3));
		// 1050 XP, five times the attack chart's level-3 amount, is training level 3.
		Assert.Equal(3, db.XpChart.GetChart("training_level").GetLevel(5 * 210, 100));
		Assert.Equal(3, db.XpChart.GetChart("LIGHT").GetLevel(250, 100));

		// Combat derived stats and strategies.
		DerivateStat hp = db.CombatTables.GetDerivateStat("Hp");
		Assert.Equal("stamina", hp.primary);
		// Hp is derived from stamina, and a primary value of 5 yields 225.
		Assert.Equal(225, hp.value(5));
		Assert.Equal(0, db.CombatTables.GetDerivateStat("BonusDiffLevel").value(10));
		// Five strategies are loaded, and Defense1 among them carries an InjuryResistance stat.
		Assert.Equal(5, db.CombatTables.strategies.Count);
		Assert.NotNull(db.CombatTables.strategies[Strategy.Defense1].GetStat("InjuryResistance"));
		Assert.Equal(3, db.ScoreSystem.scoreMultipliers.Count);

		// The cost tables.
		Assert.Equal(170, db.ItemFightMultipliers.GetCostMultiplier("ICC_TECH", "MIDDLE", 7));
		Assert.Equal(120, db.QuickSkipMultipliers.GetChallengeMultiplier("MIDDLE", 1));
		Assert.Equal(50, db.QuickSkipReduction.GetChallengeReduction("LIGHT", 30));
		Assert.Equal(25, db.QuickSkipReduction.GetBettingReduction(10));
		Assert.Equal(60, db.Injuries.GetHealCost("HEAVY", CharacterAttributes.InjurySevere, 6));
		Assert.Equal(3600, db.Injuries.GetQuickSkip("LIGHT", CharacterAttributes.InjuryAverage));

		Assert.Equal(100, db.Configuration.energyMax);
		Assert.Equal("missions", db.ToastMessages[0].context);
		Assert.Equal(4, db.TournamentCategories.Count);
		Assert.Equal(7, db.DailyBonusRewards.Count);
	}

	[Fact]
	public void CrossReferencesHold()
	{
		GameDatabase db = TestDatabase.Load();
		List<string> itemCats = db.ShopDB.Categories.ConvertAll(c => c.id);
		List<string> trainCats = db.TrainingActivities.TrainingCategories.ConvertAll(c => c.id);

		foreach (string w in CharacterAttributes.categories)
		{
			// Each weight must have exactly two tutorial characters.
			Assert.Equal(2, db.BaseCharacters.GetCharactersForTutorial(w).Count);
			foreach (string cat in itemCats)
				foreach (ShopProductProxy p in db.ShopDB.GetProductsByCategory(w, cat))
				{
					p.Details.actions.ForEach(a => Assert.NotNull(a.descriptor));
					// A product may have no training category, but any category it names must
					// exist.
					Assert.True(p.Details.train_cat == null || trainCats.Contains(p.Details.train_cat));
				}
			foreach (TrainingActivity t in db.TrainingActivities.GetActivitiesForWeight(w))
				Assert.Contains(t.category, trainCats);
			Assert.NotNull(db.ShopDB.GetDefaultItemId(w, ShopItemClass.VisualGloves));
		}
		foreach (MissionDesc m in db.Missions)
		{
			// Every mission has a kind other than NONE, and its param1 must resolve against the
			// table that kind points to: training categories, item categories or belts.
			Assert.NotEqual(MissionDesc.Kind.NONE, m.kind);
			if (m.kind == MissionDesc.Kind.DO_TRAINING)
				Assert.Contains(m.param1, trainCats);
			if (m.kind == MissionDesc.Kind.BUY_ITEM_CAT)
				Assert.Contains(m.param1, itemCats);
			if (m.kind == MissionDesc.Kind.BELT_WON)
				Assert.NotNull(db.GetBeltById(m.param1));
		}
	}
}
