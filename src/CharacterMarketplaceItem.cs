/*
 * Drives one marketplace listing row. It shows a listed character's price, name, alias, weight,
 * level, head picture and promotion badge, and switches the row between buyable, sold, hired and
 * expired states. Start wires the buy and info buttons, which send the row's GameObject upward
 * with SendMessageUpwards only while the listing still has time left. An item set through
 * RefreshData or the item property before Start is drawn by Start itself. After Start, only
 * RefreshData redraws, and the item setter just stores the value.
 */
using System;
using UnityEngine;

public class CharacterMarketplaceItem : MonoBehaviour
{
    /// <summary>
    /// Listing shown by this row, null until one is assigned. Refresh, ItemNotExpired and
    /// OnTimerExpired read it without a null check, so they need an item to be set.
    /// </summary>
    WorldMarketData _item = null;
    public WorldMarketData item
    {
        get { return _item; }
        set { _item = value; }
    }

    public GameObject btnBuy;
    public GameObject btnInfo;
    public GameObject imgHead;

    public GameObject txtBoxerName;
    public GameObject txtNick;
    public GameObject expired;
    public GameObject txtTimer;

    public GameObject boxerLevel;
    public GameObject price;

    public Color hiredColor;
    public Color soldColor;

    public Action<GameObject> onBuy;
    public Action<GameObject> onInfo;

    /// <summary>
    /// Set once Start has wired the buttons and timer label; until then RefreshData only stores the
    /// item and leaves drawing to Start.
    /// </summary>
    private bool started = false;

    // Use this for initialization
    void Start()
    {
        // Setup Buy button
        btnBuy.AddComponent<UIEventListener>().onClick = (GameObject) =>
        {
            // Checks the end date again at click time, so a click that arrives after the listing
            // ended sends nothing.
            if (ItemNotExpired())
            {
                SendMessageUpwards("OnMarketBuy", this.gameObject);
            }
        };

        // Setup Info button
        btnInfo.AddComponent<UIEventListener>().onClick = (GameObject) =>
        {
            if (ItemNotExpired())
            {
                SendMessageUpwards("OnMarketInfo", this.gameObject);
            }
        };

        started = true;

        UITools.SetLocalizedText(txtTimer, "txt_expire", "TXT_time_left");

        // Prevents creation exceptions.
        if (_item != null)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Redraws only when a different object is passed; passing the same reference does nothing,
    /// even if its fields have changed since the last draw.
    /// </summary>
    public void RefreshData(WorldMarketData shopItem)
    {
        if (shopItem != _item)
        {
            _item = shopItem;

            if (started)
                Refresh();
        }
    }

    /// <summary>
    /// Subtracts ChallengeClient.Now from endDate in seconds: an end date 30 s ahead gives 30 and
    /// true, one 5 s past gives -5 and false.
    /// </summary>
    public bool ItemNotExpired()
    {
        DateTime endDate = _item.endDate;
        float now = (float)(endDate - ChallengeClient.Now).TotalSeconds;
        return now > 0f;
    }

    /// <summary>
    /// SetSold, SetHired and SetExpired make the same layout change, hiding the buy button and
    /// countdown and showing the expired banner. They differ only in banner tint and text, and sold
    /// and expired both use soldColor.
    /// </summary>
    public void SetSold()
    {
        btnBuy.SetActive(false);
        txtTimer.SetActive(false);

        expired.SetActive(true);
        expired.GetComponentInChildren<UISprite>().color = soldColor;

        UITools.SetLocalizedText(expired, "TXT_sold");
    }

    public void SetHired()
    {
        btnBuy.SetActive(false);
        txtTimer.SetActive(false);

        expired.SetActive(true);
        expired.GetComponentInChildren<UISprite>().color = hiredColor;

        UITools.SetLocalizedText(expired, "TXT_hired");
    }

    public void SetExpired()
    {
        btnBuy.SetActive(false);
        txtTimer.SetActive(false);
        expired.SetActive(true);

        expired.GetComponentInChildren<UISprite>().color = soldColor;
        UITools.SetLocalizedText(expired, "TXT_expired");
    }

    public void Refresh()
    {
        UITools.FillSinglePrice(price, _item.price);
        UITools.SetLabelText(txtBoxerName, _item.character.Name, true);
        string weight = TextManager.GetText(_item.character.Weight);
        UITools.SetLocalizedFormattedText(txtNick, "TXT_market_nick_row", _item.character.Alias, weight);

        boxerLevel.GetComponent<LevelBar>().RefreshData(_item.character);
        imgHead.GetComponent<BoxerSnapTexture>().SetBoxer(_item.character.customization);

        if (_item.promoCode != null)
        {
            // The promotion's index in the game database picks the badge: 0 shows yellow, 1 green
            // and 2 bronze, while any other index hides all three, as a null promo code does.
            int id = GameDatabase.Instance.Promotions.GetPromotionIndexById(_item.promoCode);
            switch (id)
            {
                case 0:
                    UITools.SetActive(transform, "img_promobronze", false);
                    UITools.SetActive(transform, "img_promogreen", false);
                    UITools.SetActive(transform, "img_promoyellow");
                    break;
                case 1:
                    UITools.SetActive(transform, "img_promobronze", false);
                    UITools.SetActive(transform, "img_promogreen");
                    UITools.SetActive(transform, "img_promoyellow", false);
                    break;
                case 2:
                    UITools.SetActive(transform, "img_promobronze");
                    UITools.SetActive(transform, "img_promogreen", false);
                    UITools.SetActive(transform, "img_promoyellow", false);
                    break;
                case 3:
                default:
                    UITools.SetActive(transform, "img_promobronze", false);
                    UITools.SetActive(transform, "img_promogreen", false);
                    UITools.SetActive(transform, "img_promoyellow", false);
                    break;
            }
        }
        else
        {
            UITools.SetActive(transform, "img_promobronze", false);
            UITools.SetActive(transform, "img_promogreen", false);
            UITools.SetActive(transform, "img_promoyellow", false);
        }

        // Sold is checked before hired, and both before the clock, so a sold or hired listing is
        // never shown as buyable whatever its end date.
        if (item.sold)
        {
            SetSold();
        }
        else if (item.hired)
        {
            SetHired();
        }
        else if (DateTimeUtils.DeltaSeconds(_item.endDate, ChallengeClient.Now) > 0.01f)
        {
            // Buyable only when DeltaSeconds reports more than 0.01 between end date and now; the
            // timer label is laid out before its countdown is started.
            btnBuy.SetActive(true);
            expired.SetActive(false);
            txtTimer.SetActive(true);
            txtTimer.GetComponent<TextRelativeLayout>().DoLayout();
            txtTimer.GetComponentInChildren<Timer>().StartTimer(_item.endDate);
        }
        else
        {
            SetExpired();
        }
    }

    void OnTimerExpired()
    {
        // Leaves sold and hired rows as they are, so an expiring countdown can only turn a
        // still-open listing into the expired state.
        if (!item.sold && !item.hired)
        {
            SetExpired();
        }
    }
}
