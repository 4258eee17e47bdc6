/*
 * Plays an AudioSource and converts its sample position into seconds and beats at the set bpm.
 * Play must run before the time getters, because it sets the seconds-per-sample factor from the
 * clip frequency.
 */
using UnityEngine;

public class MinigameTracker : MonoBehaviour {

	public int bpm;
	private float invSampleRate = 1.0f;

	public void Play() {
		GetComponent<AudioSource>().Play();
		invSampleRate = 1.0f / GetComponent<AudioSource>().clip.frequency;
	}

	public void Stop() {
		GetComponent<AudioSource>().Stop();
	}

	public float currentTime {
		get { return GetComponent<AudioSource>().timeSamples * invSampleRate; }
	}

	public int currentBeat {
		get { return floorBeat(GetComponent<AudioSource>().timeSamples * invSampleRate); }
	}

	public int floorBeat(float time)
	{
		return Mathf.FloorToInt(time * bpm / 60.0f);
	}

	public int ceilBeat(float time) {
		return Mathf.CeilToInt(time * bpm / 60.0f);
	}

	public float nearestBeatTime(float time) {
		// Rounds up, so this gives the first beat at or after time: at 120 bpm a time of 1.2 s
		// gives beat 3 and returns 1.5 s.
		int beat = Mathf.CeilToInt(time * bpm / 60.0f);
		return (float)(beat * 60) / bpm;
	}

	public float syncToBeat(float time) {
		int beat = Mathf.CeilToInt(time * bpm/60.0f);
		return (beat * 60)/(float)bpm;
	}

	public float secondsToNextBeat() {
		float currentTime = this.currentTime;

		float nextBeatTime = nearestBeatTime(currentTime);
		return nextBeatTime - currentTime;
	}

	public float secondsToBeat(float minTime, float maxTime) {
		// A random offset between minTime and maxTime is added first, so the result is the gap
		// from that shifted time to the next beat, not from now.
		float currentTime = this.currentTime + UnityEngine.Random.Range(minTime, maxTime);

		float nextBeatTime = nearestBeatTime(currentTime);

		return nextBeatTime - currentTime;
	}
}
