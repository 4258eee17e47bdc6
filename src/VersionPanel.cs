/*
 * Fills the child labels named "version" and "build" from ClientConfig when the panel starts.
 */
using UnityEngine;

public class VersionPanel : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		UITools.SetLabelText(transform, "version", ClientConfig.Instance.VERSION, false);
		UITools.SetLabelValue(transform, "build", ClientConfig.Instance.BUILD);	
	}
}
