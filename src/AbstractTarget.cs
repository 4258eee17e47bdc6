/*
 * Moves a UI target along local x at a set speed each frame and runs a small state machine from
 * IDLE to ACTIVATED and then to PRESSED, RELEASED or MISSED, depending on whether the target's
 * extents overlap the hit area. Subclasses supply the borders, the size, press handling and
 * optional per-frame FSM work. Update runs movement first, then CheckActive, then FSM, then the
 * visibility check, in that order. Results go out through OnTargetEvent. Once the target is left
 * of zero and its widget reports a zero visibleFlag, it sends OnTargetDestroy to its parents.
 */
using UnityEngine;
using System;

public abstract class AbstractTarget : MonoBehaviour
{
	public enum State
	{
		IDLE,
		ACTIVATED,
		PRESSED,
		RELEASED,
		MISSED
	};

	Vector3 startPosition;
	Vector3 currentPosition; //Use Vector since x floats are lerped to be smooth
	float speed;
	/// <summary>
	/// Only x (left edge) and y (right edge) of the hit zone, in local x, are read here.
	/// </summary>
	private Vector4 hitArea;
	bool isVisible;
	
	public Action<GameObject, bool, float, float> OnTargetEvent;
	public float pressPosition;
	public float releasePosition;
	public State state;

	public float interpolationFactor = 0.95f;

	public virtual bool CanReceiveTouch {
		get { return state == State.ACTIVATED; }
	}
	
	public Vector3 StartPosition {
		get { return startPosition; }
		set { startPosition = value;}
	}
	
	public float Speed {
		get { return speed; }
		set { speed = value;}
	}
	
	public Vector4 HitArea {
		get { return hitArea; }
		set { hitArea = value;}
	}
	
	public State fsm {
		get { return state; }
		protected set { state = value;}
	}

	public abstract float size { get; }

	public abstract float leftBorder { get; }
	public abstract float rightBorder { get; }

	private float GetLeftBound (UIWidget widget)
	{
		return widget.transform.localPosition.x + widget.pivotOffset.x * widget.transform.localScale.x;
	}
	
	private float GetCenter (UIWidget widget)
	{
		return widget.transform.localPosition.x + (widget.pivotOffset.x + 0.5f) * widget.transform.localScale.x;
	}

	public virtual void Initialize()
	{
		isVisible = false;
		transform.localPosition = startPosition;
		currentPosition = startPosition;
		state = State.IDLE;
	}

	protected virtual void FSM()
	{
	}
	
	protected virtual void OnEnterHitArea()
	{
		if (state == State.IDLE) {
			state = State.ACTIVATED;
		}
	}
	
	protected virtual void OnExitHitArea()
	{
		if (state == State.ACTIVATED) {
			Missed();
		}
	}
	
	protected void Missed()
	{
		state = State.MISSED;
		if (OnTargetEvent != null) {
			OnTargetEvent(gameObject, false, pressPosition, releasePosition);
		}
	}
	
	protected abstract void OnPress(bool pressed);
	
	void Update() {
		UIWidget widget = GetComponentInChildren<UIWidget>();

		// currentPosition keeps the unrounded position so fractional steps are not lost. The goal
		// is floored, and the transform eases toward it by interpolationFactor each frame. For
		// example, currentPosition.x 10.7 gives a goal of 10; from 9 at 0.95 the transform moves
		// to 9.95.
		currentPosition.x += (speed * Time.deltaTime);
		Vector3 cheatPosition = transform.localPosition;
		cheatPosition.x = Mathf.Floor(currentPosition.x);
		transform.localPosition = Vector3.Lerp(transform.localPosition, cheatPosition, interpolationFactor);

		CheckActive();
		FSM();
		CheckVisible(widget);
	}
	
	private void CheckActive()
	{	
		float left = transform.localPosition.x - leftBorder;
		float right = transform.localPosition.x + rightBorder;
		// This is an interval overlap test: the span [x - leftBorder, x + rightBorder] must touch
		// [hitArea.x, hitArea.y].
		bool isInHitArea = right >= hitArea.x && left <= hitArea.y; 

		if (isInHitArea && state == State.IDLE) {
			OnEnterHitArea();
		} else if(!isInHitArea && state != State.IDLE) {
			OnExitHitArea();
		}
	}

	private void CheckVisible(UIWidget widget) {
		// isVisible holds whether visibleFlag was zero at the previous check. The message is sent
		// on a check where it was already zero and is still zero, so two consecutive checks left
		// of zero are needed.
		if (transform.localPosition.x < 0) {
			bool stateChange = isVisible && widget.visibleFlag == 0;
			isVisible = widget.visibleFlag == 0;

			if (stateChange) {
				SendMessageUpwards("OnTargetDestroy", gameObject);
			}
		}
	}
}
