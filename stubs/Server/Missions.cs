// Stand-in for the game's server: mission rewards (the client tracks the missions' progress itself).
namespace GameServer
{
	static class Missions
	{
		public static void Map(WebApplication app)
		{
			// Credits the reward of a Missions row once: the player's missions map then holds it as redeemed (1).
			app.Post("/me/missions", r =>
			{
				Row mission = Store.Table("Missions").FirstOrDefault(row => row["id"] == r["mission"]);
				if (mission == null || r.Player.Missions.GetValueOrDefault(mission["id"]) == 1)
					throw new Fail(2003);
				r.Player.Coins += Store.Int(mission, "coins");
				r.Player.Gems += Store.Int(mission, "gems");
				r.Player.Missions[mission["id"]] = 1;
				return null;
			});
		}
	}
}
