/*
 * Closes the current popup on click, destroying its panel when destroyPanel is true.
 */
using UnityEngine ;

public class ClosePopupOnClick : MonoBehaviour
{
	public bool destroyPanel = true;
	void OnClick()
	{
	    UIManager.ClosePopup( destroyPanel );
	}
}
