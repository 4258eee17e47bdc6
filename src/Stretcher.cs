/*
 * Stretches this widget's scale by the screen-size change from UIRootExtended on the axes chosen
 * by mode. It can also set the height from the on-screen distance to anchorBottom. It runs on
 * Start and, with updateSize set, every frame, and needs a UIWidget on the same object.
 */
using UnityEngine;

public class Stretcher : MonoBehaviour {
	public enum StretchMode : int {
		None		= 0,
		Horizontal	= 1,
		Vertical	= 2,
		Both		= 3,
	}

	public StretchMode mode;
	private Vector2 originalScale;

	public Transform anchorBottom;

	public bool updateSize;
	public Vector2 relativeSize = Vector2.one;
	public Vector2 minSize = Vector2.zero;

	private void Start() {
		originalScale = transform.localScale;
		UpdateSize();
	}

	private void UpdateSize() {
		if(mode != Stretcher.StretchMode.None) {
			// Always measured from the Start scale, so repeated calls don't accumulate.
			Vector3 s = originalScale;
			s.z = 1f;

			if(mode == Stretcher.StretchMode.Horizontal || mode == Stretcher.StretchMode.Both) {
				s.x = originalScale.x + UIRootExtended.deltaScreenSize.x;
				s.x *= relativeSize.x;
				// A scale of 300 grown by 40 and halved gives 170, which is then raised to a
				// minSize of 200.
				s.x = Mathf.Max(s.x, minSize.x);
			}

			if(mode == Stretcher.StretchMode.Vertical || mode == Stretcher.StretchMode.Both) {
				s.y = originalScale.y + UIRootExtended.deltaScreenSize.y;
				s.y *= relativeSize.y;
				s.y = Mathf.Max(s.y, minSize.y);
			}

			if(anchorBottom != null) {
				Vector2 pointH = UICamera.FindCameraForLayer(gameObject.layer).GetComponent<Camera>().WorldToScreenPoint(anchorBottom.position);
				Vector2 pointT = UICamera.FindCameraForLayer(gameObject.layer).GetComponent<Camera>().WorldToScreenPoint(transform.position);
				Vector2 diffV = pointT - pointH;
				// This overrides the vertical result above, whatever the mode.
				s.y = Mathf.Abs(diffV.y) * UIRootExtended.pixelSizeAdjustment;
			}

			transform.localScale = s;
			GetComponent<UIWidget>().MarkAsChanged();
		}
	}

	private void Update() {
		if(updateSize)
			UpdateSize();
	}
}
