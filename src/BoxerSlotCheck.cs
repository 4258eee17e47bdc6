using UnityEngine;

/// <summary>
/// Checks before a boxer is bought that the gym has a free slot. When it has none, the player is
/// offered to go and buy one (while the gym can still grow) or told that the gym is full.
/// </summary>
public class BoxerSlotCheck : MonoBehaviour
{
	public bool CheckEnoughtSlots()
	{
		int gymSlotCount = Singleton<PlayerData>.Instance.GymSlotCount;
		if (Singleton<CharacterManager>.Instance.Characters.Count < gymSlotCount) {
			return true;
		}
		if (gymSlotCount < Singleton<GameDatabase>.Instance.BoxerSlotsConfig.numSlots) {
			UIManager.ShowActionDialog(TextManager.GetText("HINT_BUY_SLOT"), TextManager.GetText("TXT_goto_boxers"), this, "OnGotoBoxerAction", null);
		} else {
			UIManager.ShowLocalizedAlert("TXT_gym_full", null, "OnDialogClosed");
		}
		return false;
	}

	void OnGotoBoxerAction(GameObject dlg)
	{
		UIManager.Instance.GetMenuBar().ActivateTab("tab_boxers");
		UIManager.Context.SetBool("BoxerSelFreeSlotMode", true);
	}
}
