// Stand-in for the game's server: the gym's boxers (hire from the catalogue market, slots, looks, item
// upgrades, healing) and the gym of another user.
using System.Globalization;
using System.IO;

namespace GameServer
{
	public partial class Player
	{
		/// <summary>The catalogue market's offers (templateId, id, code, expire) until hired or renewed.</summary>
		public List<J> Market = new List<J>();
	}

	static class Gym
	{
		const string TimeFormat = "yyyy/M/d HH:mm:ss";
		const int OfferHours = 6;
		static int lastId;

		public static void Map(WebApplication app)
		{
			// Each ask renews the offers: one per catalogue template that is neither a tutorial one nor an offer.
			app.Get("/marketplace/base/market", r => r.P.Market = Store.Table("CharacterShop").Where(t => t["flag"] == "").Select(t => new J
			{
				["templateId"] = t["id"], ["id"] = "O" + ++lastId, ["code"] = t["code"], ["expire"] = Time(DateTime.UtcNow.AddHours(OfferHours)),
			}).ToList());
			// "character" is an offer of the market, or a tutorial template (the first boxer); the template's price is charged.
			app.Post("/marketplace/base/buy", r =>
			{
				Player p = r.P;
				J offer = p.Market.FirstOrDefault(o => (string)o["id"] == r["character"]);
				Row t = Store.Table("CharacterShop").FirstOrDefault(row => row["id"] == (offer != null ? (string)offer["templateId"] : r["character"]));
				if (t == null || (offer == null && t["flag"] != "TUTORIAL") || offer != null && Time((string)offer["expire"]) < DateTime.UtcNow)
					throw new Fail(2003);
				Pay(p, Store.Int(t, "coins"), Store.Int(t, "gems"));
				p.Market.Remove(offer);
				J boxer = Boxer(t, r["name"], r["alias"]);
				boxer["nation"] = r["nation"];
				boxer["genCode"] = r["custom"];
				boxer["user"] = p.Id.ToString();
				boxer["user_name"] = p.Name;
				p.Boxers.Add(boxer);
				return new J { ["character"] = boxer["id"], ["stocks"] = new J() };
			});
			app.Post("/me/gym/slots", r =>
			{
				if (r.P.GymSlots >= Store.Table("BoxerSlots").Count)
					throw new Fail(500);
				Pay(r.P, r.Int("cost.coins"), r.Int("cost.gems"));
				r.P.GymSlots++;
				return null;
			});
			// The look (customisation code, which carries the visual items) of one boxer.
			app.Post("/me/gym/visual", r =>
			{
				Boxer(r)["genCode"] = r["code"];
				return null;
			});
			app.Post("/me/upgrade_item", r =>
			{
				if (!r.P.Inventory.ContainsKey(r["item"]))
					throw new Fail(500);
				Pay(r.P, r.Int("cost.coins"), r.Int("cost.gems"));
				r.P.Inventory[r["item"]] = r.Int("itemLevel");
				return null;
			});
			app.Post("/me/character/heal/now", r =>
			{
				J boxer = Boxer(r);
				if (!boxer.ContainsKey("injury"))
					throw new Fail(500);
				Pay(r.P, r.Int("cost.coins"), r.Int("cost.gems"));
				boxer.Remove("injury");
				return null;
			});
			// A rewarded video moves the injury's start and end earlier by reduce_time seconds.
			app.Post("/me/character/heal/reduce", r =>
			{
				J injury = (J)Boxer(r).GetValueOrDefault("injury") ?? throw new Fail(500);
				foreach (string k in new[] { "start", "end" })
					injury[k] = Time(Time((string)injury[k]).AddSeconds(-r.Int("reduce_time")));
				return null;
			});
			app.Get("/users/gym", r =>
			{
				Player user = Store.Players.GetValueOrDefault(ulong.Parse(r["user_id"])) ?? throw new Fail(500);
				return user.Boxers.Where(b => !(b.GetValueOrDefault("on_sale") is true)).ToList();
			});
		}

		/// <summary>A new boxer of a CharacterShop template, as the client's Character.FromJSON reads it.</summary>
		public static J Boxer(Row t, string name, string alias)
		{
			string[] stats = { "agility", "attack", "defense", "stamina", "strength" };
			return new J
			{
				["id"] = "C" + ++lastId, ["name"] = name, ["alias"] = alias, ["weight"] = t["weight"], ["nation"] = Store.Table("Nations")[0]["id"],
				["genCode"] = t["code"], ["created"] = Time(DateTime.UtcNow), ["max_items_slot"] = 1, ["on_sale"] = false, ["energy"] = Config("ENERGYMAX"),
				["level.xp"] = Store.Int(t, "level"), ["training.xp"] = stats.Sum(s => Store.Int(t, "stats." + s)),
				["stats.name"] = stats.ToList(), ["stats.xp"] = stats.Select(s => Store.Int(t, "stats." + s)).ToList(),
				["career"] = new J
				{
					["totalWins"] = 0, ["totalLosses"] = 0, ["totalWinsKO"] = 0, ["totalLossesKO"] = 0, ["totalRounds"] = 0,
					["totalCoins"] = 0, ["totalGems"] = 0, ["tournamentWins"] = 0, ["belts"] = new List<object>(),
				},
			};
		}

		static J Boxer(Req r)
		{
			return r.P.Boxers.FirstOrDefault(b => (string)b["id"] == r["character_id"]) ?? throw new Fail(500);
		}

		/// <summary>Error 90 when the balance is short.</summary>
		static void Pay(Player p, int coins, int gems)
		{
			if (coins > p.Coins || gems > p.Gems)
				throw new Fail(500, 90);
			p.Coins -= coins;
			p.Gems -= gems;
		}

		static int Config(string key)
		{
			return int.Parse(File.ReadLines(Path.Combine(Store.DataDir, "GameConfiguration.txt")).First(l => l.StartsWith(key + ",")).Split(',')[1]);
		}

		static string Time(DateTime t)
		{
			return t.ToString(TimeFormat, CultureInfo.InvariantCulture);
		}

		static DateTime Time(string t)
		{
			return DateTime.ParseExact(t, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}
	}
}
