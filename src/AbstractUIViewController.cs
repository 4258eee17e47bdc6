using UnityEngine;

public abstract class AbstractUIViewController : MonoBehaviour
{
	/// <summary>
	/// Every subclass must supply this; the two hooks below default to doing nothing.
	/// </summary>
	public abstract void RefreshContents();
	
	// called when being requested to close view. Useful for fading etc
	public virtual void OnClosing()
	{
		
	}
	
	// called when a user changes navigation panes( current ).  Useful if a view or controller is set up to listen for chnanges to the server
	public virtual void OnChangePanel()
	{
		
	}	
}
