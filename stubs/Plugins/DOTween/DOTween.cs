// Stands in for DOTween (DG.Tweening): tweeners and sequences that play on the headless frame clock
// (PluginRunner advances them by Time.deltaTime times Tween.timeScale), apply their values, fire their
// callbacks at their time points and finish. Start values are taken when a tween first runs.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Core.Easing { class Imported { } }

namespace DG.Tweening
{
	public delegate void TweenCallback();
	/// <summary>
	/// This stub has only three eases and two loop types, unlike DOTween, which has many more eases
	/// and also an Incremental loop type.
	/// </summary>
	public enum Ease { Linear, InQuad, OutQuad }
	public enum LoopType { Restart, Yoyo }

	public interface IDOTweenInit { IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity); }

	public abstract class Tween
	{
		public float timeScale = 1f;
		internal object id;
		internal float duration, position;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool autoKill = true, playing = true, active = true, completed, relative;
		internal TweenCallback onComplete;

		internal Tween() { DOTween.live.Add(this); }

		internal float Full { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

		/// <summary>Places the tween at time t of its own timeline.</summary>
		internal abstract void Goto(float t);
		internal abstract void Rewind();

		internal void Advance(float dt)
		{
			position = Math.Min(position + dt * timeScale, Full);
			Goto(position);
			if (active && position >= Full) Finish();
		}

		internal void Finish()
		{
			completed = true;
			playing = false;
			if (onComplete != null) onComplete();
			if (autoKill) active = false;
		}
	}

	public sealed class Tweener : Tween
	{
		readonly UnityEngine.Object target;
		readonly Func<bool, Action<float>> setup;
		Action<float> apply;

		internal Tweener(UnityEngine.Object target, float duration, Func<bool, Action<float>> setup) { this.target = target; this.duration = duration; this.setup = setup; }

		internal override void Goto(float t)
		{
			if ((object)target != null && target == null) { active = false; return; }
			if (apply == null) apply = setup(relative);
			float f = 1f;
			if (duration > 0f)
			{
				int n = (int)(t / duration);
				if (loops > 0 && n > loops - 1) n = loops - 1;
				f = Mathf.Clamp01((t - n * duration) / duration);
				if (loopType == LoopType.Yoyo && n % 2 == 1) f = 1f - f;
			}
			apply(ease == Ease.Linear ? f : ease == Ease.InQuad ? f * f : f * (2f - f));
		}

		internal override void Rewind() { if (apply != null) apply(0f); }
	}

	public sealed class Sequence : Tween
	{
		class Item { public float at; public Tween tween; public TweenCallback call; public bool done; }
		readonly List<Item> items = new List<Item>();

		internal void Add(float at, Tween tween, TweenCallback call)
		{
			if (tween != null)
			{
				DOTween.live.Remove(tween);
				duration = Math.Max(duration, at + tween.Full);
			}
			items.Add(new Item { at = at, tween = tween, call = call });
		}

		internal override void Goto(float t)
		{
			foreach (Item i in items.ToArray())
			{
				if (i.done || t < i.at) continue;
				if (i.tween == null) { i.done = true; i.call(); continue; }
				float lt = Math.Min(t - i.at, i.tween.Full);
				i.tween.Goto(lt);
				i.done = lt >= i.tween.Full;
			}
		}

		internal override void Rewind()
		{
			for (int k = items.Count - 1; k >= 0; k--)
			{
				items[k].done = false;
				if (items[k].tween != null) items[k].tween.Rewind();
			}
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> live = new List<Tween>();

		class Init_ : IDOTweenInit { public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity) { return this; } }

		/// <summary>
		/// Both arguments are ignored, and SetCapacity on the result does nothing, unlike DOTween,
		/// whose Init applies the recycling and safe-mode settings and whose SetCapacity sizes its
		/// tween pools.
		/// </summary>
		public static IDOTweenInit Init(bool? recycleAllByDefault, bool? useSafeMode) { return new Init_(); }

		public static Sequence Sequence() { PluginRunner.Ensure(); return new Sequence(); }

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			// The relative flag passed to the setup is ignored here. SetRelative on this tween
			// therefore still ends at endValue, unlike DOTween, where a relative tween ends at its
			// start value plus endValue.
			return Make(null, duration, rel => { Color s = getter(); return f => setter(Color.Lerp(s, endValue, f)); });
		}

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return Make(null, duration, rel => f => setter(startValue + (endValue - startValue) * f));
		}

		public static int TotalPlayingTweens() { return live.FindAll(t => t.active && t.playing).Count; }

		public static int KillAll(bool complete = false)
		{
			Tween[] all = live.ToArray();
			foreach (Tween t in all) t.Kill(complete);
			live.Clear();
			return all.Length;
		}

		internal static Tweener Make(UnityEngine.Object target, float duration, Func<bool, Action<float>> setup)
		{
			PluginRunner.Ensure();
			return new Tweener(target, duration, setup);
		}

		internal static void Step(float dt)
		{
			foreach (Tween t in live.ToArray())
				if (t.active && t.playing) t.Advance(dt);
			live.RemoveAll(t => !t.active);
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener Move(Transform t, float duration, Func<Vector3, bool, Func<float, Vector3>> path)
		{
			return DOTween.Make(t, duration, rel => { Func<float, Vector3> p = path(t.localPosition, rel); return f => t.localPosition = p(f); });
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return Move(target, duration, (s, rel) => { Vector3 e = rel ? s + endValue : endValue; return f => s + (e - s) * f; });
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return Move(target, duration, (s, rel) => { float e = rel ? s.x + endValue : endValue; return f => new Vector3(s.x + (e - s.x) * f, target.localPosition.y, target.localPosition.z); });
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return Move(target, duration, (s, rel) => { float e = rel ? s.y + endValue : endValue; return f => new Vector3(target.localPosition.x, s.y + (e - s.y) * f, target.localPosition.z); });
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Make(target, duration, rel => { Vector3 s = target.localScale, e = rel ? s + endValue : endValue; return f => target.localScale = s + (e - s) * f; });
		}

		/// <summary>Inert: the shake only takes its time.</summary>
		public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f)
		{
			return DOTween.Make(target, duration, rel => f => { });
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }

		public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t, null); return s; }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t, null); return s; }
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(s.duration, null, callback); return s; }
		public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween { if (t.active && !t.completed) t.playing = true; return t; }
		public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
		public static bool IsPlaying(this Tween t) { return t.active && t.playing; }

		public static void Kill(this Tween t, bool complete = false)
		{
			if (!t.active) return;
			if (complete && !t.completed) { t.position = t.Full; t.Goto(t.position); t.Finish(); }
			t.active = false;
		}

		public static void Restart(this Tween t)
		{
			if (!t.active) return;
			t.Rewind();
			t.position = 0f;
			t.completed = false;
			t.playing = true;
		}

		/// <summary>A yield object the engine's coroutine runner waits on until the tween completes or dies.</summary>
		public static YieldInstruction WaitForCompletion(this Tween t) { return new Wait(t); }

		class Wait : YieldInstruction, IEnumerator
		{
			readonly Tween t;
			public Wait(Tween t) { this.t = t; }
			public object Current { get { return null; } }
			public bool MoveNext() { return t.active && !t.completed; }
			public void Reset() { }
		}
	}
}
