/*
 * Sizes a sliced background to its label's text plus border. It runs after SetText or
 * SetLocalizedText, or once in the next Update when resize is set.
 */
using UnityEngine;

public class TextBaloon : MonoBehaviour {

	public UILabel label;
	public UISlicedSprite slicedBg;
	public Vector2 border;	// xy: border size hor and vert

	public bool resize;

	// ----------------------------------------------- //
	private void Update() {
		if(resize) {
			ResizeBg();
			resize = false;
		}
	}

	// ----------------------------------------------- //
	public void SetLocalizedText(string text) {
		label.text = TextManager.GetText(text);
		ResizeBg();
	}

	public void SetText(string text) {
		label.text = text;
		ResizeBg();
	}

	public void ResizeBg() {
		Vector2 size = label.relativeSize;
		// relativeSize (5,1) with pixelSize 1, fontSize 20 and border (16,12) gives (116,32).
		size *= (label.font.pixelSize * label.font.fontSize);
		size += border;
		slicedBg.transform.localScale = size;
	}
}
