// Stand-in for the game's server: the request plumbing shared by the endpoint files (args, session, envelope).
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using Microsoft.AspNetCore.Builder;
global using Microsoft.AspNetCore.Http;
global using J = System.Collections.Generic.Dictionary<string, object>;
global using Counts = System.Collections.Generic.Dictionary<string, int>;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// An answer with a non-zero status: 500 with an error code (90 no currency, 91 no energy, 401 no session),
	/// or a status of the request's own (2003, 2004...).
	/// </summary>
	public class Fail : Exception
	{
		public int Status, Error;
		public Fail(int status, int error = 0) { Status = status; Error = error; }
	}

	/// <summary>One request: its args (query, form body, then route values) and the player of its session.</summary>
	public class Req
	{
		public HttpContext Http;
		public Player Player;
		public Dictionary<string, string> Args = new Dictionary<string, string>();

		public string this[string key]
		{
			get { string v; return Args.TryGetValue(key, out v) ? v : Http.Request.RouteValues[key] as string; }
		}

		public int Int(string key)
		{
			int v;
			return int.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		/// <summary>The player's boxer named by the arg key; a failure of the given status when he has none such.</summary>
		public J Boxer(int status = 500, string key = "character_id")
		{
			return Player.Boxer(this[key]) ?? throw new Fail(status);
		}

		/// <summary>A rewarded video: moves the dates at keys (those present) earlier by reduce_time seconds.</summary>
		public void Reduce(J j, params string[] keys)
		{
			foreach (string k in keys.Where(j.ContainsKey))
				j[k] = Store.Time(Store.Date(j[k]).AddSeconds(-Int("reduce_time")));
		}

		/// <summary>
		/// Charges cost.coins / cost.gems and the boxer's energy (regained first at ENERGYRATE seconds a point up to
		/// ENERGYMAX, as the client does): error 91 without the energy, 90 without the currency.
		/// </summary>
		public void Pay(J boxer = null, int energy = 0)
		{
			if (boxer == null)
			{
				Player.Pay(Int("cost.coins"), Int("cost.gems"));
				return;
			}
			long now = (long)Math.Ceiling((DateTime.UtcNow - new DateTime(2001, 1, 1)).TotalSeconds), start = Convert.ToInt64(boxer.GetValueOrDefault("regenStart"));
			int rate = Store.Config("ENERGYRATE"), max = Store.Config("ENERGYMAX"), value = Convert.ToInt32(boxer.GetValueOrDefault("energy"));
			if (start > 0)
			{
				long n = (now - start) / rate;
				value = (int)Math.Min(max, value + n);
				start = value >= max ? 0 : start + n * rate;
			}
			if (value < energy)
				throw new Fail(500, 91);
			Player.Pay(Int("cost.coins"), Int("cost.gems"));
			boxer["energy"] = value - energy;
			boxer["regenStart"] = value - energy < max && start == 0 ? now : start;
		}
	}

	public static class Api
	{
		public static void Get(this WebApplication app, string path, Func<Req, object> h, bool session = true)
		{
			app.MapGet(path, c => Handle(c, h, session));
		}

		public static void Post(this WebApplication app, string path, Func<Req, object> h, bool session = true)
		{
			app.MapPost(path, c => Handle(c, h, session));
		}

		/// <summary>Runs one handler under the store lock and writes {"status":0,"result":...} or the failure.</summary>
		static async Task Handle(HttpContext c, Func<Req, object> h, bool session)
		{
			Req r = new Req { Http = c };
			foreach (var kv in c.Request.Query)
				r.Args[kv.Key] = kv.Value;
			if (c.Request.HasFormContentType)
				foreach (var kv in await c.Request.ReadFormAsync())
					r.Args[kv.Key] = kv.Value;
			J answer = new J { ["status"] = 0 };
			lock (Store.Sync)
			{
				try
				{
					r.Player = Store.BySession(c.Request.Headers["X-Session-Token"]);
					if (session && r.Player == null)
						throw new Fail(500, 401);
					answer["result"] = h(r);
				}
				catch (Fail f)
				{
					answer["status"] = f.Status;
					answer["error"] = f.Error;
				}
			}
			c.Response.ContentType = "application/json";
			await c.Response.WriteAsync(JsonSerializer.Serialize(answer));
		}
	}
}
