/// <summary>
/// Sends a world-marketplace purchase as a POST, passing the listing's sale id, seller id and
/// category.
/// </summary>
internal class BuyUserMadeCharacter : ChallengeCommand
{
    public BuyUserMadeCharacter(WorldMarketData item) : base(HttpVerb.Post, "/marketplace/world/buy")
    {
        SetArg("sale_id", item.id);
        SetArg("seller_id", item.sellerID);
        SetArg("category", item.category);
    }
}
