/*
 * A hold target whose bar width comes from Length. A press while ACTIVATED, with the press point
 * past the hit area's left edge, enters PRESSED; otherwise it is missed. While held, FSM grows the
 * fill sprite each frame. Release records the press and release positions and reports them through
 * OnTargetEvent.
 */
using UnityEngine;

public class PushAndHoldTargets : AbstractTarget
{
	public UIFilledSprite filled;
	public UISlicedSprite background;
	private float length;
	private float filledSpriteScaleOffset;
	public float pressPointOffset;
	public float releasePointOffset;
	private float hitAreaCenter;
	
	private Vector2 borders;
	
	public float Length
	{
		get { return length; }
		set { length = value;}
	}
	
	public override bool CanReceiveTouch {
		// PRESSED is included so that the release still reaches OnPress.
		get { return state == AbstractTarget.State.ACTIVATED || state == AbstractTarget.State.PRESSED; }
	}
	
	public override float size {
		get { return length; }
	}
	
	public override float leftBorder {
		get { return borders.x; }
	}
	
	public override float rightBorder {
		get { return borders.y; }
	}
	
	public override void Initialize ()
	{
		base.Initialize();
		filled.fillAmount = 0;
		// This keeps the filled sprite's width difference from the background when SetLength
		// rescales both.
		filledSpriteScaleOffset = filled.transform.localScale.x - background.transform.localScale.x;
		hitAreaCenter = (HitArea.x + HitArea.y) * 0.5f;
		SetLength ();
	}
	
	private void SetLength ()
	{
		Vector3 scale = background.transform.localScale;
		scale.x = length;
		background.transform.localScale = scale;
		
		scale = filled.transform.localScale;
		scale.x = length + filledSpriteScaleOffset;
		filled.transform.localScale = scale;
		filled.MarkAsChanged ();
		
		// The borders measure from the pivot, so the overlap span is [x, x + length].
		borders.x = 0;
		borders.y = background.transform.localScale.x;
	}
	
	protected override void FSM ()
	{
		switch (state) {
		case State.PRESSED:
			float offsetRight = pressPointOffset * 2;
			float position = transform.localPosition.x + offsetRight;
			float fillAmount = 0;
			
			// For example, with length 200, offset 10, a center of 0 and x at -50, the position is
			// -30, which is not past the center. The fill is then (0 + 50 + 10) / 200 = 0.3.
			if (position > hitAreaCenter) {
				fillAmount = offsetRight / length;
			} else {
				fillAmount = (hitAreaCenter - transform.localPosition.x + pressPointOffset) / length;
			}
			
			filled.fillAmount = Mathf.Clamp01 (fillAmount);
			break;
		}
	}
	
	protected override void OnPress (bool pressed)
	{
		if (pressed) {
			if (state == AbstractTarget.State.ACTIVATED) {
				float leftPos = transform.localPosition.x + pressPointOffset * 2;
				
				// The press counts only if x plus twice pressPointOffset is past the hit area's
				// left edge; otherwise it is missed at once.
				if (leftPos > HitArea.x) {
					state = AbstractTarget.State.PRESSED;
					pressPosition = transform.localPosition.x + pressPointOffset;
				} else {
					Missed ();
				}
			}
		} else {
			if (state == AbstractTarget.State.PRESSED) {
				// The release point is measured back from the bar's right end by
				// releasePointOffset.
				releasePosition = transform.localPosition.x - releasePointOffset + length;
				state = AbstractTarget.State.RELEASED;
				if (OnTargetEvent != null) {
					OnTargetEvent (gameObject, true, pressPosition, releasePosition);
				}
			}
		}
	}	
}
