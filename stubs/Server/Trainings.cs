// Stand-in for the game's server: trainings and minigames.
using System.Collections;

namespace GameServer
{
	static class Trainings
	{
		public static void Map(WebApplication app)
		{
			app.Get("/trainings/status", r => r.Player.Trainings);
			app.Get("/minigames/status", r => r.Player.Minigames);

			// A timed training: its gains (the row's, times the boxer's training-level multiplier) and the boxer's
			// boost for it are fixed at the start; the boost is used up.
			app.Post("/trainings/{trainingId}/{characterId}/start", r =>
			{
				string id = r["trainingId"];
				J boxer = r.Boxer(500, "characterId");
				Row row = Store.Table("Training").First(t => Store.Key(t) == id);
				Row mult = Multipliers(boxer);
				r.Pay(boxer, Math.Min(Store.Int(row, "costs.energy") * Store.Int(mult, boxer["weight"] + ".energy") / 100, Store.Config("CAP_COST_ENERGY_CHALLENGE")));
				List<string> stats = row.Keys.Where(k => k.StartsWith("gains.") && row[k] != "").Select(k => k.Substring(6)).ToList();
				J boost = TakeBoost(boxer, id);
				DateTime now = DateTime.UtcNow, end = now.AddSeconds(Store.Int(row, "duration"));
				r.Player.Trainings.Add(new J
				{
					["subActivity"] = id, ["cid"] = r["characterId"], ["startDate"] = Store.Time(now), ["endDate"] = Store.Time(end), ["stats"] = stats,
					["gains"] = stats.Select(s => Store.Int(row, "gains." + s) * Store.Int(mult, boxer["weight"] + ".gain") / 100).ToList(),
					["boosts"] = stats.Select(s => Convert.ToInt32(boost.GetValueOrDefault(s, 0))).ToList(),
				});
				return new J { ["endDate"] = Store.Time(end) };
			});
			app.Post("/trainings/{trainingId}/{characterId}/quick", r =>
			{
				J task = Task(r);
				if (Store.Date(task["endDate"]) > DateTime.UtcNow)
				{
					r.Pay();
					task["endDate"] = Store.Time(DateTime.UtcNow);
				}
				return null;
			});
			// Collecting a finished training earns its gains (boosted) as the boxer's xp.
			app.Post("/trainings/{trainingId}/{characterId}/consume", r =>
			{
				J task = Task(r);
				if (Store.Date(task["endDate"]) > DateTime.UtcNow)
					throw new Fail(500);
				J boxer = r.Boxer(500, "characterId");
				List<string> stats = (List<string>)task["stats"];
				for (int i = 0; i < stats.Count; i++)
					EarnXp(boxer, stats[i], Boosted(((List<int>)task["gains"])[i], ((List<int>)task["boosts"])[i]));
				r.Player.Trainings.Remove(task);
				return null;
			});

			app.Post("/minigames/{trainingId}/start", r =>
			{
				J boxer = r.Boxer(500, "character");
				J mini = Mini(r);
				if (Store.Date(mini["nextAvailableDate"]) > DateTime.UtcNow)
					throw new Fail(500);
				r.Pay(boxer, r.Int("cost.energy"));
				mini["started"] = Store.Time(DateTime.UtcNow);
				return null;
			});
			// stats: "stat,xp,stat,xp..." earned by the play, before the boxer's boost for the minigame (used up here).
			app.Post("/minigames/{trainingId}/completed", r =>
			{
				J boxer = r.Boxer(500, "character");
				J boost = TakeBoost(boxer, r["trainingId"]);
				string[] f = r["stats"].Split(',', StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i + 1 < f.Length; i += 2)
					EarnXp(boxer, f[i], Boosted(int.Parse(f[i + 1]), Convert.ToInt32(boost.GetValueOrDefault(f[i], 0))));
				Played(r);
				return null;
			});
			app.Post("/minigames/{trainingId}/skip", r =>
			{
				Played(r);
				return null;
			});
			app.Post("/minigames/{trainingId}/unlock", r =>
			{
				J mini = Mini(r);
				r.Pay();
				mini["counter"] = 0;
				mini["nextAvailableDate"] = Store.Time(DateTime.MinValue);
				return null;
			});
			// A rewarded video shortens the wait by reduce_time seconds.
			app.Post("/minigames/{trainingId}/reduce", r =>
			{
				r.Reduce(Mini(r), "nextAvailableDate");
				return null;
			});
		}

