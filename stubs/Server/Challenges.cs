// Stand-in for the game's server: arena challenges. A boxer's set for its level category comes from the
// Challenges table (one row per challenge, the tutorial's too) with the ChallengesMod_WEIGHT/_TOURNAMENT
// rows of its weight and the player's tier applied as the client's ChallengeDescription.ApplyModifiers
// does; the opponents are CharacterShop templates of the boxer's weight brought to the match's level.
// Each boxer's set and running challenge are kept in the /challenges/matches/running shape; costs, match
// stats, XP, belts and the prize are applied to the player and the boxer as the client applies them.
using System.Globalization;
using System.Text.Json;

namespace GameServer
{
	static class Challenges
	{
		const int ACTIVE = 0x1, PROGRESS = 0x2, LOST = 0x4, WON = 0x10, NEW = 0x20;
		const string TUTORIAL = "TUTORIAL";

		public static void Map(WebApplication app)
		{
			// One set per boxer of the gym (an empty one for a boxer without): the career screens read each boxer's list.
			app.Get("/challenges/matches/running", r => r.Player.Boxers.Select(b => r.Player.Challenges.FirstOrDefault(s => (string)s["boxer_id"] == (string)b["id"]) ?? Empty(b["id"])).ToList());
			// The boxer's set is made anew when it holds none of the asked category (a new boxer or a level up).
			app.Get("/challenges/matches/new", r =>
			{
				J set = Set(r), boxer = r.Boxer(1);
				string cat = r["container_id"];
				if (!List(set).Any(c => (string)Data(c)["category"] == cat))
				{
					int level = int.Parse(cat.Substring(cat.LastIndexOf('_') + 1));
					set["challenges"] = Store.Table("Challenges").Where(t => t["id"] != "TUTORIAL_CHALLENGE").Select(t => Make(r.Player, boxer, t, cat, level)).ToList();
				}
				return new J { ["boxer_id"] = set["boxer_id"], ["challenges"] = set["challenges"] };
			});
			app.Post("/challenges/arena/tutorial", r =>
			{
				J set = Set(r), c = Make(r.Player, r.Boxer(1), Store.Table("Challenges").First(t => t["id"] == r["challenge_id"]), TUTORIAL, 0);
				set["challenges"] = new List<J> { c };
				Start(set, c);
				Status(c)["match_seed"] = (long)Random.Shared.Next();
				return c;
			});
			app.Post("/challenges/arena/start", r =>
			{
				J set = Set(r), c = Challenge(r), boxer = r.Boxer(1);
				if (c.ContainsKey("unlock_date") && Store.Date(c["unlock_date"]) > DateTime.UtcNow)
					throw new Fail(1);
				r.Pay(boxer, (int)((J)Data(c)["cost"])["energy"]);
				Start(set, c);
				return Status(c);
			});
			app.Post("/challenges/match/start", r =>
			{
				J c = Running(r);
				c["bits"] = ACTIVE | PROGRESS;
				return new J { ["match_seed"] = Status(c)["match_seed"] = (long)Random.Shared.Next() };
			});
			app.Post("/challenges/match/results", r =>
			{
				SetResults(Running(r), r);
				return null;
			});
			// The boxer's career and the player's stats count the match as the client counts them; a lost match
			// ends the challenge, winning the last one wins it. The boxer's fight items are used up, as the client clears them.
			app.Post("/challenges/match/completed", r =>
			{
				J c = Running(r), boxer = r.Boxer(1), career = (J)boxer["career"];
				boxer["fight_items"] = new List<object>();
				JsonElement m = SetResults(c, r);
				int next = r.Int("match_id") + 1, rounds = m.GetProperty("roundResults").GetArrayLength();
				bool won = m.GetProperty("winner").GetInt32() == 0, ko = m.GetProperty("ko").GetBoolean(), last = won && next == (int)Data(c)["num_matches"];
				foreach (string k in won ? new[] { "totalWins", "tournamentWins" } : new[] { "totalLosses" })
					Add(career, k, 1);
				Add(career, "totalRounds", rounds);
				Add(career, won ? "totalWinsKO" : "totalLossesKO", ko ? 1 : 0);
				r.Player.Count("totalMatchArena", 1);
				r.Player.Count(won ? "totalWins" : "totalLosses", 1);
				r.Player.Count(won ? "totalWinsKO" : "totalLossesKO", ko ? 1 : 0);
				r.Player.Count("totalArenaWins", won ? 1 : 0);
				r.Player.Count("totalRounds", rounds);
				Status(c)["next_match"] = next;
				c["bits"] = ACTIVE | (won ? 0 : LOST) | (last ? WON : 0);
				return new J { ["challenge_lost"] = !won, ["challenge_won"] = last, ["next_match"] = next };
			});
			// XP: a tenth of the base score of the matches fought, capped at the top level's XP; each level it reaches
			// raises the gym power by the score table's increment (the client's GymPower.UpdatePower). A belt when the
			// boxer's wins reach the next one's victories for its weight. The prize when won. The challenge then
			// comes back with new opponents (but a rematch), locked for its recovery time.
			app.Post("/challenges/arena/completed", r =>
			{
				Player p = r.Player;
				J set = Set(r), c = Running(r), boxer = r.Boxer(1), career = (J)boxer["career"], d = Data(c);
				string weight = (string)boxer["weight"];
				List<JsonElement> results = ((List<object>)c["results"]).Cast<JsonElement>().ToList();
				int[] levels = Levels(weight);
				int xp = Convert.ToInt32(boxer["level.xp"]), earned = Math.Min(results.Sum(m => m.GetProperty("matchScoreBase").GetInt32()) / 10, levels[^1] - xp);
				boxer["level.xp"] = xp + earned;
				// The client's level: the levels whose XP it reaches, the top one's XP giving the level before.
				Func<int, int> level = x => Math.Min(levels.Count(l => l <= x), levels.Length - 1);
				for (int l = level(xp) + 1; l <= level(xp + earned); l++)
					p.GymPower += Store.GymPower(weight, l);
				List<object> belts = ((IEnumerable<object>)career.GetValueOrDefault("belts") ?? new object[0]).ToList();
				Row belt = Store.Table("ChallengeBelts").ElementAtOrDefault(belts.Count);
				List<string> earnedBelts = new List<string>();
				if (belt != null && Convert.ToInt32(career.GetValueOrDefault("tournamentWins")) >= Store.Int(belt, "victories." + weight))
				{
					earnedBelts.Add(belt["id"]);
					belts.Add(belt["id"]);
					career["belts"] = belts;
					boxer["max_items_slot"] = Math.Min(4, Convert.ToInt32(boxer["max_items_slot"]) + Store.Int(belt, "inc_slot"));
					p.Count("totalBelts", 1);
					p.Count("total" + (belt["id"].EndsWith("GOLD") ? "Gold" : belt["id"].EndsWith("SILVER") ? "Silver" : "Bronze") + weight, 1);
				}
				if (((int)c["bits"] & WON) != 0)
				{
					J prize = ((List<J>)d["prizes"])[0];
					int coins = (int)prize["coins"], gems = (int)prize["gems"];
					p.Coins += coins;
					p.Gems += gems;
					Add(career, "totalCoins", coins);
					Add(career, "totalGems", gems);
					p.Count("totalCoins", coins);
					p.Count("totalGems", gems);
				}
				int score = results.Sum(m => m.GetProperty("matchScore").GetInt32());
				p.Count("GLOBAL", score, p.Scores);
				p.Count(weight, score, p.Scores);
				set["current"] = "";
				int lost = ((int)c["bits"] & LOST) != 0 ? results.Count - 1 : -1;
				string beaten = lost < 0 ? null : ((List<string>)c["fights"])[lost];
				Reset(c, boxer, NEW);
				// A lost challenge comes back with the opponent who won at that match, as a rematch (its change button).
				if (lost >= 0)
				{
					((List<string>)c["fights"])[lost] = beaten;
					((bool[])Status(c)["rematch"])[lost] = true;
				}
				DateTime now = DateTime.UtcNow;
				c["unlock_start"] = Store.Time(now);
				c["unlock_date"] = Store.Time(now.AddSeconds((int)d["recovery_time"]));
				return new J
				{
					["scores"] = new J { ["GLOBAL"] = p.Scores["GLOBAL"], [weight] = p.Scores[weight] }, ["earn_belts"] = earnedBelts,
					["earnedXp"] = earned, ["next_challenge"] = c,
				};
			});
			app.Post("/challenges/arena/change_match", r =>
			{
				J c = Challenge(r);
				int i = r.Int("match_id");
				r.Pay();
				((bool[])Status(c)["rematch"])[i] = false;
				return new J { ["data"] = ((List<string>)c["fights"])[i] = Opponent(c, r.Boxer(1), i) };
			});
			app.Post("/challenges/arena/quick_unlock", r =>
			{
				J c = Challenge(r);
				r.Pay();
				c.Remove("unlock_date");
				c.Remove("unlock_start");
				return null;
			});
			// A rewarded video moves the lock's start and end earlier by reduce_time seconds.
			app.Post("/challenges/arena/quick_reduce", r =>
			{
				r.Reduce(Challenge(r), "unlock_date", "unlock_start");
				return null;
			});
		}

