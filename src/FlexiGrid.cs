/*
 * Spreads a grid's children for the screen's aspect ratio. Start records each child's position and
 * its button sprite's scale, and ResizeGrid multiplies these stored values by
 * UIRootExtended.aspectCorrection times expansionCorrectionFactor. Each child needs a
 * UIImageButtonEx with a UISlicedSprite below it, and with resizeElements also a BoxCollider on
 * the button. The child count must not change after Start, because the stored values are read by
 * index.
 */
using UnityEngine;

public class FlexiGrid : MonoBehaviour {
	public enum Mode : int {
		ExpandHorizontal = 0,
		ExpandVertical	= 1,
		ExpandBoth		= 2,
	}

	// ----------------------------------------------- //
	void Start () {
		if(referenceObject == null)
			referenceObject = transform;

		original = new Vector4[transform.childCount];
		RecomputePositions();
		ResizeGrid();
	}

	// ----------------------------------------------- //
	private void RecomputePositions() {
		for(int i = 0; i < transform.childCount; i++) {
			UIImageButtonEx btn = transform.GetChild(i).GetComponentInChildren<UIImageButtonEx>();
			UISlicedSprite s = btn.GetComponentInChildren<UISlicedSprite>();

			original[i].x = transform.GetChild(i).localPosition.x;
			original[i].y = transform.GetChild(i).localPosition.y;
			// x and y hold the child position, z and w the sprite scale.
			original[i].z = s.transform.localScale.x;
			original[i].w = s.transform.localScale.y;
		}
	}

	// ----------------------------------------------- //
	public void ResizeGrid() {
		float scaleH = UIRootExtended.aspectCorrection.x;
		float scaleV = UIRootExtended.aspectCorrection.y;

		scaleH *= expansionCorrectionFactor;
		scaleV *= expansionCorrectionFactor;

		// The axis not being expanded stays at 1, while ExpandBoth keeps both scales.
		if(flexibleMode == Mode.ExpandHorizontal) {
			scaleV = 1;
		} else if(flexibleMode == Mode.ExpandVertical) {
			scaleH = 1;
		}


		// The last applied scales start at 0, so the first call always repositions. Later calls do
		// nothing unless a scale changed. ResizeGrid needs Start to have filled original first.
		if(scaleH != correctionH || scaleV != correctionV){
			correctionH = scaleH;
			correctionV = scaleV;

			Reposition(correctionH, correctionV);
		}
	}

	// ----------------------------------------------- //
	protected void Reposition(float scaleH, float scaleV) {
		Vector3 p = new Vector3(1, 1, 1);
		for(int i = 0; i < original.Length; i++) {
			p.x = original[i].x;
			p.y = original[i].y;
			// With a horizontal scale of 1.2, a child stored at (100, 50) moves to (120, 50), and
			// its z is set to 1.
			p.x *= scaleH;
			p.y *= scaleV;
			transform.GetChild(i).localPosition = p;
		}

		if(resizeElements) {
			Vector3 s = new Vector3(1, 1, 1);
			for(int i = 0; i < original.Length; i++) {
				UIImageButtonEx btn = transform.GetChild(i).GetComponentInChildren<UIImageButtonEx>();
				UISlicedSprite sprite = btn.GetComponentInChildren<UISlicedSprite>();
				s.x = original[i].z * scaleH;
				s.y = original[i].w * scaleV;
				sprite.transform.localScale = s;

				BoxCollider bc = btn.GetComponent<Collider>() as BoxCollider;
				Vector3 colS = bc.size;
				// Collider width and height follow the new sprite scale.
				colS.x = s.x;
				colS.y = s.y;
				bc.size = colS;
			}
		}

		for(int i = 0; i < original.Length; i++) {
			NGUITools.MakePixelPerfect(transform.GetChild(i));
		}
	}

	#region variables
	public FlexiGrid.Mode flexibleMode;

	public bool resizeElements;
	// optional, default is this transform
	public Transform referenceObject;
	
	public bool recomputePositions;
	private Vector4[] original;
	private float correctionH = 0;
	private float correctionV = 0;
	public float expansionCorrectionFactor = 1;
	#endregion
}
