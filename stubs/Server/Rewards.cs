// Stand-in for the game's server: daily, friend and install rewards, and the pending ads rewards (no ad offer is completed, so none is earned).
namespace GameServer
{
	public partial class Player
	{
		/// <summary>The day the daily bonus was last redeemed and its row in DailyBonus; whether the install bonus was.</summary>
		public DateTime DailyDate;
		public int DailyLevel;
		public bool InstallRedeemed;
	}

	static class Rewards
	{
		public static void Map(WebApplication app)
		{
			// The day's bonus is the next DailyBonus row after yesterday's, else the first; none once redeemed today.
			// The install bonus (FriendsBonus row 0) is due once to a player invited by a friend; a friend level
			// (row n) once as many players as its num_friends were invited by this player (friend_id: its user id).
			app.Get("/rewards/me", r =>
			{
				Player p = r.Player;
				DateTime today = DateTime.UtcNow.Date;
				List<Row> days = Store.Table("DailyBonus"), friends = Store.Table("FriendsBonus");
				int level = p.DailyDate == today.AddDays(-1) ? (p.DailyLevel + 1) % days.Count : 0;
				p.Daily = p.DailyDate == today ? null : Reward("daily", days[level], level, "");
				p.FriendBonusAdded = Store.Players.Values.Count(o => o.FriendId == p.Id.ToString());
				p.FriendRewards = friends.Select((row, i) => Reward("friend", row, i, ""))
					.Where(w => (int)w["chainLevel"] > p.FriendBonusLevel && Store.Int(friends[(int)w["chainLevel"]], "num_friends") <= p.FriendBonusAdded).ToList();
				return new J
				{
					["friendBonusLevel"] = p.FriendBonusLevel, ["friendBonusAdded"] = p.FriendBonusAdded,
					["ads"] = new J { ["coins"] = p.AdsCoins, ["gems"] = p.AdsGems },
					["daily"] = p.Daily, ["install"] = Install(p), ["friends"] = p.FriendRewards,
				};
			});
			app.Post("/rewards/me/daily", r =>
			{
				Player p = r.Player;
				Redeem(p, p.Daily, "DailyBonus");
				p.DailyDate = DateTime.UtcNow.Date;
				p.DailyLevel = (int)p.Daily["chainLevel"];
				p.Daily = null;
				return null;
			});
			app.Post("/rewards/me/signin", r =>
			{
				Player p = r.Player;
				// Due from the link with the friend on, also before /rewards/me was asked again.
				Redeem(p, r["friend"] == p.FriendId ? Install(p) : null, "FriendsBonus");
				p.InstallRedeemed = true;
				return null;
			});
			// The ad coins and gems pending for the player; the POST credits them and clears them, answering what it credited.
			app.Get("/rewards/me/ads", r => new J { ["coins"] = r.Player.AdsCoins, ["gems"] = r.Player.AdsGems });
			app.Post("/rewards/me/ads", r =>
			{
				Player p = r.Player;
				J credited = new J { ["coins"] = p.AdsCoins, ["gems"] = p.AdsGems };
				p.Coins += p.AdsCoins;
				p.Gems += p.AdsGems;
				p.AdsCoins = p.AdsGems = 0;
				return credited;
			});
			app.Post("/rewards/me/friends", r =>
			{
				Player p = r.Player;
				J reward = p.FriendRewards.FirstOrDefault(w => (int)w["chainLevel"] == r.Int("level"));
				Redeem(p, reward, "FriendsBonus");
				p.FriendBonusLevel = r.Int("level");
				p.FriendRewards.Remove(reward);
				return null;
			});
		}

		static J Install(Player p)
		{
			return p.FriendId == null || p.InstallRedeemed ? null : Reward("friend_install", Store.Table("FriendsBonus")[0], 0, p.FriendId);
		}

		static J Reward(string type, Row row, int level, string user)
		{
			return new J { ["rewardType"] = type, ["prize"] = row["id"], ["chainLevel"] = level, ["rewardUser"] = user };
		}

		/// <summary>Credits a pending reward's row of the table; 2003 when none is pending.</summary>
		static void Redeem(Player p, J reward, string table)
		{
			if (reward == null)
				throw new Fail(2003);
			Row row = Store.Table(table)[(int)reward["chainLevel"]];
			p.Coins += Store.Int(row, "coins");
			p.Gems += Store.Int(row, "gems");
		}
	}
}
