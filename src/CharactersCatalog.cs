/*
 * Holds the boxer templates loaded from a CSV descriptor in three fixed weight categories, LIGHT,
 * MIDDLE and HEAVY. Tutorial templates are kept apart from regular ones, and every template is
 * also indexed by id. LoadDescriptor replaces the whole contents, and the marketplace uses the id
 * index to build its offers.
 */
using System;
using System.Collections.Generic;

public class CharactersCatalog
{
	private Dictionary<string, List<CharacterBase>> _charactersForTutorial;

	private Dictionary<string, List<CharacterBase>> _charactersByCategory;

	private Dictionary<string, CharacterBase> _charactersById;

	public CharactersCatalog()
	{
		_charactersForTutorial = new Dictionary<string, List<CharacterBase>>(3);
		_charactersByCategory = new Dictionary<string, List<CharacterBase>>(3);
		_charactersById = new Dictionary<string, CharacterBase>(60);
		_charactersByCategory.Add("LIGHT", new List<CharacterBase>(20));
		_charactersByCategory.Add("MIDDLE", new List<CharacterBase>(20));
		_charactersByCategory.Add("HEAVY", new List<CharacterBase>(20));
		_charactersForTutorial.Add("LIGHT", new List<CharacterBase>(5));
		_charactersForTutorial.Add("MIDDLE", new List<CharacterBase>(5));
		_charactersForTutorial.Add("HEAVY", new List<CharacterBase>(5));
	}

	public void LoadDescriptor(string data)
	{
		_charactersById.Clear();
		_charactersByCategory["LIGHT"].Clear();
		_charactersByCategory["MIDDLE"].Clear();
		_charactersByCategory["HEAVY"].Clear();
		_charactersForTutorial["LIGHT"].Clear();
		_charactersForTutorial["MIDDLE"].Clear();
		_charactersForTutorial["HEAVY"].Clear();
		CSVImporter cSVImporter = new CSVImporter(data, true, true);
		XpTable xpChart = Singleton<GameDatabase>.Instance.XpChart;
		while (cSVImporter.MoveNext())
		{
			CharacterBase characterBase = new CharacterBase(xpChart);
			string text = cSVImporter.GetString("flag");
			// Rows flagged OFFERS are skipped entirely and never reach any list or the id index.
			if (!(text == "OFFERS"))
			{
				characterBase.FromCSV(cSVImporter);
				if (characterBase.tutorial)
				{
					// A weight other than the three categories throws KeyNotFoundException here.
					_charactersForTutorial[characterBase.Weight].Add(characterBase);
				}
				else
				{
					_charactersByCategory[characterBase.Weight].Add(characterBase);
				}
				// Dictionary.Add throws on a duplicate id, which stops the load partway through.
				_charactersById.Add(characterBase.id, characterBase);
			}
		}
		// Coin-priced templates are moved before those without a coin price. List.Sort is
		// unstable, so the order within each group is not kept.
		_charactersByCategory["LIGHT"].Sort(PartitionByPrice);
		_charactersByCategory["MIDDLE"].Sort(PartitionByPrice);
		_charactersByCategory["HEAVY"].Sort(PartitionByPrice);
	}

	private int PartitionByPrice(CharacterBase b1, CharacterBase b2)
	{
		if (b1.price.coins != 0 && b2.price.coins == 0)
		{
			return -1;
		}
		if (b2.price.coins != 0 && b1.price.coins == 0)
		{
			return 1;
		}
		return 0;
	}

	public CharacterBase GetRandomTemplate(string cat)
	{
		// Samples only from the tutorial list of that category.
		return RandomUtils.sample(_charactersForTutorial[cat], 0);
	}

	public List<CharacterBase> GetCharactersByCategory(string categoryId)
	{
		return _charactersByCategory[categoryId];
	}

	public List<CharacterBase> GetCharactersForTutorial(string categoryId)
	{
		return _charactersForTutorial[categoryId];
	}

	public CharacterBase GetCharacterById(string productId)
	{
		// Throws KeyNotFoundException for an unknown id instead of returning null.
		return _charactersById[productId];
	}
}
