// Stand-in for the game's server: tournaments.
namespace GameServer
{
	static class Tournament
	{
		public static void Map(WebApplication app)
		{
			// Null until the player joins one (the client then keeps no tournament).
			app.Get("/tournament/status", r => r.P.Tournament);
		}
	}
}
