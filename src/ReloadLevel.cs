/*
 * On start, reads a scene name stored under RELOAD_LEVEL, clears that key, and loads the scene
 * asynchronously.
 */
using UnityEngine;

public class ReloadLevel : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		string levelName = PlayerPrefs.GetString("RELOAD_LEVEL");
		PlayerPrefs.DeleteKey("RELOAD_LEVEL");
		Application.LoadLevelAsync(levelName);
	}
}
