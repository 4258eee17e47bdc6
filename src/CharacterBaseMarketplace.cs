/*
 * Keeps the current base-marketplace offers grouped by weight category, builds them from a server
 * list by cloning catalog templates, and manages one expiry timer per offer. During the tutorial
 * it serves the catalog's tutorial templates instead, after giving them fresh customization codes.
 * ParseFromJSON only appends, so a fresh list needs Clear first, and RegisterTimers attaches
 * timers to whatever offers are held at that moment.
 */
using System.Collections.Generic;

public class CharacterBaseMarketplace
{
	private Dictionary<string, List<CharacterBase>> _charactersByCategory;

	public CharacterBaseMarketplace()
	{
		_charactersByCategory = new Dictionary<string, List<CharacterBase>>(3);
	}

	public void Clear()
	{
		_charactersByCategory.Clear();
	}

	public List<CharacterBase> GetCharactersByCategory(string cat, bool tutorial)
	{
		if (tutorial)
		{
			// Returns the catalog's own tutorial list rather than a copy, so changes made through
			// it alter the shared templates.
			return Singleton<GameDatabase>.Instance.BaseCharacters.GetCharactersForTutorial(cat);
		}
		// An empty list is returned if the last parse produced no offers in that category.
		List<CharacterBase> value;
		if (!_charactersByCategory.TryGetValue(cat, out value))
		{
			value = new List<CharacterBase>();
		}
		return value;
	}

	public void ParseFromJSON(object data)
	{
		CharactersCatalog baseCharacters = Singleton<GameDatabase>.Instance.BaseCharacters;
		IList<object> list = data as IList<object>;
		foreach (object item in list)
		{
			BC_Json.JsonObject jsonObject = item as BC_Json.JsonObject;
			string templateId = jsonObject.ParseString("templateId", null);
			string characterId = jsonObject.ParseString("id", null);
			string code = jsonObject.ParseString("code", null);
			System.DateTime expireDate = jsonObject.ParseTime("expire");
			// An unknown templateId makes the catalog's dictionary lookup throw
			// KeyNotFoundException, which ends parsing of the rest of the list.
			CharacterBase characterBase = CharacterBase.Instance(baseCharacters.GetCharacterById(templateId), characterId, code, expireDate);
			List<CharacterBase> value;
			// Offers are grouped by their template's weight, and a bucket is created the first
			// time a weight appears.
			if (!_charactersByCategory.TryGetValue(characterBase.Weight, out value))
			{
				value = new List<CharacterBase>(8);
				_charactersByCategory.Add(characterBase.Weight, value);
			}
			value.Add(characterBase);
		}
	}

	public void GenerateForTutorial()
	{
		RandomizeCodes("LIGHT");
		RandomizeCodes("MIDDLE");
		RandomizeCodes("HEAVY");
	}

	public void RegisterTimers()
	{
		TimerManager instance = Singleton<TimerManager>.Instance;
		foreach (KeyValuePair<string, List<CharacterBase>> charactersByCategory in _charactersByCategory)
		{
			foreach (CharacterBase item in charactersByCategory.Value)
			{
				// Each timer is keyed by the offer id and ends at the offer's expire time.
				ManagedTimer managedTimer = instance.AddTimer(item.id, item.expire);
				item.timer = managedTimer;
			}
		}
	}

	public void UnregisterTimers()
	{
		TimerManager instance = Singleton<TimerManager>.Instance;
		foreach (KeyValuePair<string, List<CharacterBase>> charactersByCategory in _charactersByCategory)
		{
			foreach (CharacterBase item in charactersByCategory.Value)
			{
				// Hired offers are skipped because SetHired has already stopped their timers.
				if (!item.hired && item.timer != null)
				{
					instance.RemoveTimer(item.timer);
				}
			}
		}
	}

	private void RandomizeCodes(string cat)
	{
		BoxerConfig instance = BoxerConfig.Instance;
		foreach (CharacterBase charactersForTutorial in Singleton<GameDatabase>.Instance.BaseCharacters.GetCharactersForTutorial(cat))
		{
			// Each tutorial template's code is regenerated from its current code and written back
			// into the catalog entry in place.
			CustomConfigurationCode customConfigurationCode = Singleton<CharacterManager>.Instance.GenerateCodeFromTemplate(charactersForTutorial.Weight, charactersForTutorial.customization, instance, false);
			charactersForTutorial.customization = customConfigurationCode.code;
		}
	}
}
