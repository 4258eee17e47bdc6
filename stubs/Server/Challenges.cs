// Stand-in for the game's server: arena challenges.
namespace GameServer
{
	static class Challenges
	{
		public static void Map(WebApplication app)
		{
			app.Get("/challenges/matches/running", r => r.P.Challenges);
		}
	}
}
