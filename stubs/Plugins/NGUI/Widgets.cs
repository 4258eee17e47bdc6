// Stands in for the NGUI 2.x widgets the game uses (UIWidget, UILabel, UISprite, UISlicedSprite,
// UIFilledSprite, UITexture, UIFont, UIPanel, UIInput, UICheckbox, IgnoreTimeScale, EventDelegate).
// Nothing is drawn: widgets keep the state the code sets (a checkbox toggles on a click); sizes
// follow NGUI 2's convention (the transform's localScale is the size in pixels, relativeSize the size
// in those units).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { Left, Center, Right }

	public Pivot pivot = Pivot.Center;
	Color mColor = Color.white;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Transform cachedTransform { get { return transform; } }
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Offset of the widget's top-left corner from its pivot, in relativeSize units (y grows upwards).</summary>
	public Vector2 pivotOffset { get { return new Vector2(pivot == Pivot.Right ? -1f : pivot == Pivot.Left ? 0f : -0.5f, 0.5f); } }

	/// <summary>Corner i of the widget's rectangle (0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right), in world space.</summary>
	internal Vector3 Corner(int i)
	{
		Vector2 o = pivotOffset, s = relativeSize;
		return transform.TransformPoint(new Vector3((o.x + (i & 1)) * s.x, (o.y - (i >> 1)) * s.y, 0f));
	}

	/// <summary>1 while the widget's rectangle overlaps the clip rectangle of its panel (or it has no clipped panel), else 0.</summary>
	public int visibleFlag
	{
		get
		{
			UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
			if (p == null || p.clipRange.z <= 0f || p.clipRange.w <= 0f) return 1;
			Vector3 a = p.transform.InverseTransformPoint(Corner(0)), b = p.transform.InverseTransformPoint(Corner(3));
			Vector4 r = p.clipRange;
			return Mathf.Max(a.x, b.x) >= r.x - r.z * 0.5f && Mathf.Min(a.x, b.x) <= r.x + r.z * 0.5f
				&& Mathf.Max(a.y, b.y) >= r.y - r.w * 0.5f && Mathf.Min(a.y, b.y) <= r.y + r.w * 0.5f ? 1 : 0;
		}
	}

	public void MarkAsChanged() { }
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public UIFont font;
	public int lineWidth;
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public override Vector2 relativeSize
	{
		get { return font != null ? font.CalculatePrintedSize(mText, false, UIFont.SymbolStyle.None) : UIFont.PrintedSize(mText); }
	}

	public void MakePositionPerfect() { }
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UISlicedSprite : UISprite { }

public class UIFilledSprite : UISprite
{
	public float fillAmount = 1f;
	public bool invert;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None }

	public int fontSize = 16;
	public float pixelSize = 1f;

	/// <summary>Printed size in font-size units: half a unit per character of the longest line, one unit per line.</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle) { return PrintedSize(text); }

	internal static Vector2 PrintedSize(string text)
	{
		string[] lines = (text ?? "").Split('\n');
		int longest = 0;
		foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
		return new Vector2(longest * 0.5f, lines.Length);
	}
}

public class UIPanel : MonoBehaviour
{
	public delegate void OnClippingMoved();

	/// <summary>Centre (x, y) and size (z, w) of the clip rectangle in the panel's own space.</summary>
	public Vector4 clipRange;
	public bool widgetsAreStatic;
	public float alpha = 1f;
	public OnClippingMoved onClipMove;

	public Transform cachedTransform { get { return transform; } }

	/// <summary>The clip rectangle's corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			float x0 = clipRange.x - clipRange.z * 0.5f, x1 = clipRange.x + clipRange.z * 0.5f;
			float y0 = clipRange.y - clipRange.w * 0.5f, y1 = clipRange.y + clipRange.w * 0.5f;
			Transform t = transform;
			return new Vector3[] { t.TransformPoint(new Vector3(x0, y0, 0f)), t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)), t.TransformPoint(new Vector3(x1, y0, 0f)) };
		}
	}

	/// <summary>Scrolls: moves the panel by delta and the clip rectangle back, so the clip area stays put on screen.</summary>
	internal void Scroll(Vector3 delta)
	{
		transform.localPosition += delta;
		clipRange.x -= delta.x;
		clipRange.y -= delta.y;
		if (onClipMove != null) onClipMove();
	}
}

public class UIInput : MonoBehaviour
{
	public delegate char Validator(System.Text.StringBuilder currentText, char nextChar);

	public UILabel label;
	public Validator validator;
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; if (label != null) label.text = mText; }
	}
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked;

	void OnClick() { isChecked = !isChecked; }
}

public class IgnoreTimeScale : MonoBehaviour { }

public class EventDelegate { }
