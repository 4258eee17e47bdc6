// Stand-in for the game's server: tournaments (a group of players of one tier ranked by the GLOBAL
// score they gain until the end; the final group pays, promotes or drops).
using System.Globalization;

namespace GameServer
{
	public partial class Player
	{
		/// <summary>The tournament's participants (the player among them) with their GLOBAL score at the join.</summary>
		public List<(Player Player, int Initial)> Rivals;
		public DateTime TournamentEnd;
		/// <summary>Why the player is in his tier (the last redeem's outcome), sent with the next join; -1 none.</summary>
		public int TierCondition = -1;
		/// <summary>A computer-made player, filling the groups.</summary>
		public bool Bot;
	}

	static class Tournament
	{
		const int Size = 10;
		static readonly TimeSpan Length = TimeSpan.FromDays(1);
		/// <summary>Groups by rank: first, last, promotes, drops, base coins and gems (times the tier's prize multipliers).</summary>
		static readonly (string Id, int Min, int Max, bool Up, bool Down, int Coins, int Gems)[] groups =
		{
			("TNM_GROUP_PROMOTED", 1, 3, true, false, 1000, 10), ("TNM_GROUP_SAME", 4, 7, false, false, 300, 0), ("TNM_GROUP_DROPPED", 8, 10, false, true, 0, 0),
		};

		public static void Map(WebApplication app)
		{
			// Null until the player joins one (the client then keeps no tournament).
			app.Get("/tournament/status", r => Refresh(r.Player));
			app.Post("/tournament/join", r => Refresh(r.Player) ?? Join(r.Player));
			app.Get("/tournament/ranking", r => Refresh(r.Player)["participants"]);
			app.Post("/tournament/complete", r =>
			{
				J t = Refresh(r.Player);
				if ((int)t["bits"] != 2)
					return new J();
				t["finalGroup"] = FinalGroup(r.Player);
				return new J { ["finalGroup"] = t["finalGroup"], ["participants"] = t["participants"] };
			});
			app.Post("/tournament/redeem", r => Redeem(r.Player));
			app.Get("/ranking/{tab}/top", r => Ranked(r["tab"]).Take(r.Int("count")).Select((p, i) => new J
			{
				["rank"] = i + 1, ["score"] = p.Scores.GetValueOrDefault(r["tab"]), ["userId"] = p.Id, ["name"] = p.Name, ["fbUserId"] = p.FbUserId == null ? null : "fb_" + p.FbUserId,
			}).ToList());
			app.Get("/ranking/{tab}/myrank", r => new J { ["rank"] = Ranked(r["tab"]).IndexOf(r.Player) + 1, ["score"] = r.Player.Scores.GetValueOrDefault(r["tab"]) });
		}

		/// <summary>The tiers in order (TournamentTiers has no label row).</summary>
		static List<string> Tiers()
		{
			return Store.Table("TournamentTiers", false).Select(t => t["ID"]).ToList();
		}

		/// <summary>The players with a score in tab, best first.</summary>
		static List<Player> Ranked(string tab)
		{
			return Store.Players.Values.Where(p => p.Scores.GetValueOrDefault(tab) > 0).OrderByDescending(p => p.Scores[tab]).ToList();
		}

