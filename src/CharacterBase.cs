/// <summary>
/// Holds one hireable boxer template loaded from CSV. Instance clones a template into a market
/// offer with its own id, code and expiry, and a timer assigned to the offer decides when it
/// expires until hiring stops that timer.
/// </summary>
public class CharacterBase : AbstractCharacter, CSVImport
{
	public VirtualCurrency.Credits price;

	public string id;

	public string templateId;

	private bool _tutorial;

	private bool _hired;

	private ManagedTimer _timer;

	public System.DateTime expire;

	public bool tutorial => _tutorial;

	/// <summary>
	/// False until a timer is assigned, so an offer with no registered timer never counts as
	/// expired.
	/// </summary>
	public bool expired => (_timer != null) ? _timer.Completed : false;

	public bool hired => _hired;

	public ManagedTimer timer
	{
		get
		{
			return _timer;
		}
		set
		{
			_timer = value;
		}
	}

	public CharacterBase(XpTable xpTable)
		: base(xpTable)
	{
		price = VirtualCurrency.Zero;
		id = null;
		templateId = null;
		_tutorial = false;
		_timer = null;
		_hired = false;
	}

	private CharacterBase(CharacterBase other)
	{
		id = null;
		price = other.price;
		// templateId records the source template's id, while id stays null until Instance sets it.
		templateId = other.id;
		Copy(other);
	}

	public static CharacterBase Instance(CharacterBase template, string characterId, string code, System.DateTime expireDate)
	{
		return new CharacterBase(template)
		{
			customization = code,
			id = characterId,
			expire = expireDate
		};
	}

	public void FromCSV(CSVImporter importer)
	{
		id = importer.GetString("id");
		_weight = importer.GetString("weight");
		_tutorial = (importer.GetString("flag") == "TUTORIAL");
		// The weight-specific XP chart is set first so that the level XP is read against that
		// chart.
		_level.SetXpTable(_xpTable.GetChart(_weight));
		_level.SetCurrentXp(importer.GetInt("level", 0));
		string[] stats = CharacterAttributes.stats;
		foreach (string text in stats)
		{
			string key = "stats." + text;
			_stats[text].SetCurrentXp(importer.GetInt(key, 0));
		}
		_customization = importer.GetString("code");
		price.FromCSV(importer);
	}

	public void SetHired()
	{
		_hired = true;
		_timer.Stop();
	}
}
