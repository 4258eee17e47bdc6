/*
 * Holds percentage boosts per stat name for one training, read from JSON or merged from shop
 * items. Missing stats give 0.
 */
using BC_Json;
using System.Collections.Generic;

public class TrainingBoost : JsonParsable
{
	SortedList<string, int> boosts;
	
	public TrainingBoost()
	{
		boosts = new SortedList<string, int>(5);
	}
	
	public TrainingBoost(string trainingId)
	{
		boosts = new SortedList<string, int>(5);
	}
	
	public void ParseFromJSON(object data)
	{
		JsonObject boostsData = data as JsonObject;
		
		foreach(KeyValuePair<string, object> boost in boostsData)
		{
			// Uses Add, so a key that is already present throws instead of being overwritten.
			boosts.Add(boost.Key, BC_Json.utils.ParseInt(boost.Value));
		}
	}
	

	public int GetBoost(string key)
	{
		if (boosts.ContainsKey(key))
			return boosts[key];
		
		return 0;
	}
	
	public void AddBoost(string stat, int value)
	{
		boosts.Add(stat, value);
	}
	
	/// <summary>
	/// For each stat an action's descriptor sets, keeps the larger of the existing boost and the
	/// action's first upgrade value.
	/// </summary>
	public void MergeBoosts(ShopItem item)
	{
		foreach(ItemAction a in item.actions)
		{
			for (int i = 0; i < CharacterAttributes.numStats; i++)
			{
				string stat = CharacterAttributes.stats[i];
				
				if (!a.descriptor.IsStatSet(i))
					continue;
				
				int value = 0;
				if (!boosts.TryGetValue(stat, out value))
				{
					boosts.Add(stat, a.updgradeValues[0]);
				}
				else if (value < a.updgradeValues[0])
				{
					boosts[stat] = a.updgradeValues[0];
				}
			}
		}
	}
}
