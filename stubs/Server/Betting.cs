// Stand-in for the game's server: betting (a set of matches between boxers made from the CharacterShop
// templates, the bet on one of them, the result the client's match reports, the gain by the quotes).
using System.Text.Json;

namespace GameServer
{
	static class Betting
	{
		/// <summary>Matches in a set; hours before a new set once all are played.</summary>
		const int SetSize = 3, WaitHours = 4;

		public static void Map(WebApplication app)
		{
			app.Get("/betting/activity", r => new J { ["betting"] = Set(r.Player), ["current"] = r.Player.Bet });
			app.Post("/betting/bets/{matchId}", r =>
			{
				Player p = r.Player;
				J m = Matches(p).FirstOrDefault(x => (string)x["match_id"] == r["matchId"]);
				// GameFeature.BETTING is bit 0 of the locks the client unlocks through /me/locks.
				if ((p.Locks & 1) == 0 || m == null || (bool)m["played"] || p.Bet != null)
					throw new Fail(500);
				r.Pay();
				p.Bet = new J
				{
					["match_id"] = m["match_id"], ["match_seed"] = Random.Shared.Next(1, int.MaxValue),
					["fighter1"] = m["fighter1"], ["fighter2"] = m["fighter2"], ["fighter"] = r["fighter"], ["bet"] = r.Int("bet"),
					["gain"] = 0, ["winner"] = null, ["match_skip"] = false, ["seen"] = false,
				};
				return p.Bet;
			});
			// The match is played by the client (the activity's seed); the winner is paid bet x quote.
			app.Post("/betting/current/results", r =>
			{
				J b = r.Player.Bet ?? throw new Fail(500);
				JsonElement res = JsonDocument.Parse(r["match_results"]).RootElement;
				J m = Matches(r.Player).First(x => Equals(x["match_id"], b["match_id"]));
				string winner = Id(m[res.GetProperty("winner").GetInt32() == 0 ? "fighter1" : "fighter2"]);
				bool first = (string)b["fighter"] == Id(m["fighter1"]);
				b["winner"] = winner;
				b["gain"] = winner == (string)b["fighter"] ? (int)((int)b["bet"] * (float)m[first ? "quote1" : "quote2"]) : 0;
				b["match_skip"] = res.GetProperty("skip2").GetBoolean();
				b["seen"] = true;
				return Result(b);
			});
			app.Post("/betting/current/completed", r =>
			{
				Player p = r.Player;
				J b = p.Bet;
				if (b == null || !(bool)b["seen"])
					throw new Fail(500);
				int gain = (int)b["gain"];
				p.Coins += gain;
				p.Count("totalBetting", 1);
				p.Count("totalBettingWins", gain > 0 ? 1 : 0);
				p.Count("totalBetSkipped", (bool)b["match_skip"] ? 1 : 0);
				p.Bet = null;
				Matches(p).First(x => Equals(x["match_id"], b["match_id"]))["played"] = true;
				int done = Matches(p).Count(x => (bool)x["played"]);
				if (Matches(p).All(x => (bool)x["played"]))
				{
					p.Betting["completed"] = Store.Time(DateTime.UtcNow);
					p.Betting["unlock_date"] = Store.Time(DateTime.UtcNow.AddHours(WaitHours));
				}
				return new J { ["num_completed"] = done, ["completed"] = p.Betting["completed"], ["unlock_date"] = p.Betting["unlock_date"], ["results"] = Result(b) };
			});
			// A new set before the wait is over, for the gems of QuickSkipBetting.
			app.Post("/betting/unlock", r =>
			{
				r.Pay();
				r.Player.Betting = NewSet();
				return new J { ["data"] = r.Player.Betting };
			});
			// Answers a new set once all matches are played and the wait is over; else the current one.
			app.Get("/betting/new", r =>
			{
				J s = Set(r.Player);
				if (Matches(r.Player).All(x => (bool)x["played"]) && Store.Date(s["unlock_date"]) <= DateTime.UtcNow)
					r.Player.Betting = NewSet();
				return new J { ["data"] = r.Player.Betting };
			});
			app.Post("/betting/reduce", r =>
			{
				r.Reduce(r.Player.Betting, "completed", "unlock_date");
				return null;
			});
		}

		static J Set(Player p)
		{
			return p.Betting ??= NewSet();
		}

		static List<J> Matches(Player p)
		{
			return (List<J>)Set(p)["matches"];
		}

		static string Id(object boxer)
		{
			return (string)((J)boxer)["id"];
		}

		static J Result(J b)
		{
			return new J { ["match_id"] = b["match_id"], ["winner"] = b["winner"], ["gain"] = b["gain"] };
		}

		/// <summary>
		/// One match per weight: two boxers from the weight's shop templates (not the tutorial ones), their
		/// stats varied by up to 25%; each quote pays back 90% of the odds from the boxers' stat shares.
		/// </summary>
		static J NewSet()
		{
			string[] names = Store.Names();
			List<J> matches = new List<J>();
			foreach (var weight in Store.Table("CharacterShop").Where(t => t["flag"] != "TUTORIAL").GroupBy(t => t["weight"]).Take(SetSize))
			{
				Row[] t = weight.ToArray();
				J f1 = Boxer(t[Random.Shared.Next(t.Length)], names), f2 = Boxer(t[Random.Shared.Next(t.Length)], names);
				float s1 = ((List<int>)f1["stats.xp"]).Sum(), s2 = ((List<int>)f2["stats.xp"]).Sum();
				matches.Add(new J
				{
					["match_id"] = Guid.NewGuid().ToString("N"), ["fighter1"] = f1, ["fighter2"] = f2, ["played"] = false,
					["quote1"] = Quote(s1, s2), ["quote2"] = Quote(s2, s1),
				});
			}
			return new J { ["matches"] = matches, ["completed"] = Store.Time(DateTime.UtcNow), ["unlock_date"] = Store.Time(DateTime.UtcNow) };
		}

		static float Quote(float own, float other)
		{
			return MathF.Max(1.05f, MathF.Round(0.9f * (own + other) / own, 2));
		}

		/// <summary>A boxer of the template with a name of the list, no energy, its stats varied by up to 25%.</summary>
		static J Boxer(Row t, string[] names)
		{
			string[] n = names[Random.Shared.Next(names.Length)].Split(';');
			J b = Gym.Template(t, "bet_" + Guid.NewGuid().ToString("N"), n[Random.Shared.Next(2)], n[2]);
			b["energy"] = 0;
			b["stats.xp"] = ((List<int>)b["stats.xp"]).Select(x => x * Random.Shared.Next(75, 126) / 100).ToList();
			return b;
		}
	}
}
