/*
 * Adapter for world-market boxer listings that keeps one list per weight category and points the
 * adapter's array at the selected one. Each FetchNewBoxers call switches the list, invalidates the
 * view and sends a shop query. Only the reply to the latest query is used.
 */
using System;
using System.Collections.Generic;
using BC_Json;

public class WorldMarketplace : ArrayListAdapter<WorldMarketData>
{
    List<WorldMarketData> lightBoxers;
    List<WorldMarketData> middleBoxers;
    List<WorldMarketData> heavyBoxers;
    Action onLoaded;
    AsyncCommand pendingQuery;

    public WorldMarketplace() : base()
    {
        lightBoxers = new List<WorldMarketData>(20);
        middleBoxers = new List<WorldMarketData>(20);
        heavyBoxers = new List<WorldMarketData>(20);
    }

    public void FetchNewBoxers(string cat)
    {
        // Any category other than LIGHT, MIDDLE or HEAVY leaves the current array in place.
        if (cat == "LIGHT")
        {
            array = lightBoxers;
        }
        else if (cat == "MIDDLE")
        {
            array = middleBoxers;
        }
        else if (cat == "HEAVY")
        {
            array = heavyBoxers;
        }
        NotifyDataInvalidated();
        CharacterShopQuery query = new CharacterShopQuery(cat);
        query.OnComplete += HandleFetchSuccess;
        pendingQuery = query;
        query.Send();
    }
    
    void HandleFetchSuccess(AsyncCommand cmd)
    {
        // Replies to earlier queries are dropped, so quick tab switches cannot fill the list with
        // another category's data.
        if (cmd != pendingQuery)
        {
            return;
        }
        HttpCommand query = cmd as HttpCommand;
        // A cached reply is used only when the list is empty; a fresh reply always replaces the
        // list.
        if (array.Count == 0 || !query.IsFromCache)
        {
            JsonObject res = query.GetJsonObject();
            IList<object> l = res.GetList("characterList");
            array.Clear();
            if (l != null && l.Count > 0)
            {
                foreach (object o in l)
                {
                    WorldMarketData data = new WorldMarketData();
                    data.ParseFromJSON(o);
                    Add(data);
                }
            }
        }
        NotifyDataChanged(true);
    }
}
