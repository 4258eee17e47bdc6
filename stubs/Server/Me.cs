// Stand-in for the game's server: the player's own data (/me/...).
namespace GameServer
{
	static class Me
	{
		public static void Map(WebApplication app)
		{
			app.Get("/me/data", r =>
			{
				Player p = r.P;
				return new J
				{
					["inventory"] = p.Inventory, ["balance"] = new J { ["coins"] = p.Coins, ["gems"] = p.Gems },
					["scores"] = p.Scores, ["stats"] = p.Stats, ["hints"] = p.Hints, ["fte"] = p.Fte, ["tutorial"] = p.Tutorial,
					["locks"] = p.Locks, ["gymSlots"] = p.GymSlots, ["gymPower"] = p.GymPower, ["tier"] = p.Tier,
					["offers"] = p.Offers, ["trophies"] = p.Trophies, ["missions"] = p.Missions,
				};
			});
			// Training tasks and minigame status come from /trainings/status and /minigames/status only: the client
			// appends tasks from both answers, so sending them here too would double them.
			app.Get("/me/characters", r => new J { ["characters"] = r.P.Boxers, ["sales"] = r.P.Sales });
			app.Post("/me/locks", r =>
			{
				r.P.Locks = r.Int("status");
				return null;
			});
			app.Post("/me/tutor", r =>
			{
				r.P.Hints = ulong.Parse(r["hints"]);
				r.P.Fte = ulong.Parse(r["fte"]);
				return null;
			});
			app.Get("/me/placements", r => r.P.Placements);
			// Seen: the placement is no longer shown.
			app.Post("/me/placements/{contentId}", r =>
			{
				foreach (J p in r.P.Placements.Where(p => (string)p["contentId"] == r["contentId"]))
					p["active"] = false;
				return null;
			});
		}
	}
}
