// Stand-in for the game's server: daily, friend and ads rewards.
namespace GameServer
{
	static class Rewards
	{
		public static void Map(WebApplication app)
		{
			app.Get("/rewards/me", r => new J
			{
				["friendBonusLevel"] = r.P.FriendBonusLevel, ["friendBonusAdded"] = r.P.FriendBonusAdded,
				["ads"] = new J { ["coins"] = r.P.AdsCoins, ["gems"] = r.P.AdsGems },
				["daily"] = r.P.Daily, ["install"] = r.P.Install, ["friends"] = r.P.FriendRewards,
			});
		}
	}
}
