/*
 * Chains labels along x or y: each label after the first is placed at the previous one's local
 * position plus its scaled size and the spacing.
 */
using UnityEngine;

public class TextRelativeLayout : MonoBehaviour {
	public UILabel[] labels;
	public Arrange mode;
	public float spacing = 10f;
	
	public enum Arrange {
		Horizontal,
		Vertical,
	}
	
	public void DoLayout () {
		if (labels != null && labels.Length > 0) {
			for(int i=1; i< labels.Length; i++) {
				Transform t = labels[i-1].transform;
				
				float scale = t.localScale.x;
				Vector3 offset = t.localPosition;
				
				// For example, a previous label at x 0 with width 40, scale 2 and spacing 10 puts
				// the next one at x 90.
				Vector2 size = labels[i-1].relativeSize * scale;

				if(mode == Arrange.Horizontal) {
					offset.x += (size.x + spacing);
				} else {
					offset.y += (size.y + spacing);
				}
				labels[i].transform.localPosition = offset;
			}
		}
	}
}
