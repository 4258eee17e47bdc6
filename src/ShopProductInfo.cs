/*
 * Holds one shop product's prices, discounts, stock limit and date windows. The constructor sets
 * defaults, then FromCSV overwrites every field except train_cat with values read by column name
 * from the importer.
 */
using UnityEngine;

public class ShopProductInfo : CSVImport
{
    /// <summary>
    /// Coin and gem prices are arrays, each read from one column with 0 as the fallback.
    /// </summary>
    public int[] coins;
    public int[] gems;
    public int discount_coins;
    public int discount_gems;
    public bool remove;
    public bool remove_after_promotion;
    public int limited_stock;
    public int quantity;
    public System.DateTime discount_start;
    public System.DateTime discount_end;
    public System.DateTime limited_start;
    public System.DateTime limited_end;
    public System.DateTime available_start;
    public System.DateTime available_end;
    public string train_cat;

    public ShopProductInfo()
    {
        remove = false;
        remove_after_promotion = false;
        discount_coins = 0;
        discount_gems = 0;
        quantity = 1;
        // Matches the -1 fallback that FromCSV passes to GetInt.
        limited_stock = -1;
    }

    public void FromCSV(CSVImporter importer)
    {
        coins = importer.GetIntArray("coins", 0);
        gems = importer.GetIntArray("gems", 0);
        discount_coins = importer.GetInt("discount_coins", 0);
        discount_gems = importer.GetInt("discount_gems", 0);
        limited_stock = importer.GetInt("limited_stock", -1);
        // These TryGet reads take no fallback argument, so the constructor defaults of 1 and false
        // are replaced by whatever they return.
        quantity = importer.TryGetInt("quantity");
        remove = importer.TryGetBool("remove");
        remove_after_promotion = importer.TryGetBool("remove_after_promotion");
        // Each start/end pair bounds one window: discount, limited stock, then availability.
        discount_start = importer.GetDate("discount_start");
        discount_end = importer.GetDate("discount_end");
        limited_start = importer.GetDate("limited_start");
        limited_end = importer.GetDate("limited_end");
        available_start = importer.GetDate("available_start");
        available_end = importer.GetDate("available_end");
    }

}
