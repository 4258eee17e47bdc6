// Stand-in for the engine's audio (AudioSource, AudioClip, AudioListener). Nothing is heard; a
// source keeps a playback clock on game time so the code that reads time/timeSamples/isPlaying moves on.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// a clip built in code: one second at 44.1 kHz unless set
		public float length { get; set; } = 1f;
		public int frequency { get; set; } = 44100;
		public AudioDataLoadState loadState { get; set; } = AudioDataLoadState.Loaded;
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float start;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float spatialBlend { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		float Elapsed { get { return Math.Max(0f, Time.time - start); } }
		float Length { get { return clip != null ? clip.length : 0f; } }

		public bool isPlaying { get { return playing && (loop || Elapsed < Length); } }
		public float time { get { return !playing ? 0f : loop && Length > 0 ? Elapsed % Length : Math.Min(Elapsed, Length); } }
		public int timeSamples { get { return (int)(time * (clip != null ? clip.frequency : 44100)); } }

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay) { playing = true; start = Time.time + delay; }
		public void SetScheduledStartTime(double time) { }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}
}
