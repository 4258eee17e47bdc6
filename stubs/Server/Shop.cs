// Stand-in for the game's server: the item shop and the coin packs.
namespace GameServer
{
	static class Shop
	{
		public static void Map(WebApplication app)
		{
			app.Get("/shop/stocks", r => Store.Stocks);
			// An item of the Items table (id = weight_id) for the boxer character_id: energy restores its energy by the
			// item's percent, boosts add the item's boost to training training_id, fight items go to its fight items,
			// visual items to the player's inventory (level 0). Answers the stock left (-1: not limited).
			app.Post("/shop/items/{kind}/{id}", r =>
			{
				string id = r["id"], kind = r["kind"];
				Row item = Store.Table("Items").FirstOrDefault(row => Store.Key(row) == id);
				J boxer = r.Player.Boxer(r["character_id"]);
				int stock = Store.Stocks.GetValueOrDefault(id, -1);
				if (item == null || stock == 0 || boxer == null && kind != "visual")
					throw new Fail(2003);
				r.Pay();
				int value = Store.Int(item, "action1value.0");
				if (kind == "energy")
					boxer["energy"] = Convert.ToInt32(boxer.GetValueOrDefault("energy") ?? 0) + value * Store.Config("ENERGYMAX") / 100;
				else if (kind == "boosts")
				{
					J boosts = boxer.GetValueOrDefault("training_boosts") as J ?? new J();
					J boost = boosts.GetValueOrDefault(r["training_id"]) as J ?? new J();
					Row action = Store.Table("Actions").First(a => a["id"] == item["action1"]);
					foreach (string stat in Gym.Stats)
						if (Store.Int(action, "stats." + stat) != 0)
							boost[stat] = Math.Max(Convert.ToInt32(boost.GetValueOrDefault(stat) ?? 0), value);
					boosts[r["training_id"]] = boost;
					boxer["training_boosts"] = boosts;
				}
				else if (kind == "fight")
					boxer["fight_items"] = ((boxer.GetValueOrDefault("fight_items") as System.Collections.IEnumerable)?.Cast<object>() ?? new object[0]).Append(id).ToList();
				else
					r.Player.Inventory[id] = 0;
				if (stock > 0)
					Store.Stocks[id] = --stock;
				return new J { ["stock"] = stock };
			});
			// Coins for gems: the pack's coins (CreditsShop quantity) for the gems the client pays.
			app.Post("/shop/packs/coins/{packId}", r =>
			{
				Row pack = Store.Table("CreditsShop").FirstOrDefault(row => row["id"] == r["packId"] && row["type"] == "coins") ?? throw new Fail(2003);
				r.Pay();
				r.Player.Coins += Store.Int(pack, "quantity");
				return null;
			});
		}
	}
}
