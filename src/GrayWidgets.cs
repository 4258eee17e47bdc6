/*
 * Dims all child UIWidgets by scaling their RGB by grayscale, and restores the colors captured in
 * Start; a gray request made before Start is remembered and applied there.
 */
using UnityEngine;

public class GrayWidgets : MonoBehaviour
{
	public float grayscale = 0.5f;

	Color[] colors;
	UIWidget[] widgets;
	bool grayed = false;

	void Start ()
	{
		widgets	= GetComponentsInChildren<UIWidget>();
		colors = new Color[widgets.Length];

		for(int i = 0; i < widgets.Length; i++) 
		{
			colors[i] = widgets[i].color;
		}

		if (grayed) SetGray();
	}
	
	public void SetWidgetGrayed(bool gray)
	{
		if (gray) SetGray();
		else SetFullColor();
	}

	public void SetGray() {

		grayed = true;

		if (widgets != null) 
		{
			for(int i = 0; i < widgets.Length; i++) 
			{
				Color color = colors[i];
				// With grayscale 0.5, (1, 0.8, 0.4) becomes (0.5, 0.4, 0.2), with alpha kept.
				color.r *= grayscale;
				color.g *= grayscale;
				color.b *= grayscale;

				widgets[i].color = color;
			}
		}
	}

	public void SetFullColor() {

		grayed = false;
		
		if (widgets != null) 
		{
			for(int i = 0; i < widgets.Length; i++) 
			{
				widgets[i].color = colors[i];
			}
		}
	}
}