		/// <summary>The boxer's entry of the running list, made on its first use.</summary>
		static J Set(Req r)
		{
			string id = (string)r.Boxer(1)["id"];
			J set = r.Player.Challenges.FirstOrDefault(s => (string)s["boxer_id"] == id);
			if (set == null)
				r.Player.Challenges.Add(set = Empty(id));
			return set;
		}

		static J Empty(object boxerId)
		{
			return new J { ["boxer_id"] = boxerId, ["challenges"] = new List<J>(), ["current"] = "" };
		}

		/// <summary>The XP of each level for the weight (BoxerLevels: level 1 at the first).</summary>
		static int[] Levels(string weight)
		{
			return Store.Table("BoxerLevels").Select(t => Store.Int(t, weight)).ToArray();
		}

		static List<J> List(J set) { return (List<J>)set["challenges"]; }

		static J Data(J c) { return (J)c["data"]; }

		static J Status(J c) { return (J)c["status"]; }

		static J Challenge(Req r)
		{
			return List(Set(r)).FirstOrDefault(c => (string)Data(c)["challenge_id"] == r["challenge_id"]) ?? throw new Fail(1);
		}

		/// <summary>The boxer's running challenge, which must be the one asked.</summary>
		static J Running(Req r)
		{
			if ((string)Set(r)["current"] != r["challenge_id"])
				throw new Fail(1);
			return Challenge(r);
		}

