/*
 * Widens a button sprite to fit its label and shrinks the label when the width hits the limit,
 * then matches the BoxCollider width. The sprite width at Start is the minimum, and Rescale reruns
 * on SetText or OnChangeText only after Start.
 */
using UnityEngine;

public class FlexiButton : MonoBehaviour
{
	public UISprite buttonSprite;
	public UILabel buttonText;
	public Vector2 buttonMaxSize;

    public Vector2 innerTextSizeMargin = Vector2.zero;
	private Vector2 buttonSize;

	private bool started = false;

	void Start ()
	{
		if (!buttonSprite) {
			buttonSprite = GetComponentInChildren<UISprite> ();
		}
		if (!buttonText) {
			buttonText = GetComponentInChildren<UILabel> ();
		}

		// Kept as the lower bound of the clamp in Rescale.
		buttonSize = buttonSprite.transform.localScale;

		started = true;
		Rescale ();
	}

	public void SetText(string text)
	{
		if (!buttonText) {
			buttonText = GetComponentInChildren<UILabel>();
		}

		buttonText.text = text;

		if (started) {
			Rescale ();
		}
	}

	public void SetLocalizedText(string text, int sub = 0)
	{
		string str = TextManager.GetSubText ( text, sub);
		SetText (str);
	}

	public void OnChangeText()
	{
		if (started) {
			Rescale ();
		}
	}

	private void Rescale()
	{
		buttonText.MakePixelPerfect ();

		// Label size in pixels after MakePixelPerfect is relativeSize times the x scale times the
		// font's pixelSize.
		float scaleF = buttonText.cachedTransform.localScale.x * buttonText.font.pixelSize;
		Vector2 textRelativeSize = buttonText.relativeSize;
		Vector2 textSize = textRelativeSize * scaleF;

		Vector2 currentButtonSizeF = buttonSprite.transform.localScale;
		float newButtonWidthF = Mathf.Ceil (textSize.x + innerTextSizeMargin.x);
		float relativeDiff = buttonText.transform.localPosition.x - buttonSprite.transform.localPosition.x;

		// The label's horizontal offset from the sprite is added so the text stays inside the
		// button.
		newButtonWidthF += Mathf.Abs (relativeDiff);

		// Without a positive max the width is not clamped at all, so it can also drop below the
		// Start width.
		if (buttonMaxSize.x > 0) {
			newButtonWidthF = Mathf.Clamp (newButtonWidthF, buttonSize.x, buttonMaxSize.x);
		}

		currentButtonSizeF.x = newButtonWidthF;
		buttonSprite.transform.localScale = currentButtonSizeF;

        float measureDiff = newButtonWidthF - innerTextSizeMargin.x;

		if (measureDiff < textSize.x) {
            // Text width 120, margin 20 and offset 5 give 145. A max of 130 leaves 110 for text,
            // so the label scale becomes round(110 / relativeSize.x) on both axes.
            textSize.y = Mathf.RoundToInt (measureDiff / textRelativeSize.x);
			textSize.x = Mathf.RoundToInt (measureDiff / textRelativeSize.x);

			buttonText.transform.localScale = textSize;
		}

        BoxCollider bc = GetComponent<Collider> () as BoxCollider;
		if (bc) {
			Vector3 size = bc.size;
            size.x = 1 + newButtonWidthF;
			bc.size = size;
		}
	}
}
