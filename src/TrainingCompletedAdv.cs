/*
 * Shows a badge with the number of completed trainings for the current character. It refreshes on
 * Start and on each selection change, training consumed or training completed event that arrives
 * while it is enabled and active. It registers in Start and unregisters on destroy.
 */
using UnityEngine;

public class TrainingCompletedAdv : MonoBehaviour, EventPublisher.Listener {

	#region Callbacks

	public void OnPublisherEvent(GameEvent eventMask, params object[] param) {
		if(enabled && gameObject.activeInHierarchy)
			RefreshData();
	}

	// ----------------------------------------------- //
	private void Start() {
		EventPublisher.Register(this, GameEvent.CHARACTER_SELECTION_CHANGED,
										GameEvent.TRAINING_CONSUMED,
										GameEvent.TRAINING_COMPLETED);
		RefreshData();
	}

	// ----------------------------------------------- //
	private void OnDestroy() {
		EventPublisher.Unregister(this);
	}
	#endregion

	public void RefreshData() {
		bool show = false;
		int count = 0;

		Character currentChar = CharacterManager.CurrentCharacter();
		TrainingManager tm = Singleton<TrainingManager>.Instance;
		if(currentChar != null && tm != null) {
			// Without a current character or a training manager, the count stays 0 and the badge
			// is hidden.
			count = tm.GetCompletedCount(task => { return task.character == currentChar; });
			show = count > 0;
		}

		// Children are activated before the label lookup, because GetComponentInChildren skips
		// inactive objects.
		Show(show);
		if(show)
			transform.GetComponentInChildren<UILabel>().text = count.ToString();
	}

	// ----------------------------------------------- //
	private void Show(bool activate) {
		var len = transform.childCount;
		for(int i = 0; i < len; i++)
			transform.GetChild(i).gameObject.SetActive(activate);
	}
}
