// Stand-in for the game's server: the player's own data (/me/...).
namespace GameServer
{
	static class Me
	{
		public static void Map(WebApplication app)
		{
			app.Get("/me/data", r =>
			{
				Player p = r.Player;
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
			app.Get("/me/characters", r => new J { ["characters"] = r.Player.Boxers, ["sales"] = r.Player.Sales });
			app.Post("/me/locks", r =>
			{
				r.Player.Locks = r.Int("status");
				return null;
			});
			app.Post("/me/tutor", r =>
			{
				r.Player.Hints = ulong.Parse(r["hints"]);
				r.Player.Fte = ulong.Parse(r["fte"]);
				return null;
			});
			app.Get("/me/placements", r => r.Player.Placements);
			// Seen: the placement is no longer shown.
			app.Post("/me/placements/{contentId}", r =>
			{
				foreach (J p in r.Player.Placements.Where(p => (string)p["contentId"] == r["contentId"]))
					p["active"] = false;
				return null;
			});
		}
	}
}