		static J Task(Req r)
		{
			J t = r.Player.Trainings.FirstOrDefault(x => (string)x["subActivity"] == r["trainingId"] && (string)x["cid"] == r["characterId"]);
			if (t == null)
				throw new Fail(500);
			return t;
		}

		/// <summary>The TrainingMultipliers row of the boxer's training level (XpTable training_level).</summary>
		static Row Multipliers(J boxer)
		{
			int xp = Convert.ToInt32(boxer.GetValueOrDefault("training.xp", 0));
			List<Row> rows = Store.Table("TrainingMultipliers");
			return rows[Math.Min(rows.Count, Store.Table("XpTable").Count(t => Store.Int(t, "training_level") <= xp)) - 1];
		}

		static J TakeBoost(J boxer, string trainingId)
		{
			J boosts = boxer.GetValueOrDefault("training_boosts") as J;
			J b = boosts?.GetValueOrDefault(trainingId) as J ?? new J();
			boosts?.Remove(trainingId);
			return b;
		}

		/// <summary>A gain raised by a boost's percent (the client's TrainingActivity.GetGainValue).</summary>
		static int Boosted(int xp, int boost)
		{
			return xp * (100 + boost) / 100;
		}

		/// <summary>
		/// Adds xp to one stat up to the XpTable's last level, and what it took to the training level (as the client does).
		/// </summary>
		static void EarnXp(J boxer, string stat, int xp)
		{
			IList names = (IList)boxer["stats.name"], values = (IList)boxer["stats.xp"];
			int i = names.IndexOf(stat);
			if (i < 0)
				return;
			Row last = Store.Table("XpTable").Last();
			int old = Convert.ToInt32(values[i]);
			int now = Math.Min(old + xp, Store.Int(last, stat));
			values[i] = now;
			boxer["training.xp"] = Math.Min(Convert.ToInt32(boxer.GetValueOrDefault("training.xp", 0)) + now - old, Store.Int(last, "training_level"));
		}

		/// <summary>The boxer's status of the minigame (made on first use), in the /minigames/status list.</summary>
		static J Mini(Req r)
		{
			string cid = r["character"];
			J entry = r.Player.Minigames.FirstOrDefault(x => (string)x["cid"] == cid);
			if (entry == null)
				r.Player.Minigames.Add(entry = new J { ["cid"] = cid });
			if (!entry.ContainsKey(r["trainingId"]))
				entry[r["trainingId"]] = new J { ["counter"] = 0, ["nextAvailableDate"] = Store.Time(DateTime.MinValue), ["started"] = Store.Time(DateTime.MinValue) };
			return (J)entry[r["trainingId"]];
		}

		/// <summary>One play counted (a new count once the wait is over); at the row's limit_counter it locks for recovery_time.</summary>
		static void Played(Req r)
		{
			J mini = Mini(r);
			Row row = Store.Table("Minigames").First(t => Store.Key(t) == r["trainingId"]);
			DateTime now = DateTime.UtcNow;
			int counter = (int)mini["counter"], limit = Store.Int(row, "limit_counter");
			if (counter >= limit && Store.Date(mini["nextAvailableDate"]) <= now)
				counter = 0;
			mini["counter"] = ++counter;
			if (counter >= limit)
				mini["nextAvailableDate"] = Store.Time(now.AddSeconds(Store.Int(row, "recovery_time")));
		}
	}
}
