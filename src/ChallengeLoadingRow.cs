/*
 * Fills one row of the challenge loading list with a rival's match number, name, head texture,
 * level bar and gym name. HideDetails fills the same row with placeholders instead.
 */
using UnityEngine;

public class ChallengeLoadingRow : MonoBehaviour
{
    const string empty_details = "--";
	public void RefreshContents(Character character, int match)
	{
		// match is zero-based and displayed one higher, so 0 shows as match 1.
		UITools.SetLocalizedFormattedText(transform, "txt_match", "TXT_match_num", match + 1);
		UITools.SetCharacterName1Row(transform, "txt_name", character.Name, character.Alias);
		transform.FindChild("tex_head").GetComponent<BoxerSnapTexture>().SetBoxer(character.customization);
        transform.FindChild("level").GetComponent<LevelBar>().RefreshData(character);
        SetGymDetails(character);
	} 

    public void SetGymDetails(Character character)
    {
        UITools.SetLocalizedText(transform, "txt_gym", "TXT_gym");
        // Only null falls back to the fixed name; an empty GymName is shown as it is.
        if (character.GymName != null)
        {
            UITools.SetLabelText(transform, "txt_gym_name", character.GymName, false);
        }
        else
        {
            UITools.SetLabelText(transform, "txt_gym_name", "Raldavia", false);
        }
        // Layout is redone after the label texts change, so positions follow the new text sizes.
        GetComponent<TextRelativeLayout>().DoLayout();
    }

    public void HideDetails(int match)
    {
        UITools.SetLocalizedFormattedText(transform, "txt_match", "TXT_match_num", match + 1);
        UITools.SetCharacterName1Row(transform, "txt_name", empty_details, empty_details);
        // The label used here is "txt_gym_name", the same one SetGymDetails writes to.
        UITools.SetLabelText(transform, "txt_gym_name", empty_details, false);
        transform.FindChild("tex_head").GetComponent<BoxerSnapTexture>().SetPlaceholder();
        transform.FindChild("level").GetComponent<LevelBar>().ResetBar();
    }

}
