/*
 * Lays out the cup, bucks and coins widgets in a row from their widget bounds, skipping any that
 * are inactive. It then shifts the shared "center" container so the group is centered
 * horizontally.
 */
using UnityEngine;


[ExecuteInEditMode]
public class TournamentGroupRow : MonoBehaviour {
	public Transform cup;
	public Transform bucks;
	public Transform coins;
	public UILabel groupId;

	public float spacing = 10;

	public void Align()
	{
		var container = transform.FindChild("center");
		float pos = 0;
		container.localPosition = Vector3.zero;
		bucks.localPosition = Vector3.zero;
		coins.localPosition = Vector3.zero;

		if (cup.gameObject.activeSelf) {
			var b = NGUIMath.CalculateRelativeWidgetBounds(cup);
			float offset = b.center.x - cup.localPosition.x;
			// pos tracks the right edge so far, and each next item's left edge is placed spacing
			// beyond it. With spacing 10 and pos 40, an item whose left extent is 15 gets x = 40 +
			// 15 + 10 = 65.
			pos += (b.extents.x+offset);
		}

		if (bucks.gameObject.activeSelf) {
			var b = NGUIMath.CalculateRelativeWidgetBounds(bucks);
			float offset = b.center.x - bucks.localPosition.x;
			float le = b.extents.x - offset;
			float ri = b.extents.x + offset;
			var p1 = bucks.localPosition;
			p1.x = pos + le + spacing;
			bucks.transform.localPosition = p1;
			pos = p1.x + ri;
		}

		if (coins.gameObject.activeSelf) {
			var b = NGUIMath.CalculateRelativeWidgetBounds(coins);
			float offset = b.center.x - coins.localPosition.x;
			float le = b.extents.x - offset;
			var p1 = coins.localPosition;
			p1.x = pos + le + spacing;
			coins.localPosition = p1;
		}

		Bounds absBounds = NGUIMath.CalculateAbsoluteWidgetBounds(container);
		Vector3 center = container.transform.InverseTransformPoint(absBounds.center);
		center.z = 0;
		center.y = 0;
		container.transform.localPosition = -center;
	}
}
