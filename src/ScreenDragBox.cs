using UnityEngine;

/// <summary>
/// On a click, converts the touch into the list's local space and forwards OnClick to the first
/// child whose y lies within half a grid cell of it.
/// </summary>
public class ScreenDragBox : MonoBehaviour 
{
	public Transform listView;

	void OnClick()
	{
		var pos = UICamera.currentTouch.pos;
		var worldPos = UICamera.currentCamera.ScreenToWorldPoint(pos);
		float height = listView.GetComponentInChildren<UIGrid>().cellHeight * 0.5f;
		var listViewPos = listView.InverseTransformPoint(worldPos);
		for(int i = 0; i < listView.transform.childCount; i++)
		{
			var t = listView.transform.GetChild(i);
			var dif = t.localPosition - listViewPos;
			// For example, a cell height of 80 accepts a child whose y is within 40 of the touch.
			if(dif.y >= -height && dif.y <= height)
			{
				t.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				break;
			}
				
		}
	}
}
