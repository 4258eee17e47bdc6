/*
 * Sets the UIWidget color on target (this object when unset). The color is one of eight inspector
 * colors, chosen by index or by a name from names.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIWidget))]
public class WidgetColorChanger : MonoBehaviour {

	public Color color0;
	public Color color1;
	public Color color2;
	public Color color3;
	public Color color4;
	public Color color5;
	public Color color6;
	public Color color7;

	public string[] names;

	public GameObject target;

	private Dictionary<string, Color> colorDict = null;


	void Awake() {
		if(target == null)
			target = gameObject;

		if(names != null) {
			colorDict = new Dictionary<string, Color>(names.Length);
			// names[i] maps to color i, so entries past index 7 get white. A duplicate name makes
			// Add throw, and the remaining names stay unmapped.
			for(int i = 0; i < names.Length; i++)
				colorDict.Add(names[i], GetColor(i));
		}
	}

	public void SetNeutral() {
		target.GetComponent<UIWidget>().color = Color.white;
	}

	public Color GetColor (int index) {
		// Any index outside 0 to 7 yields white.
		switch(index) {
		case 0: return this.color0;
		case 1: return this.color1;
		case 2: return this.color2;
		case 3: return this.color3;
		case 4: return this.color4;
		case 5: return this.color5;
		case 6: return this.color6;
		case 7: return this.color7;
		default:
			return Color.white;
		}
	}

	public void SetColor(int index) {
		target.GetComponent<UIWidget>().color = GetColor(index);
	}

	public void SetColor(string name) {
		// An unknown name, or no names array, leaves the color as it is.
		if(colorDict != null && colorDict.ContainsKey(name)) {
			target.GetComponent<UIWidget>().color = colorDict[name];
		}
	}
}
