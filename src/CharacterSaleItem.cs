/*
 * Shows one of the player's characters in a sell list and keeps its sale state on screen.
 * RefreshData caches the countdown label. It then fills everything for a new CharacterOnSale, or
 * only re-evaluates the sale status for the same one. FillSaleStatus picks one of five layouts and
 * sets checkStatusChanged only for a sale that is still running. While that flag is set, Update
 * polls the sale every frame, either redrawing the status once the sale ends or updating the
 * countdown text. The sell button sends the row's GameObject upward as OnItemSell.
 */
using UnityEngine;

public class CharacterSaleItem : MonoBehaviour
{
    // Navigation
    public GameObject btnSell;

    // Boxer status
    public GameObject status;
    public GameObject saleStatus;
    public GameObject txtPromoLabel;
    public GameObject txtSaleTime;

    public GameObject price;

    /// <summary>
    /// Assigned only by RefreshData; Refresh and FillSaleStatus dereference it, so RefreshData must
    /// run before them.
    /// </summary>
    private CharacterOnSale saleItem;
    private TimerHelper timerHelper;
    /// <summary>
    /// True only while the shown sale is running, so Update does no work for an active, unlisted,
    /// sold or expired character.
    /// </summary>
    private bool checkStatusChanged;

    //cached data
    private GameObject _txtTimer = null;

    public CharacterOnSale item { get { return saleItem; } }

    /// <summary>
    /// Inits helper timer.
    /// </summary>
    void Awake()
    {
        timerHelper = new TimerHelper();
        checkStatusChanged = false;
    }

    /// <summary>
    /// Inits buttons.
    /// </summary>
    void Start()
    {
        btnSell.AddComponent<UIEventListener>().onClick = (GameObject) =>
            {
                SendMessageUpwards("OnItemSell", this.gameObject);
            };
    }

    // Fill the character box
    public void RefreshData(CharacterOnSale onSale)
    {
        // Cached before Refresh runs, because FillSaleStatus writes the countdown into this label
        // for a running sale.
        if (_txtTimer == null)
        {
            _txtTimer = txtSaleTime.transform.FindChild("txt_timer").gameObject;
        }
       
        // The same reference means only the sale status may have changed, so the character details
        // are not refilled.
        if (onSale != saleItem)
        {
            saleItem = onSale;
            Refresh();
        }
        else
        {
            FillSaleStatus();
        }
    }

    public void Refresh()
    {
        FillCharacter();
        FillSaleStatus();
    }

    /// <summary>
    /// Updates sale timer.
    /// </summary>
    void Update()
    {
        if (checkStatusChanged)
        {
            // When the sale becomes sold or inactive, FillSaleStatus switches layout and clears
            // checkStatusChanged, which ends the polling. Otherwise the label is rewritten only
            // when the helper reports a change in TimeLeft.
            if (saleItem.IsSold)
            {
                FillSaleStatus();
            }
            else if (!saleItem.IsActive)
            {
                FillSaleStatus();
            }
            else if (timerHelper.isTimeChanged(saleItem.TimeLeft))
            {
                timerHelper.SetTime(saleItem.TimeLeft);
                timerHelper.FormatTime(_txtTimer);
            }
        }
    }
    
    private void FillCharacter()
    {
        Character c = saleItem.character;

        UITools.SetLabelText(transform, "txt_name", c.Name);
        UITools.SetLabelText(transform, "txt_nickname", c.Alias);

        UITools.SetLocalizedText(gameObject, "txt_category", c.Weight);
        UITools.SetLocalizedText(gameObject, "txt_country", c.Nation);

        gameObject.GetComponentInChildren<StatsPanel>().RefreshData(c);
        gameObject.GetComponentInChildren<LevelBar>().RefreshData(c);
        gameObject.GetComponentInChildren<BeltsList>().RefreshData(c);
    }

    private void FillSaleStatus()
    {
        // The branches are checked in order, so the current character shows only the active-boxer
        // status even if it is listed or sold. A sold listing is handled before the IsActive
        // check.
        bool isActive = (saleItem.character == CharacterManager.CurrentCharacter());

        if (isActive)
        {
            checkStatusChanged = false;
            saleStatus.SetActive(false);
            status.SetActive(true);
            price.SetActive(false);
            btnSell.SetActive(false);

            UITools.SetLocalizedText(status, "TXT_active_boxer");
        }
        else if (!saleItem.IsOnSale)
        {
            // Not listed: only the sell button shows, with skin 0 and the Sell text.
            saleStatus.SetActive(false);
            status.SetActive(false);
            price.SetActive(false);
            checkStatusChanged = false;

            btnSell.SetActive(true);
            btnSell.GetComponent<UIImageButtonSkinned>().SetCurrentSkin(0);
            UITools.SetLocalizedText(btnSell, "TXT_sell");
        }
        else if (saleItem.IsSold)
        {
            // Sold: the status and the earned coins and gems are shown, and the button turns into
            // Redeem with skin 1.
            checkStatusChanged = false;
            saleStatus.SetActive(false);
            status.SetActive(true);
            price.SetActive(true);
            btnSell.SetActive(true);
            btnSell.GetComponent<UIImageButtonSkinned>().SetCurrentSkin(1);

            UITools.SetLocalizedText(status, "TXT_sold");
            UITools.FillSingleCreditsGain(price, saleItem.options.coins, saleItem.options.gems);
            UITools.SetLocalizedText(btnSell, "TXT_redeem");
        }
        else if (saleItem.IsActive)
        {
            // Running sale: the only branch that turns polling on. The countdown is written once
            // here so it appears before the next Update.
            checkStatusChanged = true;
            saleStatus.SetActive(true);
            status.SetActive(false);
            price.SetActive(true);
            btnSell.SetActive(false);

            timerHelper.SetTime(saleItem.TimeLeft);
            timerHelper.FormatTime(_txtTimer);

            if (saleItem.HasPromotion())
            {
                txtPromoLabel.SetActive(true);
                // The promotion id is used directly as the localization key for the promo label.
                UITools.SetLocalizedText(txtPromoLabel, saleItem.options.promotion.id);
            }
            else
            {
                txtPromoLabel.SetActive(false);
            }

            UITools.FillSingleCreditsGain(price, saleItem.options.coins, saleItem.options.gems);
        }
        else
        {
            // On sale but neither sold nor active: shown as expired, with the status text and a
            // Sell back button.
            checkStatusChanged = false;
            saleStatus.SetActive(false);
            status.SetActive(true);
            price.SetActive(false);
            btnSell.SetActive(true);

            btnSell.GetComponent<UIImageButtonSkinned>().SetCurrentSkin(1);
            UITools.SetLocalizedText(status, "TXT_sale_expired");
            UITools.SetLocalizedText(btnSell, "TXT_sell_back");
        }
    }
}