		/// <summary>
		/// A new group in the player's tier: other players of that tier, then computer-made ones (a name from
		/// the names list, a catalogue boxer, a score), the player last.
		/// </summary>
		static J Join(Player p)
		{
			List<string> tiers = Tiers();
			p.Tier = p.Tier ?? tiers[0];
			Row mod = Store.Table("ChallengesMod_TOURNAMENT").First(m => m["id"] == p.Tier);
			Func<string, double> x = col => double.Parse(mod[col], CultureInfo.InvariantCulture);
			p.Rivals = Store.Players.Values.Where(o => o != p && (o.Tier ?? tiers[0]) == p.Tier).Take(Size - 1).Select(o => (o, o.Bot ? 0 : o.Scores.GetValueOrDefault("GLOBAL"))).ToList();
			string[] names = Store.Names();
			List<Row> boxers = Store.Table("CharacterShop").Where(b => b["flag"] == "").ToList();
			while (p.Rivals.Count < Size - 1)
			{
				string[] n = names[Random.Shared.Next(names.Length)].Split(';');
				Player bot = Store.Create();
				bot.Bot = true;
				bot.Tier = p.Tier;
				bot.Name = n[0] + " " + n[2].Trim();
				bot.Scores["GLOBAL"] = Random.Shared.Next(50, 500) * 10 * (tiers.IndexOf(p.Tier) + 1);
				Boxer(bot, boxers[Random.Shared.Next(boxers.Count)], n[0], n[2].Trim());
				p.Rivals.Add((bot, 0));
			}
			p.Rivals.Add((p, p.Scores.GetValueOrDefault("GLOBAL")));
			// On a whole second, as the client reads the end date.
			DateTime now = DateTime.UtcNow.AddTicks(-(DateTime.UtcNow.Ticks % TimeSpan.TicksPerSecond));
			p.TournamentEnd = now + Length;
			p.Tournament = new J
			{
				["tier"] = p.Tier, ["startDate"] = Store.Time(now), ["endDate"] = Store.Time(p.TournamentEnd), ["finalGroup"] = -1, ["bits"] = 1,
				["groups"] = groups.Select(g => new J
				{
					["ID"] = g.Id, ["RankMin"] = g.Min, ["RankMax"] = g.Max, ["PromoteNext"] = g.Up && p.Tier != tiers[^1], ["DegradePrev"] = g.Down && p.Tier != tiers[0],
					["AwardedCoins"] = (int)(g.Coins * x("prizes.coins1")), ["AwardedBucks"] = (int)(g.Gems * x("prizes.gems1")),
				}).ToList(),
			};
			if (p.TierCondition >= 0)
				p.Tournament["condition"] = p.TierCondition;
			return Refresh(p);
		}

		/// <summary>A computer-made player's boxer, from a catalogue template.</summary>
		static void Boxer(Player bot, Row t, string name, string alias)
		{
			bot.Own(Gym.Template(t, "B" + bot.Id, name, alias))["created"] = Store.Time(DateTime.UtcNow);
		}

		/// <summary>The player's tournament with its standings; at the end it is completed (bits 2) and the standings stay.</summary>
		static J Refresh(Player p)
		{
			J t = p.Tournament;
			if (t == null || (int)t["bits"] == 2)
				return t;
			t["participants"] = p.Rivals.Select((e, i) =>
			{
				int score = e.Player.Scores.GetValueOrDefault("GLOBAL");
				return new J
				{
					["score"] = score, ["initial_score"] = e.Initial, ["name"] = e.Player.Name, ["fbUserId"] = e.Player.FbUserId, ["user_id"] = e.Player.Id,
					["index"] = i, ["rank_value"] = ((long)(score - e.Initial) << 10) + i, ["bits"] = e.Player == p ? 1 : 0,
				};
			}).OrderByDescending(j => (long)j["rank_value"]).Select((j, i) => { j["rank"] = i + 1; return j; }).ToList();
			if (DateTime.UtcNow >= p.TournamentEnd)
				t["bits"] = 2;
			return t;
		}

		static int FinalGroup(Player p)
		{
			int rank = (int)((List<J>)p.Tournament["participants"]).First(j => (int)j["bits"] == 1)["rank"];
			return ((List<J>)p.Tournament["groups"]).FindIndex(g => (int)g["RankMin"] <= rank && rank <= (int)g["RankMax"]);
		}

		/// <summary>
		/// Pays the final group, moves the player up or down a tier (a drop resets the boxers' belts, tournament
		/// wins and item slots), a trophy of the tier for the first group; the player is then out of tournaments.
		/// </summary>
		static J Redeem(Player p)
		{
			J t = Refresh(p);
			if (t == null || (int)t["bits"] != 2)
				throw new Fail(500);
			int group = FinalGroup(p);
			J g = ((List<J>)t["groups"])[group];
			List<string> tiers = Tiers();
			int coins = (int)g["AwardedCoins"], gems = (int)g["AwardedBucks"], tier = tiers.IndexOf(p.Tier);
			p.Coins += coins;
			p.Gems += gems;
			if (group == 0)
				p.Count(p.Tier, 1, p.Trophies);
			p.TierCondition = (bool)g["PromoteNext"] ? 0 : (bool)g["DegradePrev"] ? 1 : 2;
			p.Tier = tiers[tier + (p.TierCondition == 0 ? 1 : p.TierCondition == 1 ? -1 : 0)];
			if (p.TierCondition == 1)
				foreach (J b in p.Boxers)
				{
					b["max_items_slot"] = 1;
					J career = (J)b["career"];
					career["belts"] = new List<string>();
					career["tournamentWins"] = 0;
				}
			p.Tournament = null;
			p.Rivals = null;
			return new J { ["awardedCoins"] = coins, ["awardedGems"] = gems, ["condition"] = p.TierCondition, ["trophies"] = p.Trophies };
		}
	}
}
