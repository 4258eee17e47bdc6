// Stand-in for the game's server: the world marketplace (boxers players put on sale) and the friends' gyms.
using System.Globalization;
using System.IO;

namespace GameServer
{
	static class Market
	{
		const string TimeFormat = "yyyy/M/d HH:mm:ss";
		static int lastSale;

		public static void Map(WebApplication app)
		{
			// The boxer stays in the seller's characters (on_sale) until the sale is completed or restored.
			app.Post("/marketplace/sales/sell", r =>
			{
				J boxer = Boxer(r.P, r["character"]);
				Charge(r);
				DateTime now = DateTime.UtcNow;
				J sale = new J
				{
					["id"] = "S" + ++lastSale, ["character_id"] = boxer["id"], ["coins"] = r.Int("coins"), ["gems"] = 0, ["promoCode"] = r["promotion"],
					["startDate"] = Time(now), ["endDate"] = Time(now.AddSeconds(SaleSeconds())), ["sold"] = false,
				};
				boxer["on_sale"] = true;
				r.P.Sales.Add(sale);
				return sale;
			});
			app.Get("/marketplace/sales/status", r =>
			{
				J sale = Sale(r.P, r["sale_id"]);
				return new J { ["status"] = (bool)sale["sold"] ? "sold" : Expired(sale) ? "expired" : "active" };
			});
			app.Post("/marketplace/sales/complete", r =>
			{
				J sale = Sale(r.P, r["sale_id"]);
				if (!(bool)sale["sold"])
					throw new Fail(2003);
				r.P.Coins += (int)sale["coins"];
				r.P.Gems += (int)sale["gems"];
				r.P.Sales.Remove(sale);
				r.P.Boxers.Remove(Boxer(r.P, sale["character_id"]));
				return null;
			});
			app.Post("/marketplace/sales/restore", r =>
			{
				J sale = Sale(r.P, r["sale_id"]);
				if ((bool)sale["sold"])
					throw new Fail(2004);
				r.P.Sales.Remove(sale);
				Boxer(r.P, sale["character_id"])["on_sale"] = false;
				return null;
			});
			// Other players' running sales of one weight, by promotion (SellPromotions order: the strongest first),
			// newest first; "limits" pages them from "cursor" (an index), backwards when "prev" is True.
			app.Get("/marketplace/world/browse", r =>
			{
				List<string> promos = Store.Table("SellPromotions").Select(row => row["id"]).ToList();
				List<J> all = Store.Players.Values.Where(p => p != r.P).SelectMany(p => p.Sales
					.Where(s => !(bool)s["sold"] && !Expired(s))
					.Select(s => new J
					{
						["id"] = s["id"], ["coins"] = s["coins"], ["gems"] = s["gems"], ["startDate"] = s["startDate"], ["endDate"] = s["endDate"],
						["promoCode"] = s["promoCode"], ["sellerID"] = p.Id.ToString(), ["sold"] = false, ["hired"] = false,
						["character"] = Boxer(p, s["character_id"]),
					}))
					.Where(s => (string)((J)s["character"])["weight"] == r["category"])
					.OrderBy(s => promos.IndexOf((string)s["promoCode"])).ThenByDescending(s => Date(s["startDate"])).ToList();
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
				Charge(r);
				sale["sold"] = true;
				J boxer = new J(Boxer(seller, sale["character_id"]));
				boxer["id"] = sale["id"] + "_" + r.P.Id;
				boxer["on_sale"] = false;
				boxer["user"] = r.P.Id.ToString();
				boxer["user_name"] = r.P.Name;
				r.P.Boxers.Add(boxer);
				return boxer;
			});
			app.Get("/me/friends/gym", r =>
			{
				Player friend = Store.Players.Values.FirstOrDefault(p => p.FbUserId != null && p.FbUserId == r["friend_id"]);
				return friend == null ? new List<J>() : friend.Boxers.Where(b => !(b.GetValueOrDefault("on_sale") is true)).ToList();
			});
		}

		static J Boxer(Player p, object id)
		{
			return p.Boxers.FirstOrDefault(b => b["id"].ToString() == id.ToString());
		}

		static J Sale(Player p, string id)
		{
			return p.Sales.FirstOrDefault(s => (string)s["id"] == id) ?? throw new Fail(2003);
		}

		/// <summary>Takes what the client says it pays (cost.coins, cost.gems); error 90 when the balance is short.</summary>
		static void Charge(Req r)
		{
			int coins = r.Int("cost.coins"), gems = r.Int("cost.gems");
			if (coins > r.P.Coins || gems > r.P.Gems)
				throw new Fail(500, 90);
			r.P.Coins -= coins;
			r.P.Gems -= gems;
		}

		static string Time(DateTime t)
		{
			return t.ToString(TimeFormat, CultureInfo.InvariantCulture);
		}

		static bool Expired(J sale)
		{
			return DateTime.UtcNow >= Date(sale["endDate"]);
		}

		static DateTime Date(object time)
		{
			return DateTime.ParseExact((string)time, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		/// <summary>How long a sale runs: MARKETPLACE_WORLD_SECONDS of the game's configuration.</summary>
		static int SaleSeconds()
		{
			string line = File.ReadAllLines(Path.Combine(Store.DataDir, "GameConfiguration.txt")).First(l => l.StartsWith("MARKETPLACE_WORLD_SECONDS,"));
			return int.Parse(line.Split(',')[1]);
		}
	}
}
