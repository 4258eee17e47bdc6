// Stand-in for the game's server: start-up, in its own process or inside another (tests, the start program).
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public static class ServerHost
	{
		/// <summary>
		/// Starts listening on 127.0.0.1 at the port of url (0 = a free port; app.Urls tells which) and returns.
		/// The game's Data tables are read from Resources/Data beside the binaries.
		/// </summary>
		public static WebApplication Start(string url)
		{
			Store.Load();
			WebApplicationBuilder b = WebApplication.CreateSlimBuilder();
			b.Logging.ClearProviders();
			b.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, new Uri(url).Port));
			WebApplication app = b.Build();
			// Paths come as ClientConfig.API_VERSION + path ("/v1/me/data"): drop the version.
			app.Use((c, next) =>
			{
				c.Request.Path = Regex.Replace(c.Request.Path.Value, @"^/v\d+(?=/)", "");
				return next(c);
			});
			app.UseRouting();
			app.Get("/ping", r => null, false);
			Account.Map(app);
			Me.Map(app);
			Challenges.Map(app);
			Trainings.Map(app);
			Betting.Map(app);
			Rewards.Map(app);
			Shop.Map(app);
			Missions.Map(app);
			Tournament.Map(app);
			Market.Map(app);
			Gym.Map(app);
			app.MapFallback(c =>
			{
				Console.WriteLine("server: no answer for " + c.Request.Method + " " + c.Request.Path);
				c.Response.StatusCode = 404;
				return Task.CompletedTask;
			});
			app.Start();
			return app;
		}
	}

	public static class Program
	{
		/// <summary>Url from the first argument, else GAME_SERVER_URL, else http://127.0.0.1:5080.</summary>
		public static void Main(string[] args)
		{
			string url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:5080";
			WebApplication app = ServerHost.Start(url);
			Console.WriteLine("server: listening on " + string.Join(" ", app.Urls));
			app.WaitForShutdown();
		}
	}
}
