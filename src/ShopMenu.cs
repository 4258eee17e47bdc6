/*
 * A Unity menu that reads the weight class from the pressed button's parent name and stores it,
 * with a starting category, in the UI context. It then opens the shop list; leaving the menu
 * clears both values.
 */
using UnityEngine;

public class ShopMenu : MonoBehaviour {
	
	public GameObject shopList;
	
	void RefreshContents () 
	{
        SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_SHOP, false);
    }

    void OnChangePanel()
	{
		UIManager.Context.SetString("Shop/Category", null);
		UIManager.Context.SetString("Shop/WeightCategory", null);
	}

	void OnMenuSelected( GameObject btn )
	{
		string weightCategory = btn.transform.parent.name;
		UIManager.Context.SetString("Shop/WeightCategory", weightCategory);
		// Every weight class opens on the "ICV_GLOVE" category first.
		UIManager.Context.SetString("Shop/Category", "ICV_GLOVE");
		UIManager.ShowView(shopList, UIManager.OpenMode.SubPanel);
	}
}
