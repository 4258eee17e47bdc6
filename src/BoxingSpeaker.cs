/*
 * Plays each match sound cue as a one-shot on this GameObject's AudioSource.
 */
using UnityEngine;

public class BoxingSpeaker : MonoBehaviour {

	public AudioClip roundClip;
	public AudioClip youWinClip;
	public AudioClip youLoseClip;
	public AudioClip bellRoundClip;
	public AudioClip bellEndMatchClip;
	public AudioClip koClip;
	public AudioClip[] counterClips;
	
	public void RoundStart () 
	{
		GetComponent<AudioSource>().PlayOneShot(roundClip);
	}
	
	/// <summary>
	/// round is 1-based: 1 plays counterClips[0], and 0 or a value past the array length throws.
	/// </summary>
	public void RoundNo(int round)
	{
		GetComponent<AudioSource>().PlayOneShot(counterClips[round-1]);		
	}
	
		
	public void KO()
	{
		GetComponent<AudioSource>().PlayOneShot(koClip);		
	}
	
	/// <summary>
	/// Uses the same array and 1-based index as RoundNo.
	/// </summary>
	public void CountNo(int round)
	{
		GetComponent<AudioSource>().PlayOneShot(counterClips[round-1]);		
	}
	
	public void RoundBell()
	{
		GetComponent<AudioSource>().PlayOneShot(bellRoundClip);		
	}
	
	public void EndMatchBell()
	{
		GetComponent<AudioSource>().PlayOneShot(bellEndMatchClip);		
	}
	
	public void YouWin()
	{
		GetComponent<AudioSource>().PlayOneShot(youWinClip);		
	}
	
	public void YouLose()
	{
		GetComponent<AudioSource>().PlayOneShot(youLoseClip);		
	}
}
