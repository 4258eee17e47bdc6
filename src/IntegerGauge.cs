using UnityEngine;

/// <summary>
/// Integer picker between MinValue and MaxValue: the up and down buttons move the value by step,
/// and the label shows it.
/// </summary>
public class IntegerGauge : MonoBehaviour
{
	public GameObject btnUp;
	public GameObject btnDown;
	public UILabel label;
	public int step = 10;

	int mValue;

	public int MinValue { get; set; }
	public int MaxValue { get; set; }

	/// <summary>Sets the value shown when the gauge opens, clamped to the range.</summary>
	public int StartValue { set { SetValue(value); } }

	public int Value { get { return mValue; } }

	void Start()
	{
		if (btnUp != null) {
			UIEventListener.Get(btnUp).onClick += go => SetValue(mValue + step);
		}
		if (btnDown != null) {
			UIEventListener.Get(btnDown).onClick += go => SetValue(mValue - step);
		}
	}

	void SetValue(int value)
	{
		mValue = Mathf.Clamp(value, MinValue, MaxValue);
		if (label != null) {
			label.text = mValue.ToString();
		}
	}
}
