/*
 * Checks how the game reads server answers and data tables. It covers a JSON envelope feeding the
 * match results parser, the key helpers on JsonObject, shop CSV rows with friendly rows and
 * repeated columns, and one CSVImporter reader handed from table to table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BC_Json;
using BoxingRules;
using Xunit;

public class DataParsingTests
{
	[Fact]
	public void ServerAnswerResultParsesIntoMatchResults()
	{
		// The seed is one above 2^53, which a double cannot hold exactly, and round one's
		// adversary score is written as a float.
		string answer = "{\"status\":0,\"result\":{\"matchScore\":1200,\"numRoundsWon\":3,\"match_id\":2,\"winner\":0,\"ko\":true,"
			+ "\"flags\":5,\"match_seed\":9007199254740993,\"roundResults\":[{\"playerScore\":10,\"adversaryScore\":9.0,\"playerKO\":false,\"winner\":0},"
			+ "{\"playerScore\":10,\"adversaryScore\":8,\"adversaryKO\":true,\"winner\":0}]}}";
		// As ChallengeCommand.SetTextData: status, then the "result" value handed to the parser.
		JsonObject envelope = op.Deserialize(answer) as JsonObject;
		object result;
		// The results parser reads only the nested "result" object, not the whole envelope.
		envelope.TryGetValue("result", out result);
		var match = new ChallengeMatchResults();
		match.ParseFromJSON(result);

		Assert.Equal(0, envelope.ParseInt("status", 0));
		Assert.Equal(1200, match.matchScore);
		Assert.Equal(2, match.match_id);
		Assert.True(match.ko);
		Assert.Equal(5, match.injuryFlags);
		Assert.Equal(2, match.roundResults.Count);
		// The 9.0 written for round one comes back as the whole number 9.
		Assert.Equal(9, match.roundResults[0].adversaryScore);
		Assert.True(match.roundResults[1].adversaryKO);
		// The seed stays a long rather than becoming a double that would round it.
		Assert.IsType<long>((result as JsonObject)["match_seed"]);
	}

	[Fact]
	public void KeyRules()
	{
		JsonObject json = "{\"level\":{\"xp\":250},\"training.xp\":40,\"id\":17,\"created\":\"2024/1/5 09:03:07\"}".ObjectFromJson();

		// A dotted key walks into nested objects, but a key that itself contains a dot, as on the
		// next line, is still found directly.
		Assert.Equal(250, json.ParseInt("level.xp"));
		Assert.Equal(40, json.ParseInt("training.xp"));
		Assert.Equal("17", json.ParseID("id"));
		Assert.Equal(new DateTime(2024, 1, 5, 9, 3, 7), json.ParseTime("created"));
		// For missing keys, ParseTime gives DateTime.MinValue, ParseInt with a default gives that
		// default, GetObject gives null, and ParseInt without a default throws.
		Assert.Equal(DateTime.MinValue, json.ParseTime("end"));
		Assert.Equal(1, json.ParseInt("max_items_slot", 1));
		Assert.Null(json.GetObject("injury"));
		Assert.ThrowsAny<Exception>(() => json.ParseInt("max_items_slot"));
	}

	[Fact]
	public void CreditsShopTableSkipsFriendlyRowAndReadsPrefixedColumns()
	{
		var catalog = new CreditsSKUCatalog();
		// The second row holds friendly column titles and is skipped, the quoted cell keeps its
		// comma, and the empty Apple cell adds no store entry.
		catalog.LoadDescriptor(
			"id,icon,quantity,store.google,store.apple,type,value,show_discount\n"
			+ "Pack,Icon,Amount,Google SKU,Apple SKU,Currency,Price,Discount?\n"
			+ "gems_small,ico_g1,100,\"sku.gems,100\",,gems,2.5,1\n"
			+ "coins_small,ico_c1,500,,,coins,10,false\n");

		CreditsSKU gems = catalog.bucksPacks[0];
		Assert.Single(catalog.bucksPacks);
		// The gems price 2.5 is held as 250, while the coins price 10 below stays 10.
		Assert.Equal(250, gems.value);
		Assert.True(gems.showDiscount);
		Assert.Equal(new Dictionary<string, string> { { "google", "sku.gems,100" } }, gems.storesSku);
		Assert.Equal(10, catalog.coinsPacks[0].value);
		Assert.False(catalog.coinsPacks[0].showDiscount);
	}

	[Fact]
	public void ShopProductRowReadsRepeatedColumnsAndDefaults()
	{
		// Both flags are on, so a header row comes first and a friendly row is skipped before the
		// data.
		var importer = new CSVImporter(
			"coins,coins,coins,gems,gems,gems,discount_coins,discount_gems,limited_stock,remove,"
			+ "discount_start,discount_end,limited_start,limited_end,available_start,available_end\n"
			+ "Price,Upgrade 1,Upgrade 2,Price,Upgrade 1,Upgrade 2,,,Stock,Hide,From,To\n"
			+ "100,250,,0,5,10,,,,true,01/2/2024,,,,,\n", true, true);
		ShopProductInfo info;
		Assert.True(importer.ParseRow(out info));

		// Columns with the same name fill one array in order, and an empty cell gives 0.
		Assert.Equal(new[] { 100, 250, 0 }, info.coins);
		Assert.Equal(new[] { 0, 5, 10 }, info.gems);
		// An empty limited_stock cell gives -1, and quantity, which has no column, stays 0.
		Assert.Equal(-1, info.limited_stock);
		Assert.Equal(0, info.quantity);
		Assert.True(info.remove);
		// The date cell is read day first, then month.
		Assert.Equal(new DateTime(2024, 2, 1), info.discount_start);
		Assert.Equal(DateTime.MinValue, info.discount_end);
		Assert.False(importer.ParseRow(out info));
	}

	[Fact]
	public void HeaderFlagsAndReaderHandOver()
	{
		// (false, false): no header, every row is data (movement tables).
		List<BoxerMove> moves = new CSVImporter("Jab,100,5,3\nHook,120,8,1\n", false, false).Parse<BoxerMove>();
		Assert.Equal(new[] { "Jab", "Hook" }, moves.ConvertAll(m => m.Name));
		Assert.Equal(8, moves[1].EnergyCost);

		// (false, true): header, no friendly row; the gym power table reads on from the same reader.
		var importer = new CSVImporter("w,RoundScore,KoScore,BonusKO,BonusDefenseNorm,BonusAttackNorm\n"
			+ "LIGHT,10,20,3,0.5,1.5\nMIDDLE,11,21,3,0.5,1.5\nHEAVY,12,22,3,0.5,1.5\n"
			+ "GYMPOWER,,,\nlevel,LIGHT,MIDDLE,HEAVY\n0,1.5,2.5,3.5\n", false, true);
		ScoreParams light = importer.ParseRow<ScoreParams>();
		Assert.Equal("LIGHT", importer.GetString(0));
		Assert.Equal(1.5f, light.BonusAttackNorm);
		// Reading the MIDDLE and HEAVY rows leaves the reader at the GYMPOWER row, where the gym
		// table's Load picks up.
		importer.ParseRow<ScoreParams>();
		importer.ParseRow<ScoreParams>();
		var gym = new GymPowerTable();
		gym.Load(importer);
		Assert.Equal(2.5f, gym.GetIncrement("MIDDLE", 0));
	}

	/// <summary>On a device whose locale writes a decimal comma, the gym power table still reads its dotted values.</summary>
	[Fact]
	public void GymPowerTableReadsItsValuesUnderACommaLocale()
	{
		// The culture is restored in finally so the comma locale cannot leak into other tests.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			var gym = new GymPowerTable();
			gym.Load(new CSVImporter("w,RoundScore\nGYMPOWER,,,\nlevel,LIGHT,MIDDLE,HEAVY\n0,0.010,0.012,0.015\n", false, true));
			Assert.Equal(0.012f, gym.GetIncrement("MIDDLE", 0));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
