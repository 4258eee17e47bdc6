using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Category filter button with a popup list of shop categories of type VISUAL. Clicking the button
/// opens the popup and fills the list one frame later; a click on the list is mapped to the nearest
/// row by vertical position. Choosing a different category updates the button label and raises
/// onSelectionChanged; the current choice is read through selection.
/// </summary>
public class VisualCategoryFilter : MonoBehaviour
{
    public System.Action onSelectionChanged;

    public GameObject btnFilter;        // These two objects are the main controlls
    public GameObject popupList;
    public int defaultCategory;
    /// <summary>
    /// Half of this caps the vertical click tolerance together with half the list cell height.
    /// </summary>
    public float labelSize = 60f;       // This shoudn't be necessary


    /// <summary>
    /// Index into categories; list rows are added in the same order, so a row index is also a
    /// category index.
    /// </summary>
    private int currentSelection;
    private Transform selectionBtn;
    private List<Category> categories;


    /// <summary>
    /// Id of the chosen category, or null if categories were never loaded.
    /// </summary>
    public string selection
    {
        get { return (categories != null) ? categories[currentSelection].id : null; }
    }


    /// <summary>
    /// Categories are loaded in Awake so Start and selection can rely on them.
    /// </summary>
    void Awake()
    {
        currentSelection = 0;
        categories = Singleton<GameDatabase>.Instance.ShopDB.FilterCategories("VISUAL");
    }

    void Start()
    {
        btnFilter.AddComponent<UIEventListener>().onClick = OnToggleFilter;
        UITools.SetLocalizedText(btnFilter, categories[currentSelection].id);

        popupList.transform.FindChild("scroll_controller").gameObject.AddComponent<UIEventListener>().onClick = OnMenuPopupClicked;
        popupList.AddComponent<UIEventListener>().onClick = (go) => ShowPopupList(false);
    }

    /// <summary>
    /// Closes the popup so it is not left open when the filter is shown again.
    /// </summary>
    void OnDisable()
    {
        ClosePopupMenu();
    }


    public void ClosePopupMenu()
    {
        ShowPopupList(false);
    }

    /// <summary>
    /// Converts the touch from screen to the list's local space and picks the first row whose
    /// vertical offset is within the margin. With cellHeight 80 and labelSize 60 the margin is 30,
    /// so a click 25 units from a row's center selects it.
    /// </summary>
    private void OnMenuPopupClicked(GameObject go)
    {
        // first we get the selected item and check it's distance from center
        // leave a margin to the click and calc the nearest one, if ant.

        Vector3 clickPos = (Vector3)UICamera.currentTouch.pos;

        BasicList listView = popupList.GetComponentInChildren<BasicList>();

        Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint(clickPos);
        Vector3 localPos = listView.transform.InverseTransformPoint(worldPos);

        float clickMargin = Mathf.Min(listView.cellHeight * 0.5f, labelSize * 0.5f);

        foreach (GameObject obj in listView)
        {
            Vector3 distance = obj.transform.localPosition - localPos;
            // A click that falls between rows selects nothing and leaves the popup open.
            if (distance.y >= -clickMargin && distance.y <= clickMargin)
            {
                OnCategorySelected(obj);
                break;
            }
        }
    }

    private void OnCategorySelected(GameObject currentCentered)
    {
        BasicList listView = popupList.GetComponentInChildren<BasicList>();

        int newSelection = listView.FindItemIndex(currentCentered);
        // Reselecting the current category only closes the popup without raising the event.
        if (newSelection != currentSelection)
        {
            currentSelection = newSelection;
            UITools.SetLocalizedText(btnFilter, categories[currentSelection].id);

            if (onSelectionChanged != null)
            {
                onSelectionChanged();
            }
        }

        ShowPopupList(false);
    }

    public void ShowPopupList(bool show)
    {
        popupList.SetActive(show);
    }


    private void OnToggleFilter(GameObject go)
    {
        // BasicList needs an IEanumerator to initialize
        if (!popupList.activeSelf)
        {
            ShowCategories();
        }
        else
        {
            ShowPopupList(false);
        }
    }


    private void ShowCategories()
    {
        ShowPopupList(true);

        // The list is filled in a coroutine because it only starts after the popup has been
        // activated.
        StartCoroutine(BuildItemList());
    }

    IEnumerator BuildItemList()
    {
        // Waits one frame so the freshly activated BasicList has initialized.
        yield return null;

        BasicList listView = popupList.GetComponentInChildren<BasicList>();

        // Rows are built only the first time; later openings reuse them.
        if (listView.Count == 0 && categories != null)
        {
            Vector3 labelPos = new Vector3(0, 0, -2);

            for (int i = 0; i < categories.Count; ++i)
            {
                GameObject label = listView.Add();
                label.transform.localPosition = labelPos;         // This will set the initial values in BasicList (for snapping and ordering)
                UITools.SetLocalizedText(listView.GetItem(i), categories[i].id);
            }

            listView.ResetPosition();

            // Wait until posted and add post initialization (ulgy but not knowing any better way)
            yield return new WaitForEndOfFrame();
            // The draggable panel is reset after the frame ends so it uses the positions the list
            // has just applied.
            NGUITools.FindInParents<UIDraggablePanel>(listView.gameObject).ResetPosition();
        }
    }
}
