/*
 * Scales a label so its text fits a container size. That size comes from the container sprite's
 * scale minus innerTextBorders in Start, or is set directly. Rescale runs from Start and
 * afterwards only through OnChangeText.
 */
using UnityEngine;

public class FitLabel : MonoBehaviour {
	public enum FitMode : int {
		First			= 0,
		Horizontal		= 1,
		Vertical		= 2,
		Both			= 3,
	}

	public FitMode mode;
	public Vector2 innerTextBorders = new Vector2(10, 10);

	public Vector2 containerSize = Vector2.zero;
	public UISprite container;

	public UILabel label;
	private bool started;


	void Start() {
		if(!label) {
			label = GetComponentInChildren<UILabel>();
		}

		if(container != null) {
			containerSize = container.transform.localScale;
			containerSize.x -= innerTextBorders.x;
			containerSize.y -= innerTextBorders.y;
		}

		started = true;
		Rescale();
	}

	public void OnChangeText() {
		if(started)
			Rescale();
	}

	public void Rescale() {
		// Text size in pixels is relativeSize times the font size. If neither container axis is
		// above zero, nothing changes.
		Vector2 labelDimensions = label.relativeSize * label.font.fontSize;
		if(containerSize.x > 0 || containerSize.y > 0) {
			if(labelDimensions.x > containerSize.x || labelDimensions.y > containerSize.y) {
				Vector3 newDim = labelDimensions;
				Vector2 ratio = label.relativeSize;

				Vector3 bounds = label.transform.localScale;
				if(containerSize.y > 0) {
					// Picks the scale at which relativeSize fills the container. For relativeSize
					// (10,1) in a 200x40 container this gives 20 and 40, so First mode uses 20 on
					// both axes.
					newDim.y = Mathf.Round(containerSize.y / ratio.y);
				}

				if(containerSize.x > 0) {
					newDim.x = Mathf.Round(containerSize.x / ratio.x);
				}

				if(mode == FitMode.First) {
					float f = Mathf.Min(newDim.x, newDim.y);
					bounds.x = bounds.y = f;
				} else {

					if(mode == FitMode.Horizontal || mode == FitMode.Both)
						bounds.x = newDim.x;

					if(mode == FitMode.Vertical || mode == FitMode.Both)
						bounds.y = newDim.y;
				}
				label.transform.localScale = bounds;
			} else {
				// Text that already fits goes back to the font's own size.
				Vector3 s = label.transform.localScale;
				s.x = label.font.fontSize;
				s.y = label.font.fontSize;
				label.transform.localScale = s;
			}
		}
	}
}
