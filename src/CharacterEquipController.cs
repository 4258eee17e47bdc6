/*
 * Drives the boxer equipment screen. Start wires the back, upgrade and shop buttons and the
 * category tabs, then opens an edit session on the shared VisualItemChanger for the current
 * character, prepares the 3D stage and preview texture, and fills the item list. Each tab change
 * rebuilds the list from inventory items of that category and the character's weight, puts the
 * default item first, and zooms the camera to the matching body part. Equipping an item updates
 * the changer, the stage model and the rows' equipped flags. Going back posts all equipped items
 * when the changer reports pending changes, and the screen closes only after the request
 * completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterEquipController : MonoBehaviour  {
  public GameObject stage = null;
  public GameObject upgradeShop = null;
  public GameObject visualShop = null;
  public GameObject btnBack = null;
  public GameObject btnUpgrade = null;
  public GameObject btnShop = null;
  public GameObject scrollList = null;
  public StatusBar statusBar = null;
  public TabBar itemCateogories = null;

  /// <summary>
  /// Per-category camera zoom; ZoomCategory passes the x, y and z components as the three Zoom
  /// arguments.
  /// </summary>
  public Vector3 shoesZoom = Vector3.zero;
  public Vector3 pantsZoom = Vector3.zero;
  public Vector3 glovesZoom = Vector3.zero;
  public Vector3 chestZoom = Vector3.zero;
  public Vector3 backZoom = Vector3.zero;
  public Vector3 armsZoom = Vector3.zero;

  

  /// <summary>
  /// One row of the item list: the item, its slot class, and whether it is the object the changer
  /// holds for that slot. visual is checked for null before it is used.
  /// </summary>
  public class EquippedItem {
    public VisualItem visual;
    public ShopItemClass itemClass;
    public bool equipped = false;
  }

  private List<EquippedItem> listAdapter;
  private MultiColWrapped listView;
  /// <summary>
  /// Set at the end of Start. RefreshContents does nothing before then, because the list, list view
  /// and changer are assigned only in Start.
  /// </summary>
  private bool started = false;
  private VisualItemChanger visualChanger;
  /// <summary>
  /// True from sending the save request until that request completes or fails; OnBack ignores
  /// presses during that time.
  /// </summary>
  private bool saving = false;

  private void Start () {

    btnBack.AddComponent<UIEventListener>().onClick = delegate(GameObject a) {
      OnBack();
    };
    btnUpgrade.AddComponent<UIEventListener>().onClick = this.OnBtnUpgrade;
    btnShop.AddComponent<UIEventListener>().onClick = this.OnBtnShop;

    // The default tab is activated before the delegate is attached, so this activation does not
    // reach OnVisualItemCategoryChanged; RefreshContents below fills the list instead.
    itemCateogories.ActivateTabByName(itemCateogories.tabDefault);
    itemCateogories.tabEventDelegate += OnVisualItemCategoryChanged; 

    this.listAdapter = new List<EquippedItem>(16);
    this.listView = scrollList.GetComponentInChildren<MultiColWrapped>();
    this.visualChanger = Singleton<CharacterManager>.Instance.VisualChanger;
    this.started = true;
    this.RefreshContents();

  }

  private void OnVisualItemCategoryChanged(string tab, bool active) 
  {
    // Tab events also arrive when a tab is deactivated; only the newly active tab triggers a
    // refresh and a smooth zoom.
    if (!active) return;
    this.RefreshVisualItems();
    ZoomCategory(true);
  }

  private void OnClosing() {
    GetComponentInChildren<UIBoxerTexture>().Release();
    stage.GetComponentInChildren<Character3DSelection>().ResetRenderStage();
  }

  private void OnChangePanel() {
    visualChanger.EndEdit();
  }

  private void RefreshContents() {
    if (this.started) {
      this.saving = false;
      // BeginEdit returns early while the changer already has a character, so a session that is
      // still open is kept.
      this.visualChanger.BeginEdit(CharacterManager.CurrentCharacter(), this.statusBar);
      
      stage.GetComponentInChildren<Character3DSelection>().InitRenderStage("CameraEquip", true);
      // The stage shows the changer's character, which is the one passed to BeginEdit unless an
      // earlier session was still open.
      stage.GetComponent<Character3DSelection>().ChangeCharacter(visualChanger.character);
      GetComponentInChildren<UIBoxerTexture>().Init(
        stage.GetComponentInChildren<Character3DSelection>().mainCamera
      );

      this.RefreshVisualItems();
      // Zooms without smoothing on first show, unlike the smooth zoom used on tab changes.
      ZoomCategory(false);
    }
  }

  private void RefreshVisualItems() {
    listAdapter.Clear();

    Character current = visualChanger.character;
    List<VisualItem> filterItems = Singleton<PlayerData>.Instance.Inventory.FilterVisual(itemCateogories.selection, current.Weight);

    ShopItemClass itemClass = ShopItemsConstants.GetVisualTypeByCategory(itemCateogories.selection);
    VisualItem equippedItem = visualChanger.GetEquipped(itemClass);

    int idx = 0;
    bool canUpgrade = false;

    // The weight's default item for this slot is inserted at index 0, ahead of the inventory
    // items.
    filterItems.Insert(0, Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(current.Weight, itemClass));
    for (int i=0; i < filterItems.Count; ++i) {
      EquippedItem data = new EquippedItem();
      // This is a reference comparison: a row is marked equipped only when it holds the same
      // VisualItem object the changer holds for this slot.
      data.equipped = equippedItem == filterItems[i];
      data.itemClass = itemClass;
      data.visual = filterItems[i];
      if (data.equipped) {
        // If no row matches, idx stays 0, so the list scrolls to the default item.
        idx = i;
      }
      listAdapter.Add(data);
      // The upgrade button is shown if any non-null item in the list can be upgraded.
      canUpgrade |= data.visual != null && data.visual.canUpgrade;
    }
    listView.SetContents(listAdapter);
    // The scroll target uses integer division by two, so item 5 gives 2, and item 4 also gives 2.
    listView.MoveTo(idx / 2, true);
    btnUpgrade.SetActive(canUpgrade);

    Analytics.SendDesignEvent(
      Analytics.EventArea.GP,
      "BOXER_EQUIP",
      "View",
      CharacterManager.CurrentCategory(),
      itemCateogories.selection
    );
  }

  private void OnBtnShop(GameObject btn) {
    String currentTabName = itemCateogories.selection;
    // Passes the current tab and the character's weight through UIManager.Context under Shop/ keys
    // before the shop opens as a sub-panel.
    UIManager.Context.SetString("Shop/Category", currentTabName);
    UIManager.Context.SetString("Shop/WeightCategory", CharacterManager.CurrentCharacter().Weight);
    UIManager.ShowView(visualShop, UIManager.OpenMode.SubPanel);
  }

  private void OnBtnUpgrade(GameObject btn) {
    String currentTabName = itemCateogories.selection;
    UIManager.Context.SetString("Shop/Category", currentTabName);
    UIManager.Context.SetString("Shop/WeightCategory", CharacterManager.CurrentCharacter().Weight);
    UIManager.ShowView(upgradeShop, UIManager.OpenMode.SubPanel);
    Analytics.SendDesignEvent(
      Analytics.EventArea.GP,
      "UPGRADEVIEW",
      CharacterManager.CurrentCategory(),
      itemCateogories.selection
    );
  }

  private void OnBack() {

    // Ignores back presses while the screen is hidden or disabled, or while a save is pending, so a save is not sent twice.
    if (!gameObject.activeSelf || !enabled || saving) {
      return;
    }

    // Without pending changes the screen closes at once. Otherwise the final analytics and the
    // stat-change event go out before the save request.
    if (visualChanger.HasPendingChanges) {
      visualChanger.ReportFinalAnalytics();
      Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_STATS_CHANGED);
      
      ChallengeCommand command = new ChallengeCommand(HttpVerb.Post, "/me/gym/visual");
      command.SetArg("character_id", visualChanger.character.id);
      command.SetArg("code", visualChanger.character.customization);
      command.SetArg("items", visualChanger.AllEquipped());
      // Leaving waits for the server to accept the save. On failure only the saving flag is
      // cleared, so the screen stays open and a later back press sends the save again.
      command.OnComplete += delegate(AsyncCommand cmd) {
        saving = false;
        UIManager.Instance.Back();
      };
      command.OnFailure += delegate(AsyncCommand cmd) {
        saving = false;
      };
      // Set before Send, so a back press that arrives during the request is ignored.
      saving = true;
      command.Send();
    }
    else {
      UIManager.Instance.Back();
    }
  }

  private void OnItemEquipped(GameObject equipItem) {
    CharacterEquipItem item = equipItem.GetComponent<CharacterEquipItem>();
    listAdapter.ForEach(delegate(EquippedItem obj) {
      // Rows holding the same VisualItem object as the tapped item become equipped, and every
      // other row is cleared.
      obj.equipped = (obj.visual == item.equipData.visual);
    });
    listView.Refresh();

    ShopItemClass itemClass = ShopItemsConstants.GetVisualTypeByCategory(itemCateogories.selection);

    VisualItem equippedItem = item.equipData.visual;
    // Equip recomputes the changer's pending flag and shows the stat bonus; the stage model is
    // updated separately below.
    visualChanger.Equip(itemClass, equippedItem);
    // Analytics
    visualChanger.ReportEquipAnalytics(itemClass, equippedItem);

    stage.GetComponentInChildren<Character3DSelection>().SetVisualItem(itemClass, equippedItem);

    listView.GetComponent<UICenterOnChild>().Recenter(
      // item was within a container
      item.transform.parent.gameObject, false
    );

  }

  private void ZoomCategory(bool smooth) {
    ShopItemClass category = ShopItemsConstants.GetVisualTypeByCategory(itemCateogories.selection); 

    // Each listed class has its own zoom, and any other class falls back to the chest zoom, the
    // same as VisualTattooChest.
    switch (category)
    {
    case ShopItemClass.VisualShoes :
        stage.GetComponent<Character3DSelection>().Zoom(shoesZoom.x, shoesZoom.y, shoesZoom.z, smooth);
        break;
    case ShopItemClass.VisualShorts :
        stage.GetComponent<Character3DSelection>().Zoom(pantsZoom.x, pantsZoom.y, pantsZoom.z, smooth);
        break;
    case ShopItemClass.VisualGloves :
        stage.GetComponent<Character3DSelection>().Zoom(glovesZoom.x, glovesZoom.y, glovesZoom.z, smooth);
        break;
    case ShopItemClass.VisualTattooArm :
        stage.GetComponent<Character3DSelection>().Zoom(armsZoom.x, armsZoom.y, armsZoom.z, smooth);
        break;
    case ShopItemClass.VisualTattooChest :
        stage.GetComponent<Character3DSelection>().Zoom(chestZoom.x, chestZoom.y, chestZoom.z, smooth);
        break;
    case ShopItemClass.VisualTattooBack :
        stage.GetComponent<Character3DSelection>().Zoom(backZoom.x, backZoom.y, backZoom.z, smooth);
        break;
      default :
        stage.GetComponent<Character3DSelection>().Zoom(chestZoom.x, chestZoom.y, chestZoom.z, smooth);
        break;
    }
  }

}
