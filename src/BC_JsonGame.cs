// BC_Json.utils helpers that build game objects; kept apart so the JSON core in BC_Json.cs builds on its own.
namespace BC_Json
{
	public static partial class utils
	{
		public static VirtualCurrency.Credits ParsePrice(JsonObject json)
		{
			return ParseFromJSON<VirtualCurrency.Credits>(json);
		}

		/// <summary>
		/// owned: the boxer belongs to the player, so its gear comes from the player's inventory;
		/// updateStats: the stats take the gear's boosts.
		/// </summary>
		public static Character ParseCharacter(object json, bool owned, bool updateStats = false)
		{
			JsonObject data = (JsonObject)json;
			Character c = CharacterManager.CreateCharacter();
			c.id = data.ParseID("id");
			c.FromJSON(data, Singleton<GameDatabase>.Instance.XpChart);
			if (owned)
				c.SetVisual(new CustomConfigurationCode(c.customization).DecodeVisualConfiguration(c.Weight), Singleton<PlayerData>.Instance.Inventory);
			if (updateStats)
				c.UpdateStats();
			return c;
		}
	}
}
