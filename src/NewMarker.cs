/*
 * Shows a timed marker whose fill sprite drains as its countdown runs, reports a press or a
 * timeout through hitDelegate, then fades out and is destroyed or hidden. ShowMarker arms it,
 * Update runs the countdown until BeginFade switches it to fading, and onFadeFinished fires once
 * alpha falls below 0.05.
 */
using UnityEngine;

public class NewMarker : IgnoreTimeScale {

	public delegate void OnFadeCompleted();
	public delegate void OnHitEvent(GameObject go, float responseTime, bool hit);
	
	public UIFilledSprite fillSprite;
	public UISprite baseSprite;
	public UILabel label;
	public float fadeDuration;
	public NewMarker.OnHitEvent hitDelegate;
	public NewMarker.OnFadeCompleted onFadeFinished;
	public bool destroyOnFinish = true;
    public string idleState = "punch_i";
	public string pressedState = "punch_p";

	//Hidden
	private float timer;
	private float duration;
	private float alpha;
	private bool fading;
	private float fadeFactor;
	private bool hitState;

	private void Start() {
		GetComponent<Collider>().enabled = true;
		alpha = 1.0f;
	}

	public bool IsAlive() {
		return timer > 0.0f;
	}

	public void ShowMarker(float time) {
		timer = time;
		duration = time;
		this.enabled = true;
		GetComponent<Collider>().enabled = true;
		alpha = 1.0f;
		hitState = false;

		gameObject.SetActive(true);

		fillSprite.fillAmount = 1.0f;
		fillSprite.alpha = alpha;
		baseSprite.alpha = alpha;
		baseSprite.spriteName = idleState;
	}

	public void ShowLabel(){
		if (label != null) {
			label.gameObject.SetActive (true);
			label.alpha = 1.0f;
		}
	}

	public void Hide() {
		if (label != null) {
			label.gameObject.SetActive(false);
		}
		gameObject.SetActive(false);
	}

	public void BeginFade() {
		GetComponent<Collider>().enabled = false;
		fading = true;
		fadeFactor = 0.0f;
		hitState = true;
		baseSprite.spriteName = pressedState;
	}

	private void Update() {
		if (fading) {
			Fade();
		}
		else {
			UpdateTimer();
		}
	}

	private void UpdateTimer() {
		if (timer < 0.0f) { return; }

		timer -= Time.deltaTime;
		// Fill shows the fraction of time left, e.g. 0.3 s left of 1.2 s fills a quarter; the
		// clamp keeps it in 0 to 1 once timer goes negative.
		float factor = Mathf.Clamp01(timer / duration);
		fillSprite.fillAmount = factor;

		if (timer < 0.0f) {
			if (hitDelegate != null) {
				// A timeout reports 1000 as the response time with hit false, then fades just like
				// a press.
				hitDelegate(gameObject, 1000f, false);
			}
			
			BeginFade();
		}
	}

	private float EaseOut(float time, float duration) {
		// Cosine ease from 1 down to 0 over duration: alpha drops below 0.5 after two thirds of
		// fadeDuration and below 0.05 after about 97 percent of it.
		return Mathf.Cos((Mathf.Clamp01(time / duration) * Mathf.PI) * 0.5f);
	}
	
	private void Fade() {
		baseSprite.alpha = alpha;
		fillSprite.alpha = alpha;
		if (label != null) {
			label.alpha = alpha;
		}
		fadeFactor += Time.deltaTime;
		alpha = EaseOut(fadeFactor, fadeDuration);

		if (hitState && alpha < 0.5f) {
			hitState = false;
			baseSprite.spriteName = idleState;
		}

		if (alpha < 0.05f) {
			OnFadeFinished();
			fading = false;
		}
	}

	private void OnPress(bool pressed) {
		if (pressed && enabled && !fading) {
			// Response time is the time elapsed since ShowMarker; hit is true only while some
			// countdown remains, and presses during a fade are ignored.
			float responseTime = duration - timer;
			if (hitDelegate != null) {
				hitDelegate(gameObject, responseTime, (timer > 0.0f));
			}

			BeginFade();
		}
	}

	private void OnFadeFinished() {
		if (destroyOnFinish) {
			NGUITools.Destroy(gameObject);
		}
		else {
			Hide();
		}

		if (onFadeFinished != null) {
			onFadeFinished();
		}
	}

}
