/*
 * Plays enabledClip through NGUI whenever this component is enabled.
 */
using UnityEngine;

public class PlaySoundOnActivate : MonoBehaviour {
	#region public fields
	public AudioClip enabledClip;
	#endregion

	void OnEnable() {
		NGUITools.PlaySound(enabledClip);
	}
}
