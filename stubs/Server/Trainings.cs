// Stand-in for the game's server: trainings and minigames.
namespace GameServer
{
	static class Trainings
	{
		public static void Map(WebApplication app)
		{
			app.Get("/trainings/status", r => r.P.Trainings);
			app.Get("/minigames/status", r => r.P.Minigames);
		}
	}
}