		static void Start(J set, J c)
		{
			c["bits"] = ACTIVE;
			c["results"] = new List<object>();
			c.Remove("unlock_date");
			c.Remove("unlock_start");
			J status = Status(c);
			status["next_match"] = 0;
			status["challenge_seed"] = (long)Random.Shared.Next();
			set["current"] = Data(c)["challenge_id"];
		}

		/// <summary>The match_results sent, kept at match_id for a resumed challenge.</summary>
		static JsonElement SetResults(J c, Req r)
		{
			List<object> results = (List<object>)c["results"];
			JsonElement m = JsonSerializer.Deserialize<JsonElement>(r["match_results"]);
			int i = r.Int("match_id");
			if (i < results.Count)
				results[i] = m;
			else
				results.Add(m);
			return m;
		}

		static J Make(Player p, J boxer, Row t, string cat, int level)
		{
			Row[] mods = Store.Table("ChallengesMod_WEIGHT").Concat(Store.Table("ChallengesMod_TOURNAMENT")).Where(m => m["id"] == (string)boxer["weight"] || m["id"] == p.Tier).ToArray();
			Func<string, float> factor = col => mods.Aggregate(1f, (f, m) => f * float.Parse(m[col], CultureInfo.InvariantCulture));
			Func<string, int> plus = col => mods.Sum(m => Store.Int(m, col));
			int coins = (int)(Store.Int(t, "prizes.coins") * (level + 1) * factor("prizes.coins1"));
			if (coins > 100)
				coins = (coins + 50) / 100 * 100;
			J c = new J
			{
				["data"] = new J
				{
					["challenge_id"] = (cat == TUTORIAL ? "" : cat + "_") + t["id"], ["desc_id"] = t["id"], ["category"] = cat,
					["num_matches"] = Store.Int(t, "num_matches"), ["limit_level"] = level, ["stars"] = Store.Int(t, "stars"),
					["quick"] = new J { ["coins"] = 0, ["gems"] = Store.Int(t, "quick.gems") + plus("quick.gems") },
					["quickskipads"] = Store.Int(t, "quickskipads"), ["changeMatchCost"] = Store.Int(t, "changeMatchCost") + plus("changeMatchCost"),
					["cost"] = new J
					{
						["coins"] = Store.Int(t, "cost.coins"), ["gems"] = Store.Int(t, "cost.gems"),
						["energy"] = Math.Min((int)(Store.Int(t, "cost.energy") * factor("cost.energy")), Store.Config("CAP_COST_ENERGY_CHALLENGE")),
					},
					["prizes"] = new List<J> { new J { ["coins"] = coins, ["gems"] = (int)(Store.Int(t, "prizes.gems") * factor("prizes.gems1")) } },
					["recovery_time"] = (int)(Store.Int(t, "recovery_time") * factor("recovery_time")),
				},
				["status"] = new J(),
			};
			return Reset(c, boxer, 0);
		}

