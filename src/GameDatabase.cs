/*
 * Loads all static game data into one singleton: the constructor creates empty containers, Load
 * fills them from text resources, and LoadSimulationData fills only a subset. LoadText first looks
 * in a zip archive opened by LoadDB from an asset bundle and falls back to Unity Resources, so
 * LoadDB must run before the lookups for packaged data to take precedence. Some tables depend on
 * earlier ones; for example, the modifiers read the configuration's energy cap. Nation parses a
 * colon-separated list of races it accepts.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using BoxingRules;

public class Nation : BaseItemWithIcon
{
	public string[] filter;

	public override void FromCSV(CSVImporter importer)
	{
		base.FromCSV(importer);
		// A filter of "a:b" yields two race entries, and ValidForRace does an exact,
		// case-sensitive match against them.
		filter = importer.GetString("filter").Split(':');
	}

	public bool ValidForRace(string race)
	{
		return Array.IndexOf(filter, race) != -1;
	}
}

public class GameDatabase : Singleton<GameDatabase>
{
	public SellPromotionList Promotions;
	public CreditsSKUCatalog CreditsShopCatalog;
	public ItemActions Actions;
	public GameConfiguration Configuration;
	public CharactersCatalog BaseCharacters;
	public ShopCatalog ShopDB;
	public List<ChallengeCategory> ChallengeCategories;
	public List<ChallengeBelt> Belts;
	public List<ToastMessage> ToastMessages;
	public List<RewardManager.Bonus> DailyBonusRewards;
	public List<RewardManager.FriendBonus> FriendsBonusRewards;
	public List<TournamentCategory> TournamentCategories;
	public XpTable XpChart;
	public CostMultipliersTable TrainingMultipliers;
	public ItemFightCostTable ItemFightMultipliers;
	public QuickSkipCostTable QuickSkipMultipliers;
	public QuickSkipReductionTable QuickSkipReduction;
	public InjuriesCost Injuries;
	public OffersCatalog Offers;
	public TrainingDB TrainingActivities;
	public List<Nation> Nations;
	public Dictionary<string, Nation> NationsMap;
	public CombatTables CombatTables;
	public List<MissionDesc> Missions;
	public BoxerSlots BoxerSlotsConfig;
	public QTEData QteConfig;
	public ScoreSystem ScoreSystem;
	public ChallengeModifiers Modifiers;
	public NameDatabase NameDB;

	private ZipFile dbFile = null;

	/// <summary>
	/// Lists such as Nations, Belts, Missions and ToastMessages stay null until Load runs their
	/// loaders.
	/// </summary>
	public GameDatabase()
	{
		Promotions		= new SellPromotionList();
		CreditsShopCatalog = new CreditsSKUCatalog();
		Actions			= new ItemActions();
		Configuration	= new GameConfiguration();
		BaseCharacters	= new CharactersCatalog();
		TrainingActivities = new TrainingDB();
		CombatTables	= new CombatTables();
		TrainingMultipliers = new CostMultipliersTable();
		ItemFightMultipliers	= new ItemFightCostTable();
		QuickSkipMultipliers = new QuickSkipCostTable();
		QuickSkipReduction = new QuickSkipReductionTable();
		Injuries		= new InjuriesCost();
		XpChart			= new XpTable();
		ShopDB			= new ShopCatalog();
		BoxerSlotsConfig = new BoxerSlots();
		QteConfig		= new QTEData();
		ScoreSystem		= new ScoreSystem();
		Modifiers		= new ChallengeModifiers();
		NameDB			= new NameDatabase();
		Offers			= new OffersCatalog();
	}

	public void Init()
	{
		// Dropping the archive makes later LoadText calls read only from Resources until LoadDB
		// runs.
		dbFile = null;

		NameDB.Load("names");
	}

	public void Load()
	{
		// Decompress DB file first
		LoadDB();

		// Configuration is loaded first because LoadModifiers further down reads its
		// challengeEnergyCap.
		Configuration.LoadDescriptor(LoadText("Data/GameConfiguration"));
		XpChart.LoadXpTable(LoadText("Data/XpTable"));
		XpChart.LoadLevelTable(LoadText("Data/BoxerLevels"));
		BaseCharacters.LoadDescriptor(LoadText("Data/CharacterShop"));
		Promotions.LoadDescriptor(LoadText("Data/SellPromotions"));
		BoxerSlotsConfig.LoadDescriptor(LoadText("Data/BoxerSlots"));

		// Other Data
		LoadNations(LoadText("Data/Nations"));
		LoadMissions(LoadText("Data/Missions"));
		TrainingMultipliers.LoadDescriptor(LoadText("Data/TrainingMultipliers"));
		ItemFightMultipliers.LoadDescriptor(LoadText("Data/ItemFightCostMultipliers"));
		QuickSkipMultipliers.LoadDescriptor(LoadText("Data/QuickSkipMultipliers"));
		QuickSkipReduction.LoadDescriptor(LoadText("Data/QuickSkipReduction"));
		Injuries.LoadDescriptor(LoadText("Data/BoxerInjuriesCosts"));
		Actions.LoadDescriptor(LoadText("Data/Actions"));
		CreditsShopCatalog.LoadDescriptor(LoadText("Data/CreditsShop"));
		Offers.LoadDescriptor(LoadText("Data/Offers"));
		// Categories are imported before products, and RefreshMapping runs after both.
		ShopDB.ImportCategories(LoadText("Data/ItemsCategories"));
		ShopDB.ImportProducts(LoadText("Data/Items"));
		ShopDB.RefreshMapping();

		LoadChallengeCategories(LoadText("Data/ChallengeCategories"));
		LoadChallengeBelts(LoadText("Data/ChallengeBelts"));
		LoadTournamentsCategories(LoadText("Data/TournamentTiers"));

		// Both modifier files are merged into the single Modifiers table.
		LoadModifiers("Data/ChallengesMod_WEIGHT",
		              "Data/ChallengesMod_TOURNAMENT");

		TrainingActivities.LoadcCategories(LoadText("Data/TrainingCategories"));
		TrainingActivities.LoadMinigames(LoadText("Data/Minigames"));
		TrainingActivities.LoadTrainings(LoadText("Data/Training"));

		DailyBonusRewards = LoadList<RewardManager.Bonus>("Data/DailyBonus");
		// Friend bonuses whose id starts with IG are dropped.
		FriendsBonusRewards = LoadList<RewardManager.FriendBonus>("Data/FriendsBonus", b => !b.id.StartsWith("IG"));
		ToastMessages = LoadList<ToastMessage>("Data/ToastMessages", null, false);

		ScoreSystem.Load("Data/ScoreSystem");
		CombatTables.Load();
	}

	/// <summary>
	/// There is no LoadDB call here, so the data comes from whatever archive is already open, or
	/// else from Resources.
	/// </summary>
	public void LoadSimulationData()
	{
		Actions.LoadDescriptor(LoadText("Data/Actions"));
		CreditsShopCatalog.LoadDescriptor(LoadText("Data/CreditsShop"));
		Configuration.LoadDescriptor(LoadText("Data/GameConfiguration"));
		XpChart.LoadXpTable(LoadText("Data/XpTable"));
		XpChart.LoadLevelTable(LoadText("Data/BoxerLevels"));

		ScoreSystem.Load("Data/ScoreSystem");
		CombatTables.Load();
	}

	/// <summary>
	/// The archive entry wins when both sources have the name; null is returned when neither has
	/// it.
	/// </summary>
	public string LoadText(string resourceName, string ext = ".txt")
	{
		if( dbFile != null )
		{
			ZipEntry entry = dbFile.GetEntry(resourceName + ext);

			if( entry != null )
			{
				// The buffer is sized from the entry's declared uncompressed size.
				byte[] data = new byte[entry.Size];
				using (Stream s = dbFile.GetInputStream(entry)) {
					// Read is repeated until the buffer is filled or the stream ends.
					int total = 0, n;
					while (total < data.Length && (n = s.Read(data, total, data.Length - total)) > 0)
						total += n;
              	}

              	return Encoding.UTF8.GetString(data);
			}
		}

		// The fallback uses the name without the extension, as Unity Resources paths omit it.
		TextAsset res = Resources.Load<TextAsset> (resourceName);
		if (res != null)
			return res.text;

		return null;
	}

	public ChallengeBelt GetBeltById(string beltId)
	{
		// Returns null when no belt matches; Belts must already be loaded.
		return Belts.Find(obj => obj.id == beltId);
	}

	public void LoadNations(string data)
	{
		CSVImporter importer = new CSVImporter(data);
		Nations = importer.Parse<Nation>();

		BuildNationMap();
	}

	private void BuildNationMap()
	{
		NationsMap = new Dictionary<string, Nation>(Nations.Count);

		foreach (Nation n in Nations)
		{
			// Dictionary.Add throws on a duplicate nation id.
			NationsMap.Add(n.id, n);
		}
	}

	public void LoadTournamentsCategories(string data)
	{
		CSVImporter importer = new CSVImporter(data, false);
		TournamentCategories = importer.Parse<TournamentCategory>();

		for(var i=0; i<TournamentCategories.Count; i++)
		{
			// Each tier stores its position in file order.
			TournamentCategories[i].index = i;
		}
	}

	public void LoadChallengeCategories(string data)
	{
		CSVImporter importer = new CSVImporter(data);
		ChallengeCategories = importer.Parse<ChallengeCategory>();
	}

	public void LoadChallengeBelts(string data)
	{
		CSVImporter importer = new CSVImporter(data);
		Belts = importer.Parse<ChallengeBelt>();
	}

	public void LoadMissions(string data)
	{
		CSVImporter importer = new CSVImporter(data);
		Missions = importer.Parse<MissionDesc>();
	}

	/* Load an array of Modifiers from external files */
	public void LoadModifiers(params string[] mods)
	{
		// Clears earlier modifiers so that repeated calls do not accumulate.
		Modifiers.Clear();

		foreach( string f in mods )
		{
			string mod = LoadText(f);
			Modifiers.FromCSV(new CSVImporter(mod));
		}

		Modifiers.SetEnergyCap(Configuration.challengeEnergyCap);
	}

	/// <summary>
	/// friendlyRow is passed straight to CSVImporter, and the optional filter keeps only the
	/// matching parsed items.
	/// </summary>
	private List<T> LoadList<T>(string filename, Predicate<T> filter = null, bool friendlyRow = true) where T: CSVImport, new()
	{
		List<T> objs = null;
		string csvText = LoadText(filename);
		var importer = new CSVImporter(csvText, friendlyRow);

		objs = importer.Parse<T>();

		if( filter != null )
			return objs.FindAll(filter);

		return objs;
	}

		public void LoadDB()
		{
			byte[] dbDataCompressed = AssetBundleManager.Instance.LoadBinaryFile("db.dat");

			if( dbDataCompressed != null )
			{
				// The archive reads from the in-memory bytes and backs every later LoadText call;
				// without db.dat, dbFile keeps its previous value.
				dbFile = new ZipFile(new MemoryStream(dbDataCompressed));
			}
		}
}
