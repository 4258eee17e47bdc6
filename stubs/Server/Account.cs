// Stand-in for the game's server: account requests (register, login, Facebook bind, nickname).
namespace GameServer
{
	static class Account
	{
		public static void Map(WebApplication app)
		{
			app.Post("/account/register/guest", r => Login(r, Store.Create(), true), false);
			// A user id this server doesn't know (its memory is gone) gets a fresh player under that id.
			app.Post("/account/login/guest", r => Login(r, ById(r["user_id"]), false), false);
			// A Facebook id that no player holds gets a new player.
			app.Post("/account/login/facebook", r =>
			{
				Player p = ByFacebook(r["fbUserId"]);
				return Login(r, p ?? Store.Create(), p == null);
			}, false);
			// Multi-device when the player who held the Facebook id last signed in on another device than this one.
			app.Post("/account/bind/facebook", r =>
			{
				Player held = ByFacebook(r["fbUserId"]);
				bool multi = held != null && held.Uuid != null && held.Uuid != r.Player.Uuid;
				Link(r, r.Player);
				return new J { ["new_platform"] = NewPlatform(r, r.Player), ["multi_device"] = multi };
			});
			app.Post("/account/nickname", r =>
			{
				r.Player.Name = r["nick"];
				return null;
			});
		}

		static Player ById(string id)
		{
			ulong n = ulong.Parse(id);
			return Store.Players.GetValueOrDefault(n) ?? Store.Create(n);
		}

		static Player ByFacebook(string fbUserId)
		{
			return Store.Players.Values.FirstOrDefault(p => fbUserId != null && p.FbUserId == fbUserId);
		}

		static void Link(Req r, Player p)
		{
			p.FbUserId = r["fbUserId"] ?? p.FbUserId;
			p.FriendId = p.FriendId ?? r["friend_id"];
		}

		/// <summary>Whether the player comes from another platform (X-Platform header) than he last did; keeps this one.</summary>
		static bool NewPlatform(Req r, Player p)
		{
			string last = p.Platform;
			p.Platform = r.Http.Request.Headers["X-Platform"];
			return last != null && last != p.Platform;
		}

		/// <summary>Opens a session (token in the X-SESSION-TOKEN header); answers the profile and the login flags.</summary>
		static J Login(Req r, Player p, bool newUser)
		{
			Link(r, p);
			DateTime now = DateTime.UtcNow;
			J a = p.Profile();
			a["first_login"] = p.LastLogin.Date != now.Date;
			a["new_user"] = newUser;
			a["new_platform"] = NewPlatform(r, p);
			a["multi_device"] = p.Uuid != null && p.Uuid != r["uuid"];
			a["gp"] = p.GymPower;
			a["stats"] = p.Stats;
			if (newUser)
			{
				// A new gym gets a name until the player picks one (/account/nickname).
				a["name"] = p.Name = "Gym" + p.Id;
				a["starting_coins"] = p.Coins;
				a["starting_gems"] = p.Gems;
			}
			p.Uuid = r["uuid"];
			p.LastLogin = now;
			r.Http.Response.Headers["X-SESSION-TOKEN"] = Store.OpenSession(p);
			return a;
		}
	}
}
