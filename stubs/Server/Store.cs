// Stand-in for the game's server: the players kept in memory, and the game's own tables it reads.
global using Row = System.Collections.Generic.Dictionary<string, string>;
using System.Globalization;
using System.IO;

namespace GameServer
{
	/// <summary>What the server keeps of one player; each list/object is sent back as the client parses it.</summary>
	public partial class Player
	{
		public ulong Id;
		public string Nonce = Guid.NewGuid().ToString("N"), Uuid, Name, FbUserId, FriendId, Tier;
		public DateTime LastLogin;
		public int Coins = Store.StartCoins, Gems = Store.StartGems, GymSlots = Store.FreeSlots, Tutorial;
		/// <summary>Unlocked GameFeature bits: all but BETTING (bit 0) and MARKET (bit 1), as the client's own default.</summary>
		public int Locks = 0xFFFFFF & ~3;
		public float GymPower = 1;
		/// <summary>The platform (X-Platform header) the player last came from.</summary>
		public string Platform;
		public ulong Hints, Fte;
		public Counts Inventory = new Counts(), Scores = new Counts(), Stats = new Counts(), Trophies = new Counts(), Missions = new Counts();
		public List<string> Offers = new List<string>();
		/// <summary>Characters, sales, running challenges per boxer, training tasks, minigame status per boxer.</summary>
		public List<J> Boxers = new List<J>(), Sales = new List<J>(), Challenges = new List<J>(), Trainings = new List<J>(), Minigames = new List<J>();
		public List<J> Placements = new List<J>(), FriendRewards = new List<J>();
		public J Betting, Bet, Tournament, Daily;
		public int FriendBonusLevel, FriendBonusAdded, AdsCoins, AdsGems;

		/// <summary>The profile fields of the account answers.</summary>
		public J Profile()
		{
			return new J { ["user_id"] = Id, ["nonce"] = Nonce, ["name"] = Name, ["fbUserId"] = FbUserId, ["friend_id"] = FriendId };
		}

		/// <summary>One of the player's boxers by id; null when he has none such.</summary>
		public J Boxer(object id)
		{
			return Boxers.FirstOrDefault(b => (string)b["id"] == (string)id);
		}

		/// <summary>The boxers another player sees in his gym: those not on sale.</summary>
		public List<J> Gym()
		{
			return Boxers.Where(b => !(b.GetValueOrDefault("on_sale") is true)).ToList();
		}

		/// <summary>Makes the boxer the player's: its owner fields and a place in his gym.</summary>
		public J Own(J b)
		{
			b["user"] = Id.ToString();
			b["user_name"] = Name;
			Boxers.Add(b);
			return b;
		}

		/// <summary>Takes coins and gems from the balance; error 90 when it is short.</summary>
		public void Pay(int coins, int gems)
		{
			if (coins > Coins || gems > Gems)
				throw new Fail(500, 90);
			Coins -= coins;
			Gems -= gems;
		}

		/// <summary>Adds n to a count of the player (his stats unless counts is given).</summary>
		public void Count(string key, int n, Counts counts = null)
		{
			counts = counts ?? Stats;
			counts[key] = counts.GetValueOrDefault(key) + n;
		}
	}

	public static class Store
	{
		public const int StartCoins = 2000, StartGems = 20;
		const string TimeFormat = "yyyy/M/d HH:mm:ss";
		public static readonly object Sync = new object();
		public static readonly Dictionary<ulong, Player> Players = new Dictionary<ulong, Player>();
		static readonly Dictionary<string, Player> sessions = new Dictionary<string, Player>();
		static ulong lastId;
		static readonly string dataDir = Path.Combine(AppContext.BaseDirectory, "Resources", "Data");
		static readonly Dictionary<string, List<Row>> tables = new Dictionary<string, List<Row>>();
		static string[] config;
		static List<Row> gymPower;
		/// <summary>Gym slots a player has for free (BoxerSlots rows that cost nothing).</summary>
		public static int FreeSlots;
		/// <summary>Stock left of the limited items (Items limited_stock), by final item id.</summary>
		public static Counts Stocks;

