/*
 * Shows one tournament category entry in one of three states, set by SetCompleted, SetLocked or
 * SetCurrent. Each of these sets the visibility of the lock icon, timer, button, note and lock
 * text. The select handler, added once in Start, treats a visible lock icon as the locked state.
 * In that state it shows an alert naming the previous category; otherwise it sends
 * OnTournamentSelected upward.
 */
using UnityEngine;

public class TournamentItem : MonoBehaviour {

	public UILabel categoryName;	
	public TournamentTimer timerText;
	public UISprite icoLocked;
	public UISprite icoBelt;
	public UILabel lockedText;

	public GameObject btnSelect;
	public GameObject note;
	TournamentCategory theCategory;	

	void Start () {
		btnSelect.AddComponent<UIEventListener>().onClick = (GameObject a)=>{
			if (icoLocked.gameObject.activeSelf) {
				OnTournamentLocked();
			} else {
				SendMessageUpwards("OnTournamentSelected");
			}
		};
	}
	
	public void SetCompleted (TournamentCategory category)
	{		
		icoLocked.gameObject.SetActive(false);
		timerText.gameObject.SetActive(false);
		btnSelect.SetActive(false);
		note.SetActive(false);
		theCategory = category;
		lockedText.gameObject.SetActive(false);
		UITools.ChangeSprite(icoBelt, category.icon);
		UITools.SetLocalizedText(categoryName, category.id);
	}
	
	public void SetLocked (TournamentCategory category, TournamentCategory prevCategory)
	{		
		icoLocked.gameObject.SetActive(true);
		timerText.gameObject.SetActive(false);
		btnSelect.SetActive(true);
		// A locked entry keeps its button visible but disabled, with the button text hidden.
		btnSelect.GetComponent<UIImageButtonEx>().isEnabled = false;
		UITools.SetActive(btnSelect, "text", false);
		note.SetActive(false);
		theCategory = category;
		UITools.ChangeSprite(icoBelt, category.icon);
		// The first category has no predecessor, so no lock reason is shown.
		if (prevCategory != null) {
			lockedText.gameObject.SetActive(true);
			string prevCatName = TextManager.GetText(prevCategory.id);
			UITools.SetLocalizedFormattedText(lockedText, "TXT_category_lock", prevCatName);
		} else {
			lockedText.gameObject.SetActive(false);
		}
		UITools.SetLocalizedText(categoryName, category.id);
	}
	
	public void SetCurrent (TournamentCategory category, Challenge running)
	{		
		btnSelect.SetActive(true);
		icoLocked.gameObject.SetActive(false);
		timerText.gameObject.SetActive(true);
		lockedText.gameObject.SetActive(false);
		btnSelect.GetComponent<UIImageButtonEx>().isEnabled = true;		
		UITools.SetActive(btnSelect, "text", true);
		// The note shows only when a running challenge is passed in.
		note.SetActive(running != null);
		theCategory = category;
		UITools.ChangeSprite(icoBelt, category.icon);
		UITools.SetLocalizedText(categoryName, category.id);
	}

	void OnTournamentLocked ()
	{
		TournamentCategory[] categories = Singleton<TournamentManager>.Instance.categories;
		string prevId = null;
		// Finds the category just before this one in the manager's array. For the first category
		// no predecessor is found and prevId stays null.
		for (int i = 0; i < categories.Length-1; i++) {
			if(categories[i+1] == theCategory) {
				prevId = categories [i].id;
				break;
			}
		}
		string catName = TextManager.GetText(prevId);
		string message = TextManager.GetFormattedText("TXT_category_required", catName);
		UIManager.ShowAlert(message, null, "OnDialogClosed");
	}
}
