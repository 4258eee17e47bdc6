/*
 * Shows tutorial text keyed by the UI context's "Tutor/text"; a click closes the popup without
 * destroying it.
 */
using UnityEngine;

public class TutorHelp : MonoBehaviour
{
	public UILabel tutorText;
	
	public void RefreshContents()
	{
		string textKey = UIManager.Context.GetString( "Tutor/text" );
		UITools.SetLocalizedText( tutorText, textKey );
	}
	
	void OnClick()
	{
        UIManager.ClosePopup( false );
	}
}
