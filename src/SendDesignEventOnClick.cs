using UnityEngine;

/// <summary>
/// Sends a design analytics event on press, not on release, and sends nothing before the tutorial
/// is completed when doNotSendInTutorial is set.
/// </summary>
public class SendDesignEventOnClick : MonoBehaviour 
{
	public string eventName;
	public string[] args;
	public bool doNotSendInTutorial = false;
	public Analytics.EventArea eventArea;
	
	void OnPress(bool pressed)
	{
		if(doNotSendInTutorial && !Singleton<PlayerData>.Instance.Tutorial.Completed)
			return;
			
		if(pressed)
		{
			Analytics.SendDesignEvent(eventArea, eventName, args);
		}
	}
}
