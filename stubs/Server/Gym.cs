// Stand-in for the game's server: the gym's boxers (hire from the catalogue market, slots, looks, item
// upgrades, healing) and the gym of another user.

namespace GameServer
{
	public partial class Player
	{
		/// <summary>The catalogue market's offers (templateId, id, code, expire) until hired or renewed.</summary>
		public List<J> Market = new List<J>();
	}

	static class Gym
	{
		const int OfferHours = 6;
		static int lastId;

		public static void Map(WebApplication app)
		{
			// Each ask renews the offers: one per catalogue template that is neither a tutorial one nor an offer.
			app.Get("/marketplace/base/market", r => r.Player.Market = Store.Table("CharacterShop").Where(t => t["flag"] == "").Select(t => new J
			{
				["templateId"] = t["id"], ["id"] = "O" + ++lastId, ["code"] = t["code"], ["expire"] = Store.Time(DateTime.UtcNow.AddHours(OfferHours)),
			}).ToList());
			// "character" is an offer of the market, or a tutorial template (the first boxer); the price sent is charged.
			app.Post("/marketplace/base/buy", r =>
			{
				Player p = r.Player;
				J offer = p.Market.FirstOrDefault(o => (string)o["id"] == r["character"]);
				Row t = Store.Table("CharacterShop").FirstOrDefault(row => row["id"] == (offer != null ? (string)offer["templateId"] : r["character"]));
				if (t == null || (offer == null && t["flag"] != "TUTORIAL") || offer != null && Store.Date(offer["expire"]) < DateTime.UtcNow)
					throw new Fail(2003);
				r.Pay();
				p.Market.Remove(offer);
				J boxer = p.Own(Boxer(t, r["name"], r["alias"]));
				boxer["nation"] = r["nation"];
				boxer["genCode"] = r["custom"];
				return new J { ["character"] = boxer["id"] };
			});
			app.Post("/me/gym/slots", r =>
			{
				if (r.Player.GymSlots >= Store.Table("BoxerSlots").Count)
					throw new Fail(500);
				r.Pay();
				r.Player.GymSlots++;
				return null;
			});
			// The look (customisation code, which carries the visual items) of one boxer.
			app.Post("/me/gym/visual", r =>
			{
				r.Boxer()["genCode"] = r["code"];
				return null;
			});
			app.Post("/me/upgrade_item", r =>
			{
				if (!r.Player.Inventory.ContainsKey(r["item"]))
					throw new Fail(500);
				r.Pay();
				r.Player.Inventory[r["item"]] = r.Int("itemLevel");
				return null;
			});
			app.Post("/me/character/heal/now", r =>
			{
				J boxer = r.Boxer();
				if (!boxer.ContainsKey("injury"))
					throw new Fail(500);
				r.Pay();
				boxer.Remove("injury");
				return null;
			});
			// A rewarded video moves the injury's start and end earlier by reduce_time seconds.
			app.Post("/me/character/heal/reduce", r =>
			{
				r.Reduce((J)r.Boxer().GetValueOrDefault("injury") ?? throw new Fail(500), "start", "end");
				return null;
			});
			app.Get("/users/gym", r =>
			{
				Player user = Store.Players.GetValueOrDefault(ulong.Parse(r["user_id"])) ?? throw new Fail(500);
				return user.Gym();
			});
		}

		/// <summary>A new boxer of a CharacterShop template for a gym: full energy, its stats' xp as its training xp.</summary>
		public static J Boxer(Row t, string name, string alias)
		{
			J b = Template(t, "C" + ++lastId, name, alias);
			b["created"] = Store.Time(DateTime.UtcNow);
			b["on_sale"] = false;
			b["energy"] = Store.Config("ENERGYMAX");
			b["training.xp"] = ((List<int>)b["stats.xp"]).Sum();
			return b;
		}

		/// <summary>The boxers' stats, as the client names them.</summary>
		public static readonly string[] Stats = { "agility", "attack", "defense", "stamina", "strength" };

		/// <summary>A boxer of a CharacterShop template as the client's Character.FromJSON reads it: the template's stats, no training xp, no career.</summary>
		public static J Template(Row t, string id, string name, string alias)
		{
			return new J
			{
				["id"] = id, ["name"] = name, ["alias"] = alias, ["weight"] = t["weight"], ["nation"] = Store.Table("Nations")[0]["id"],
				["genCode"] = t["code"], ["max_items_slot"] = 1, ["level.xp"] = Store.Int(t, "level"), ["training.xp"] = 0,
				["stats.name"] = Stats.ToList(), ["stats.xp"] = Stats.Select(s => Store.Int(t, "stats." + s)).ToList(),
				["career"] = new J
				{
					["totalWins"] = 0, ["totalLosses"] = 0, ["totalWinsKO"] = 0, ["totalLossesKO"] = 0, ["totalRounds"] = 0,
					["totalCoins"] = 0, ["totalGems"] = 0, ["tournamentWins"] = 0, ["belts"] = new List<object>(),
				},
			};
		}
	}
}
