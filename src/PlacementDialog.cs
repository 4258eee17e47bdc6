/*
 * Shows one placement in a modal dialog. SetContent opens it, pushing the input-control and
 * darkening layers, and flags the content so the next Update fills the text. The link button
 * appears only when a link is set. Both close handlers pop the layers, post the placement to the
 * server as seen, and then run its close callback once.
 */
using UnityEngine;
using PersistentUpdate;
using BC_Json;
using DIVVY;

public class PlacementDialog : MonoBehaviour {

	private Placements.Placement _placement;
	private bool _updateContent;

	public void SetContent(Placements.Placement p) {
		OpenDialog ();
		_placement = p;
		_updateContent = true;
	}

	void Update() {
		if (_placement != null && _updateContent) {
			UITools.SetLocalizedText(this.transform, "txt_text", _placement.text);
			if (!string.IsNullOrEmpty(_placement.link)) {
				UITools.SetActive(this.transform, "btn_link", true);
				UITools.SetLabelText(this.transform, "btn_link/text", _placement.link);
			} else {
				UITools.SetActive(this.transform, "btn_link", false);
			}
			_updateContent = false;
		}
	}

	private void OpenDialog() {
		this.gameObject.SetActive(true);
		UIManager.Instance.InputControl.Push();
		UIManager.Instance.BlackEffect.Push();
	}

	private void CloseDialog() {
		UIManager.Instance.InputControl.Pop();
		UIManager.Instance.BlackEffect.Pop();
		this.gameObject.SetActive(false);

		// Sent with background set; closing does not wait for the reply.
		new ChallengeCommand(HttpVerb.Post, "/me/placements/" + _placement.uid) {
			background = true
		}.Send();
	}

	private void OnClosed() {
		CloseDialog();
		if (_placement.onClosedCallback != null) {
			_placement.onClosedCallback();
			_placement.onClosedCallback = null;
		}
	}
	
	private void OnLink() {
		CloseDialog();
		_placement.manager.OnActionLink(_placement);
		if (_placement.onClosedCallback != null) {
			_placement.onClosedCallback();
			_placement.onClosedCallback = null;
		}
	}
}
