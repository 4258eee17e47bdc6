// Stand-in for the game's server: the world marketplace (boxers players put on sale) and the friends' gyms.
namespace GameServer
{
	static class Market
	{
		static int lastSale;

		public static void Map(WebApplication app)
		{
			// The boxer stays in the seller's characters (on_sale) until the sale is completed or restored.
			app.Post("/marketplace/sales/sell", r =>
			{
				J boxer = r.Player.Boxer(r["character"]);
				r.Pay();
				DateTime now = DateTime.UtcNow;
				J sale = new J
				{
					["id"] = "S" + ++lastSale, ["character_id"] = boxer["id"], ["coins"] = r.Int("coins"), ["gems"] = 0, ["promoCode"] = r["promotion"],
					["startDate"] = Store.Time(now), ["endDate"] = Store.Time(now.AddSeconds(Store.Config("MARKETPLACE_WORLD_SECONDS"))), ["sold"] = false,
				};
				boxer["on_sale"] = true;
				r.Player.Sales.Add(sale);
				return sale;
			});
			app.Get("/marketplace/sales/status", r =>
			{
				J sale = Sale(r.Player, r["sale_id"]);
				return new J { ["status"] = (bool)sale["sold"] ? "sold" : Expired(sale) ? "expired" : "active" };
			});
			app.Post("/marketplace/sales/complete", r =>
			{
				J sale = Sale(r.Player, r["sale_id"]);
				if (!(bool)sale["sold"])
					throw new Fail(2003);
				r.Player.Coins += (int)sale["coins"];
				r.Player.Gems += (int)sale["gems"];
				r.Player.Sales.Remove(sale);
				r.Player.Boxers.Remove(r.Player.Boxer(sale["character_id"]));
				return null;
			});
			app.Post("/marketplace/sales/restore", r =>
			{
				J sale = Sale(r.Player, r["sale_id"]);
				if ((bool)sale["sold"])
					throw new Fail(2004);
				r.Player.Sales.Remove(sale);
				r.Player.Boxer(sale["character_id"])["on_sale"] = false;
				return null;
			});
			// Other players' running sales of one weight, by promotion (SellPromotions order: the strongest first),
			// newest first; "limits" pages them from "cursor" (an index), backwards when "prev" is True.
			app.Get("/marketplace/world/browse", r =>
			{
				List<string> promos = Store.Table("SellPromotions").Select(row => row["id"]).ToList();
				List<J> all = Store.Players.Values.Where(p => p != r.Player).SelectMany(p => p.Sales
					.Where(s => !(bool)s["sold"] && !Expired(s))
					.Select(s => new J
					{
						["id"] = s["id"], ["coins"] = s["coins"], ["gems"] = s["gems"], ["startDate"] = s["startDate"], ["endDate"] = s["endDate"],
						["promoCode"] = s["promoCode"], ["sellerID"] = p.Id.ToString(),
						["character"] = p.Boxer(s["character_id"]),
					}))
					.Where(s => (string)((J)s["character"])["weight"] == r["category"])
					.OrderBy(s => promos.IndexOf((string)s["promoCode"])).ThenByDescending(s => Store.Date(s["startDate"])).ToList();
				int limit = r["limits"] != null ? r.Int("limits") : all.Count, start = r.Int("cursor"), end = start + limit;
				if (r["prev"] == "True")
				{
					end = r["cursor"] == "" ? all.Count : start;
					start = Math.Max(0, end - limit);
				}
				end = Math.Min(end, all.Count);
				List<J> page = all.GetRange(start, end - start);
				if (r["prev"] == "True")
					page.Reverse();
				return new J { ["characterList"] = page, ["prevCursor"] = start > 0 ? start.ToString() : "", ["nextCursor"] = end < all.Count ? end.ToString() : "" };
			});
			// The buyer gets a boxer of its own (a new id); the seller's sale is sold until the seller completes it.
			app.Post("/marketplace/world/buy", r =>
			{
				Player seller = Store.Players.GetValueOrDefault(ulong.Parse(r["seller_id"]));
				J sale = seller?.Sales.FirstOrDefault(s => (string)s["id"] == r["sale_id"]);
				if (sale == null || Expired(sale))
					throw new Fail(2003);
				if ((bool)sale["sold"])
					throw new Fail(2004);
				r.Pay();
				sale["sold"] = true;
				J boxer = r.Player.Own(new J(seller.Boxer(sale["character_id"])));
				boxer["id"] = sale["id"] + "_" + r.Player.Id;
				boxer["on_sale"] = false;
				return boxer;
			});
			app.Get("/me/friends/gym", r =>
			{
				Player friend = Store.Players.Values.FirstOrDefault(p => p.FbUserId != null && p.FbUserId == r["friend_id"]);
				return friend == null ? new List<J>() : friend.Gym();
			});
			// The players with those Facebook ids (users: ids separated by commas): gym name and global score.
			app.Post("/me/friends/batch", r =>
			{
				string[] ids = r["users"].Split(',');
				return Store.Players.Values.Where(p => p.FbUserId != null && ids.Contains(p.FbUserId))
					.Select(p => new J { ["fbUserId"] = p.FbUserId, ["name"] = p.Name, ["score"] = p.Scores.GetValueOrDefault("GLOBAL") }).ToList();
			});
		}

		static J Sale(Player p, string id)
		{
			return p.Sales.FirstOrDefault(s => (string)s["id"] == id) ?? throw new Fail(2003);
		}

		static bool Expired(J sale)
		{
			return DateTime.UtcNow >= Store.Date(sale["endDate"]);
		}
	}
}
