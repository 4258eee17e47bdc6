// Stand-in for the engine's legacy animation (Animation, AnimationState, AnimationClip,
// AnimationCurve, Keyframe). Nothing is posed: states are kept by name and an enabled state's time
// runs on game time (a Once state stops and rewinds at its end, a ClampForever one holds its last
// pose while its time runs on), so code polling it moves on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		// a clip built in code lasts one second unless set
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		float stateTime, stamp, stateSpeed = 1f;
		bool isEnabled;

		internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }

		public string name { get; private set; }
		public AnimationClip clip { get; private set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length { get { return clip != null ? clip.length : 1f; } }

		WrapMode Wrap { get { return wrapMode == WrapMode.Default && clip != null ? clip.wrapMode : wrapMode; } }

		// advances the clock up to Time.time
		void Sync()
		{
			float now = Time.time;
			if (isEnabled)
			{
				stateTime += (now - stamp) * stateSpeed;
				if (Wrap != WrapMode.Loop && Wrap != WrapMode.ClampForever && (stateSpeed >= 0 ? stateTime >= length : stateTime <= 0)) { isEnabled = false; stateTime = 0; }
			}
			stamp = now;
		}

		public bool enabled { get { Sync(); return isEnabled; } set { Sync(); isEnabled = value; } }
		public float time { get { Sync(); return stateTime; } set { Sync(); stateTime = value; } }
		public float speed { get { return stateSpeed; } set { Sync(); stateSpeed = value; } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
		public float normalizedSpeed { get { return stateSpeed / length; } set { speed = value * length; } }
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
		public void AddMixingTransform(Transform mix, bool recursive) { }
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> table = new Dictionary<string, AnimationState>();
		object tableOwner;

		// an Instantiate clone (a shallow copy) gets its own copy of the states on first use
		Dictionary<string, AnimationState> states
		{
			get
			{
				if (!ReferenceEquals(tableOwner, this))
				{
					Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
					foreach (KeyValuePair<string, AnimationState> kv in table) copy[kv.Key] = kv.Value.Copy();
					table = copy;
					tableOwner = this;
				}
				return table;
			}
		}

		public AnimationClip clip { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
					states[name] = s = new AnimationState(name, clip != null && clip.name == name ? clip : null);
				return s;
			}
		}

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState(newName, clip); }

		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.enabled) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.enabled; }

		string DefaultName { get { if (clip != null) return clip.name; foreach (string n in states.Keys) return n; return null; } }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { string n = DefaultName; return n != null && Play(n, mode); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			foreach (AnimationState o in states.Values)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.time = 0; }
			if (!s.enabled) s.time = 0;
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Blend(string name, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			AnimationState s = this[name];
			s.enabled = true;
			s.weight = targetWeight;
		}

		public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0; } }
		public void SyncLayer(int layer) { }
	}

	public struct Keyframe
	{
		public float time, value;
	}

	// piecewise linear over the keys, clamped at both ends
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			return keys[keys.Length - 1].value;
		}
	}
}
