/*
 * Shows one friend's boxer in a list row: RefreshData fills the name, the nick-and-weight line,
 * the level bar and the portrait from a FriendCharacter, and a click passes that character upward.
 */
using UnityEngine;

public class FriendCharacterItem : ListElementBehavior
{
	public BoxerSnapTexture boxerTexture;
	public GameObject 	boxerName;
	public GameObject	boxerNick;
	public LevelBar		boxerLevel;
	public FriendCharacter	info;

	public override void RefreshData(object data)
	{
		// Do nothing if the info is the same
		if (info != data)
		{
			info = data as FriendCharacter;
			string boxerWeight = TextManager.GetText(info.character.Weight);
			UITools.SetLabelText(boxerName, info.character.Name, true);
			// The localized weight text goes into the format after the alias.
			UITools.SetLocalizedFormattedText(boxerNick, "TXT_market_nick_row", new object[]{info.character.Alias, boxerWeight});
			boxerLevel.RefreshData(info.character);
			boxerTexture.SetBoxer(info.character.customization);
		}
	}

	private void OnInfoClicked()
	{
		// If no parent handles ShowBoxerDetails, the click does nothing and raises no error.
		SendMessageUpwards("ShowBoxerDetails", info.character, SendMessageOptions.DontRequireReceiver);
	}
}
