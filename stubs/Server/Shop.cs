// Stand-in for the game's server: the item shop.
namespace GameServer
{
	static class Shop
	{
		public static void Map(WebApplication app)
		{
			app.Get("/shop/stocks", r => Store.Stocks);
		}
	}
}