		/// <summary>Reads the tables once per process; later servers in the same process share the store.</summary>
		public static void Load()
		{
			lock (Sync)
			{
				if (Stocks != null)
					return;
				FreeSlots = Table("BoxerSlots").Count(r => Int(r, "coins") == 0 && Int(r, "gems") == 0);
				Stocks = Table("Items").Where(r => Int(r, "limited_stock") > 0).ToDictionary(Key, r => Int(r, "limited_stock"));
			}
		}

		/// <summary>Rows of Data/name.txt by column name, read once (the label row under the header is skipped unless labels is false).</summary>
		public static List<Row> Table(string name, bool labels = true)
		{
			List<Row> t;
			return tables.TryGetValue(name, out t) ? t : tables[name] = Rows(File.ReadLines(Path.Combine(dataDir, name + ".txt")), labels);
		}

		static List<Row> Rows(IEnumerable<string> file, bool labels)
		{
			string[] lines = file.Where(l => l.Trim().Length > 0).ToArray();
			string[] head = lines[0].Split(',');
			return lines.Skip(labels ? 2 : 1).Select(l =>
			{
				string[] f = l.Split(',');
				Row row = new Row();
				for (int i = 0; i < f.Length && i < head.Length; i++)
					row.TryAdd(head[i].Trim(), f[i].Trim());
				return row;
			}).ToList();
		}

		/// <summary>The id by which the client names an Items/Training/Minigames row: weight_id.</summary>
		public static string Key(Row row)
		{
			return row["weight_category"] + "_" + row["id"];
		}

		public static int Int(Row row, string col)
		{
			int v;
			return int.TryParse(row.GetValueOrDefault(col), out v) ? v : 0;
		}

		/// <summary>A number of the game's configuration (GameConfiguration rows KEY,VALUE).</summary>
		public static int Config(string key)
		{
			config ??= File.ReadAllLines(Path.Combine(dataDir, "GameConfiguration.txt"));
			return int.Parse(config.First(l => l.StartsWith(key + ",")).Split(',')[1]);
		}

		/// <summary>
		/// What a boxer of the weight reaching level adds to the gym power: ScoreSystem's GYMPOWER row of that
		/// level (the last one past the end), as the client's GymPowerTable.
		/// </summary>
		public static float GymPower(string weight, int level)
		{
			gymPower ??= Rows(File.ReadLines(Path.Combine(dataDir, "ScoreSystem.txt")).SkipWhile(l => l.Trim() != "GYMPOWER").Skip(1), false);
			return float.Parse(gymPower[Math.Clamp(level, 0, gymPower.Count - 1)][weight], CultureInfo.InvariantCulture);
		}

		/// <summary>The lines "first;second;alias" of names.txt beside the Data tables.</summary>
		public static string[] Names()
		{
			return File.ReadAllLines(Path.Combine(dataDir, "..", "names.txt")).Where(l => l.Contains(';')).ToArray();
		}

		/// <summary>A date as the client writes and reads them (UTC).</summary>
		public static string Time(DateTime t)
		{
			return t.ToString(TimeFormat, CultureInfo.InvariantCulture);
		}

		public static DateTime Date(object t)
		{
			return DateTime.ParseExact((string)t, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		/// <summary>A new player (id 0 = next free id) with the starting balance and no boxers.</summary>
		public static Player Create(ulong id = 0)
		{
			Player p = new Player { Id = id != 0 ? id : ++lastId };
			lastId = Math.Max(lastId, p.Id);
			Players[p.Id] = p;
			return p;
		}

		public static Player BySession(string token)
		{
			Player p;
			return token != null && sessions.TryGetValue(token, out p) ? p : null;
		}

		public static string OpenSession(Player p)
		{
			string token = Guid.NewGuid().ToString("N");
			sessions[token] = p;
			return token;
		}
	}
}
