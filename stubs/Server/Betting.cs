// Stand-in for the game's server: betting.
namespace GameServer
{
	static class Betting
	{
		public static void Map(WebApplication app)
		{
			app.Get("/betting/activity", r => new J { ["betting"] = r.P.Betting, ["current"] = r.P.Bet });
		}
	}
}
