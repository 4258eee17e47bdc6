/*
 * Shows one shop category as a selectable button. RefreshData stores the category data, sets the
 * localized name and icon, and either enables the button or grays it out. A click sends
 * OnCategorySelected up the hierarchy with this object.
 */
using UnityEngine;

public class ShopCategoryItem : MonoBehaviour
{
    public Category category { get { return data.category; } }

    private ShopCategoryController.CategoryData data;
    public GameObject btnSelect;
    public GameObject txtCategoryName;
    public GameObject imgIcon;

    public void RefreshData(ShopCategoryController.CategoryData categoryData) {
        data = categoryData;

        UITools.SetLocalizedText(txtCategoryName, data.category.id);
        UITools.ChangeSprite(imgIcon, data.category.icon);
        // A grayed category loses its collider so the button cannot be clicked, and its widgets
        // are tinted gray.
        if (data.grayed) {
            btnSelect.GetComponent<Collider>().enabled = false;
            GetComponent<GrayWidgets>().SetGray();
        } else {
            btnSelect.GetComponent<Collider>().enabled = true;
            GetComponent<GrayWidgets>().SetFullColor();
        }
    }

    // Use this for initialization
    void Start () {
        btnSelect.AddComponent<UIEventListener>().onClick = delegate(GameObject go) {
            SendMessageUpwards("OnCategorySelected", gameObject);
        };
    }
}
