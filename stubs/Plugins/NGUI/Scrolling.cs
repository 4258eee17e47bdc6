// Stands in for NGUI 2.x layout and scrolling: UIGrid (lays its children out in cells),
// UIDraggablePanel (scrolls its UIPanel; no input headless), SpringPanel (eases a panel to a position,
// then calls onFinished) and UICenterOnChild (centres the panel on a child and calls onFinished).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;
	public bool hideInactive = true;
	protected bool mStarted;

	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }
	public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	void Start() { mStarted = true; Reposition(); }

	protected virtual void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

	/// <summary>Places the children in rows of maxPerLine cells, going right and down.</summary>
	public virtual void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (t.gameObject.activeSelf || !hideInactive) list.Add(t);
		if (sorted) list.Sort(SortByName);
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public enum DragEffect { Momentum, MomentumAndSpring }
	public delegate void OnDragFinished();

	public bool restrictWithinPanel = true;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public Vector3 scale = new Vector3(1f, 0f, 0f);
	public float momentumAmount = 35f;
	public Vector3 currentMomentum;
	public OnDragFinished onDragFinished;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>Bounds of the content widgets in the panel's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }

	public void UpdateScrollbars(bool recalculateBounds) { }

	public void MoveRelative(Vector3 relative) { panel.Scroll(relative); }

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	public SpringPanel Spring(Vector3 pos, float strength) { return SpringPanel.Begin(gameObject, pos, strength); }

	/// <summary>How far the view has scrolled from the content's top-left corner.</summary>
	public Vector2 GetScrollPos()
	{
		Bounds b = bounds;
		Vector4 c = panel.clipRange;
		return new Vector2(c.x - c.z * 0.5f - b.min.x, b.max.y - (c.y + c.w * 0.5f));
	}

	/// <summary>Scrolls so that the content's top-left corner meets the clip rectangle's (on the dragged axes).</summary>
	public void ResetPosition()
	{
		DisableSpring();
		Bounds b = bounds;
		Vector4 c = panel.clipRange;
		MoveRelative(new Vector3(scale.x != 0f ? c.x - c.z * 0.5f - b.min.x : 0f, scale.y != 0f ? c.y + c.w * 0.5f - b.max.y : 0f, 0f));
	}

	/// <summary>Scrolls the content back inside the clip rectangle (top-left aligned when it is smaller); false when nothing had to move.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector4 c = panel.clipRange;
		Vector3 d = Vector3.zero;
		if (scale.x != 0f) d.x = Fit(b.min.x, b.max.x, c.x - c.z * 0.5f, c.x + c.z * 0.5f);
		if (scale.y != 0f) d.y = -Fit(-b.max.y, -b.min.y, -(c.y + c.w * 0.5f), -(c.y - c.w * 0.5f));
		if (d.sqrMagnitude < 0.0001f) return false;
		if (instant) MoveRelative(d);
		else Spring(transform.localPosition + d, 13f);
		return true;
	}

	// Panel shift that brings the content span [min,max] inside the view span [lo,hi].
	static float Fit(float min, float max, float lo, float hi)
	{
		if (max - min <= hi - lo || min > lo) return lo - min;
		return max < hi ? hi - max : 0f;
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - (float)System.Math.Exp(-strength * Time.deltaTime));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		GetComponent<UIPanel>().Scroll(after - before);
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	public GameObject centeredObject { get; private set; }

	void OnEnable() { Recenter(); }

	public void Recenter() { Recenter(null, false); }

	public void CenterTo(GameObject target, bool instant) { Recenter(target, instant); }

	public void CenterTo(int index, bool instant) { Recenter(transform.GetChild(index).gameObject, instant); }

	/// <summary>Centres on target (null: the active child nearest the clip centre); onFinished follows when the panel is in place, a frame later at the soonest.</summary>
	public void Recenter(GameObject target, bool instant)
	{
		UIDraggablePanel dp = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (dp == null) return;
		Transform pt = dp.transform;
		Vector4 clip = dp.panel.clipRange;
		Vector3 centre = pt.TransformPoint(new Vector3(clip.x, clip.y, 0f));
		if (target == null)
		{
			float best = float.MaxValue;
			foreach (Transform t in transform)
			{
				float d = (t.position - centre).sqrMagnitude;
				if (t.gameObject.activeInHierarchy && d < best) { best = d; target = t.gameObject; }
			}
			if (target == null) return;
		}
		centeredObject = target;
		Vector3 offset = pt.InverseTransformPoint(target.transform.position) - pt.InverseTransformPoint(centre);
		if (dp.scale.x == 0f) offset.x = 0f;
		if (dp.scale.y == 0f) offset.y = 0f;
		offset.z = 0f;
		if (instant) dp.MoveRelative(-offset);
		SpringPanel.Begin(dp.gameObject, instant ? pt.localPosition : pt.localPosition - offset, springStrength).onFinished = onFinished;
	}
}
