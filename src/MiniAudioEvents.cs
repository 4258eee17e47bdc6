/*
 * Plays one feedback sound per hit rank through the first AudioSource on this object or its
 * children; any rank without its own clip, such as Bad or Null, uses the miss clip.
 */
using UnityEngine;

public class MiniAudioEvents : MonoBehaviour {
	public AudioClip missClip;
	public AudioClip goodClip;
	public AudioClip normalClip;
	public AudioClip perfectClip;
	AudioSource source;
	
	void Start () {
		source = GetComponentInChildren<AudioSource>();
	}
	
	public void PlayClipWithRank(QTERank rank) {
		switch (rank) {
			case QTERank.Perfect:
				source.PlayOneShot(perfectClip);
				break;
			case QTERank.Good:
				source.PlayOneShot(goodClip);
				break;
			case QTERank.Normal:
				source.PlayOneShot(normalClip);
				break;
			default:
				source.PlayOneShot(missClip);
				break;
		}
		// After the one-shot, the source's own assigned clip is also started with a 0.05 s delay.
		source.PlayDelayed(0.05f);
	}
}
