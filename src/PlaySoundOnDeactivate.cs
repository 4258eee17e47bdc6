/*
 * Plays disabledClip through NGUI whenever this component is disabled.
 */
using UnityEngine;

public class PlaySoundOnDeactivate : MonoBehaviour {
	#region public fields
	public AudioClip disabledClip;
	#endregion

	void OnDisable() {
		NGUITools.PlaySound(disabledClip);
	}
}
