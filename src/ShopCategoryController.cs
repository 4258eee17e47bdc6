/*
 * A Unity component that lists the shop categories whose type equals the "Shop/Filter" string held
 * in the shared UI context. It greys out categories whose IDs appear in the "Shop/Category/Mask"
 * set and scrolls to the category chosen last time. Picking a category stores its ID in the
 * context and opens the item list as a sub-panel. Leaving the panel clears the filter, the
 * category and the mask.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopCategoryController : MonoBehaviour 
{
	public class CategoryData
	{
		public Category category;
        public bool grayed;
	}

	public GameObject listView;
	public GameObject btnBack;
	public GameObject shopItemListView;
	
	private bool started = false;
	
	private List<CategoryData> listData;

	void Start()
	{
		// RefreshContents does nothing until Start has run, because listData is created here.
		started = true;
        listData = new List<CategoryData>(10);
		RefreshContents();
	}

	void RefreshContents()
	{
		if (started)
		{
			BuildItemList ();
		}
	}

	private void OnChangePanel()
	{
		// Clears the shared selection so the next visit starts unfiltered and without a mask.
		UIManager.Context.SetString("Shop/Filter", null);
		UIManager.Context.SetString("Shop/Category", null);
        UIManager.Context.SetObject("Shop/Category/Mask", null);
	}

	void BuildItemList()
	{
		List<Category> items = Singleton<GameDatabase>.Instance.ShopDB.Categories;
		string filter = UIManager.Context.GetString("Shop/Filter");
		string lastCategory = UIManager.Context.GetString("Shop/Category");
		int centerIndex = 0;
		listData.Clear();
        HashSet<string> selectionMask = UIManager.Context.GetObject("Shop/Category/Mask") as HashSet<string>;
		items.ForEach(category => 
			{
                // Matching is exact, so a null filter keeps only categories whose type is null.
                if (category.Filter(filter))
                {
				    CategoryData data = new CategoryData();
                    data.category = category;
                    // A category is greyed only when a mask set exists and contains its ID.
                    data.grayed = (selectionMask != null) && (selectionMask.Contains(category.id));
                    if (category.id == lastCategory)
                    {
                        // The count before Add is the new entry's index; for example, if the
                        // matching category is the third one kept, the index is 2. It stays 0 when
                        // no category matches.
                        centerIndex = listData.Count;
                    }
                    listData.Add(data);
                }
			});

		UIArrayListWrapped arrayListView = listView.GetComponentInChildren<UIArrayListWrapped>();
		arrayListView.Contents = listData;	
        arrayListView.MoveTo(centerIndex);

        ShowHelpScreenOnEnter();
    }

    void ShowHelpScreenOnEnter()
    {
        string filter = UIManager.Context.GetString("Shop/Filter");
        // The "COLLECT" filter shows the fight-shop help; every other filter shows the general
        // shop help.
        if( filter == "COLLECT" )
            SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_FIGHT_SHOP, false);
        else
            SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_SHOP, false);
    }

	void OnCategorySelected(GameObject item)
	{
		ShopCategoryItem shopItem = item.GetComponent<ShopCategoryItem>();
		Category category = shopItem.category;
		// The ID is stored before the panel opens, so the item list can read it from the context.
		UIManager.Context.SetString("Shop/Category", category.id);
		UIManager.ShowView(shopItemListView, UIManager.OpenMode.SubPanel);
        // Only "COLLECT" categories send an analytics event.
        if (category.type == "COLLECT")
        {
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_EQUIP", "ViewCat", CharacterManager.CurrentCategory(), category.id);
        }
	}
}
