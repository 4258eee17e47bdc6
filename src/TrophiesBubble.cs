/*
 * Shows or hides a trophy badge, made of a child sprite and label, depending on whether
 * GameEventsTrigger.NewTrophy is set, checking every frame.
 */
using UnityEngine;
using TapjoyUnity;
using FuseMisc;
using MiniJSON;
using DG.Tweening;

public class Trophy
{
    public string id;
    public string category;
    public string icon;
    public int count;
}

public class TrophiesBubble : MonoBehaviour {
	
	private void UpdateTrophiesCounter(bool hasTrophies){
		// Changes nothing while inactive, and the label is set to 1 when shown.
		if(enabled && gameObject.activeInHierarchy){
			GetComponentInChildren<UISprite>().enabled = hasTrophies;
			GetComponentInChildren<UILabel>().enabled = hasTrophies;
			
			if (hasTrophies) {
				UITools.SetLabelValue(transform, 1);
			}
		}
	} 
	
	private void OnEnable(){
		
	}
	
	
	void Start () {
	
	}
	
	void Update () {
		bool hasTrophies = !string.IsNullOrEmpty(GameEventsTrigger.NewTrophy);
		// Uses the sprite's enabled state as the current state, so the children are toggled only
		// on a change.
		if(hasTrophies != GetComponentInChildren<UISprite>().enabled){
			UpdateTrophiesCounter(hasTrophies);
		}
	}
}
