/*
 * Animates a label popup: after an optional delay it fades its color toward finalColor and slides
 * by translation from where Play found it, then loops, destroys itself or hands itself back to its
 * spawner. Play can run before or after Start; when Start hasn't run yet, dirty defers the label
 * setup to the next Update.
 */
using UnityEngine;

public class PopupText : MonoBehaviour {
	
	public float fadeTime = 1.0f;
	public float moveTime = 1.0f;
	public Vector3 translation = Vector3.zero;
	public Color startColor;
	public Color finalColor = Color.white;
	public bool destroyOnCompleted = true;
	public bool loop = false;
	public string labelText;
	public PopupSpawner spawner;
	
	private float startDelay = 0.0f;
	private float textSize = 0.0f;
	private float elapsedTime = 0.0f;

	private Vector3 startPosition;
	private bool dirty = false;

	private bool started = false;

	public void SetText(string text) {
		labelText = text;
	}

	public float TextSize {
		get { return textSize; }
		set { textSize = value; }
	}

	public void SetDelay(float delay) {
		startDelay = delay;
	}

	public void SetColor(Color color) {
		startColor = color;

		finalColor = Color.white;
		// Fades toward nearly transparent white, overriding any finalColor set before.
		finalColor.a = 0.03f; 
	}

	public void Reset() {
		startDelay = 0.0f;
		elapsedTime = 0.0f;
		textSize = 0.0f; 
		loop = false;
		dirty = false;

		GetComponent<UILabel>().MakePixelPerfect();
	}

	public void Play() {
		elapsedTime = 0.0f;
		startPosition = transform.localPosition;
		this.enabled = true;

		if (started) {
			Refresh();
		}
		else {
			dirty = true;
		}
	}

	private void Refresh() {
		UILabel label = GetComponent<UILabel>();
		label.text = this.labelText;
		label.MakePixelPerfect();
		if (textSize > 0.0f) {
			Vector3 newSize = transform.localScale;
			newSize.Set(textSize, textSize, 1.0f);
			transform.localScale = newSize;
		}

		label.color = startColor;

        // hack to hide texts with delay
        if (startDelay > 0.0f)
        {
            // The label stays hidden until Tween enables it, which happens only once elapsedTime
            // passes startDelay.
            label.enabled = false;
        }

		dirty = false;
	}

	private void Start() {
		started = true;
		elapsedTime = 0.0f;
		dirty = true;
	}

	private void Update() {
		if (dirty) {
			Refresh();
		}

		elapsedTime += Time.deltaTime;
		if (elapsedTime < startDelay) { return; }

		Tween();
		CheckCompleted();
	}

	private void Tween() {
		float time = elapsedTime - startDelay;
		float fadeFactor = Mathf.Clamp01(time / fadeTime);
		// Fade and movement progress separately, e.g. with fadeTime 1 and moveTime 0.5, half a
		// second after the delay the popup has moved fully while its color is halfway.
		float translationFactor = Mathf.Clamp01(time / moveTime);

		Color currentColor;
		currentColor.r = Mathf.Lerp(startColor.r, finalColor.r, fadeFactor);
		currentColor.g = Mathf.Lerp(startColor.g, finalColor.g, fadeFactor);
		currentColor.b = Mathf.Lerp(startColor.b, finalColor.b, fadeFactor);
		// Only alpha uses SmoothStep, so transparency changes slowly near the start and end while
		// RGB changes linearly.
		currentColor.a = Mathf.SmoothStep(startColor.a, finalColor.a, fadeFactor);

		Vector3 currentPosition = startPosition + (translation * translationFactor);

		GetComponent<UILabel>().color = currentColor;
		GetComponent<UILabel>().enabled = true; //apply color changes immediately

		transform.localPosition = currentPosition;
	}

	private void CheckCompleted() {
		// Completion depends on fadeTime and startDelay only, so a longer moveTime is cut off;
		// looping zeroes elapsedTime, so the delay runs again each cycle.
		if (elapsedTime >= (fadeTime + startDelay)) {
			if (loop) {
				elapsedTime = 0.0f;
				transform.localPosition = startPosition;
			}
			else if (destroyOnCompleted) {
				NGUITools.Destroy(gameObject);
			}
            else
            {
                elapsedTime = 0.0f;
                transform.localPosition = startPosition;
                this.enabled = false;
                if(spawner) { spawner.OnCompleted(gameObject); }
            }
		}
	}

}
