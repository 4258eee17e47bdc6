using UnityEngine;

/// <summary>
/// Row of the catalogue market list (filled through RefreshData by UIArrayListWrapped): shows one
/// base boxer's level and price, and its buy button sends OnBuyItem(row) to the screen above.
/// </summary>
public class CharacterBaseShopItem : MonoBehaviour
{
	public CharacterBase product;
	public GameObject btnBuy;
	public GameObject price;
	public GameObject level;

	bool started;

	void Start()
	{
		UIEventListener.Get(btnBuy).onClick += go => SendMessageUpwards("OnBuyItem", gameObject);
		started = true;
		if (product != null) {
			Refresh();
		}
	}

	public void RefreshData(CharacterBase data)
	{
		product = data;
		if (started) {
			Refresh();
		}
	}

	void Refresh()
	{
		UITools.FillSinglePrice(price, product.price);
		level.GetComponent<LevelBar>().RefreshData(product);
	}
}
