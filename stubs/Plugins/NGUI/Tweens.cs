// Stands in for NGUI 2.x tweens: UITweener and TweenColor, TweenAlpha, TweenScale.
// An enabled tweener plays in its Update on Time.deltaTime, applies its from→to value and, when a
// play ends, disables itself and calls onFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public float duration = 1f;
	public int tweenGroup;
	public OnFinished onFinished;

	float factor;
	float direction = 1f;

	void Update()
	{
		factor += direction * (duration > 0f ? Time.deltaTime / duration : 1f);
		if (direction > 0f ? factor >= 1f : factor <= 0f)
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);
			enabled = false;
			if (onFinished != null) onFinished(this);
		}
		else Sample(factor, false);
	}

	/// <summary>Plays towards the "to" value (forward) or back to "from", from where the tween is now.</summary>
	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction.</summary>
	public void Reset()
	{
		factor = direction > 0f ? 0f : 1f;
		Sample(factor, false);
	}

	public void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	protected override void OnUpdate(float f, bool isFinished) { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = Color.Lerp(from, to, f); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	protected override void OnUpdate(float f, bool isFinished)
	{
		float a = Mathf.Lerp(from, to, f);
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.alpha = a;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.alpha = a;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float f, bool isFinished) { transform.localScale = Vector3.Lerp(from, to, f); }
}
