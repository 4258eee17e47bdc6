/// <summary>
/// Builds three POST marketplace sale commands: list a character with a promotion id and coins,
/// complete a sale, or restore it, the last two by sale id only.
/// </summary>
public class CharacterSellCommand : ChallengeCommand
{

    public CharacterSellCommand(CharacterOnSale onSale, CharacterSaleOptions options) : base(HttpVerb.Post, "/marketplace/sales/sell")
    {
        SetArg("character", onSale.character.id);
        SetArg("promotion", options.promotion.id);
        SetArg("coins", options.coins);
    }
}


public class CharacterSellCompleteTransaction : ChallengeCommand
{
	public CharacterSellCompleteTransaction(CharacterOnSale onSale) : base(HttpVerb.Post, "/marketplace/sales/complete")
	{
		SetArg("sale_id", onSale.saleId);
	}
}

public class CharacterPutBack : ChallengeCommand
{
	public CharacterPutBack(CharacterOnSale onSale) : base(HttpVerb.Post, "/marketplace/sales/restore")
	{
		SetArg("sale_id", onSale.saleId);
	}
}
