/*
 * Sends the player from a confirmation dialog or a button into shop views. ShowShortcutRequest
 * stores a filter, a jump mode and an optional callback, then shows a dialog that names
 * ShopRequestOK as its handler. That handler runs the callback and opens either the category list
 * or the product list.
 */
using System;
using UnityEngine;

public class ShopShortcut : MonoBehaviour
{
    public GameObject shopProductList;
    public GameObject shopCategoryList;
    public GameObject shopTrainingBoost;
    public string categoryFilter;
    public bool categoryLink = true;

    /// <summary>
    /// These request fields hold only the latest request.
    /// </summary>
    private Action shortOkCallback;
    private bool requestCategoryJump;
    private string requestFilter;

    public void ShowShortcutRequest(string message, bool jumpToCategory, string filter = null, Action onShortOKCallback = null)
    {
        // A null filter falls back to categoryFilter here, before the dialog opens.
        requestFilter = filter == null ? categoryFilter : filter;
        requestCategoryJump = jumpToCategory;
        shortOkCallback = onShortOKCallback;
        // The string names the ShopRequestOK handler below, so keep the two in step.
        UIManager.ShowDialogMessage(message, this.gameObject, "ShopRequestOK");
    }

    void ShopRequestOK(GameObject go)
    {
        if (shortOkCallback != null)
        {
            shortOkCallback();
        }

        if (requestCategoryJump)
        {
            OnGoToCategory(requestFilter);
        }
        else
        {
            OnGoToProduct(requestFilter);
        }
    }

    public void OnGoToProduct(string filter = null)
    {
        if (filter == null)
            filter = categoryFilter;
        // The product list gets the filter under "Shop/Category", while the category list gets it
        // under "Shop/Filter".
        UIManager.Context.SetString("Shop/Category", filter);
        UIManager.ShowView(shopProductList, UIManager.OpenMode.SubPanel);
    }

    public void OnGoToCategory(string filter = null)
    {
        if (filter == null)
            filter = categoryFilter;
        UIManager.Context.SetString("Shop/Filter", filter);
        UIManager.ShowView(shopCategoryList, UIManager.OpenMode.SubPanel);
    }

    public void OnGoToBoosts()
    {
        UIManager.ShowView(shopTrainingBoost, UIManager.OpenMode.SubPanel);
    }
}
