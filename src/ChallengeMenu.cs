/*
 * Unity component whose public view objects are assigned in the Inspector; other fields stay
 * private.
 */
using UnityEngine;

public class ChallengeMenu : MonoBehaviour {

    public GameObject arenaView;
	public GameObject careerView;
	GameObject arena;
	GameObject career;
	GameObject friendsArena;
	bool started;
	GameObject currentMode;

}
