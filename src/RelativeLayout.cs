using UnityEngine;

/// <summary>
/// Lines widgets up in a row or a column starting from the first widget's position, placing each
/// one after the previous widget's scaled size plus spacing. Layout runs once on the first Update
/// after each enable, or whenever DoLayout is called.
/// </summary>
public class RelativeLayout : MonoBehaviour 
{

	public enum Arrange
	{
		Horizontal,
		Vertical,
	}
	
	public UIWidget[] widgets;
	public Arrange mode;
	public float spacing = 10f;
	
	private bool update;

	void OnEnable()
	{
		update = true;
	}

	void Update () 
	{
		if(update)
		{
			update = false;
			DoLayout();
		}
	}

	public void DoLayout()
	{
		if(widgets!=null && widgets.Length>0)
		{
			// The first widget stays put and anchors the chain; for example, with spacing 10 and a
			// first widget 100 wide at x 0, the second lands at x 110.
			var	pos = (Vector2) widgets[0].cachedTransform.localPosition;
			for(int i = 1; i<widgets.Length; i++)
			{
				// Each step uses the previous widget's full size, scaled by its
				// local scale, plus spacing.
				var widget = widgets[i-1];
				var t = widget.transform;
				var size = widget.relativeSize;
				var pivot = widget.pivotOffset;
				var sizeX = size.x;
				var sizeY = size.y;
				
				sizeX*= t.localScale.x;
				sizeY*= t.localScale.y;
				
				if(mode == Arrange.Horizontal)
					pos.x+= sizeX + spacing;
				else
					pos.y+= sizeY + spacing;
				
				widgets[i].transform.localPosition = pos;
				widgets[i].MarkAsChanged();
			}
		}
	}
}
