/*
 * Gets and sets the normalized playback time of the Animation clip named by currentAnim.
 */
using UnityEngine;

public class BoxerAnimState : MonoBehaviour
{
	public string currentAnim;
	
	public float animTime 
	{
		get
		{ 
			return GetComponent<Animation>()[currentAnim].normalizedTime; 
		}
		set
		{ 
			
			GetComponent<Animation>()[currentAnim].normalizedTime = value; 
		}
	}
}