		/// <summary>Not started, with an opponent for each match.</summary>
		static J Reset(J c, J boxer, int bits)
		{
			int n = (int)Data(c)["num_matches"];
			c["bits"] = bits;
			c["results"] = new List<object>();
			c["status"] = new J { ["next_match"] = 0, ["challenge_seed"] = 0L, ["match_seed"] = 0L, ["rematch"] = new bool[n] };
			c["fights"] = Enumerable.Range(0, n).Select(i => Opponent(c, boxer, i)).ToList();
			return c;
		}

		/// <summary>
		/// A JSON-encoded Character: a template of the boxer's weight (the tutorial's in turn, else one at random)
		/// at level limit_level + stars - 2 + match (1 to 10), its stats' XP scaled by that level over the template's.
		/// </summary>
		static string Opponent(J c, J boxer, int i)
		{
			J d = Data(c);
			bool tutorial = (string)d["category"] == TUTORIAL;
			string weight = (string)boxer["weight"];
			List<Row> pool = Store.Table("CharacterShop").Where(t => t["weight"] == weight && (t["flag"] == TUTORIAL) == tutorial).ToList();
			Row t = pool[tutorial ? i % pool.Count : Random.Shared.Next(pool.Count)];
			int[] levels = Levels(weight);
			int level = Math.Clamp((int)d["limit_level"] + (int)d["stars"] - 2 + i, 1, 10), from = Math.Max(1, levels.Count(x => x <= Store.Int(t, "level")));
			J o = Gym.Boxer(t, t["id"], "#" + (i + 1));
			o["nation"] = Store.Table("Nations")[Random.Shared.Next(Store.Table("Nations").Count)]["id"];
			o["level.xp"] = levels[level - 1];
			o["stats.xp"] = ((List<int>)o["stats.xp"]).Select(x => x * level / from).ToList();
			return JsonSerializer.Serialize(o);
		}

		static void Add(J j, string key, int n)
		{
			j[key] = Convert.ToInt32(j.GetValueOrDefault(key)) + n;
		}
	}
}
