using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Drives the player's boxer punches: idle loops on layer 0 and punches blend over it on layer 1
/// through states 0 idle, 1 fade in, 2 play, 3 fade out.
/// </summary>
public class PlayerControl : MonoBehaviour {

	public float rotationSpeed = 6;
	public bool autoRotate = true;

	[SerializeField]
	public string[] animNames = { "idle", "jab", "lead_hook", "back_hook", "cross" };

	/// <summary>
	/// Per-punch arrays are indexed like animNames, so all must keep the same length and order.
	/// </summary>
	public float[] chainOutTime = { 0.0f, 0.6f, 0.6f, 0.6f, 0.6f };
	/// <summary>
	/// Normalized time a chained punch starts from, skipping its wind-up.
	/// </summary>
	public float[] chainInTime = { 0.0f, 0.15f, 0.15f, 0.15f, 0.15f };
	public float[] idleStartFrame = new float[5];

	public float[] blendToIdleTime = { 0, 0.5f, 0.7f, 0.7f, 0.7f };
	public float[] fadeOutTime = { 0, 0.5f, 0.7f, 0.7f, 0.7f };
	public float[] fadeInTime = { 0, 0.5f, 0.7f, 0.7f, 0.7f };

	private Quaternion initial = new Quaternion();

	public Transform target;

	public AnimationClip[] clips;

	private string currentPunch;
	private string newPunch;

	private bool canChainMove;

	private int animIndex;

	//! Index to animNames
	private int animState;

	public bool useManualControl;

	//! Animation for the player
	private Animation anim;

	public Transform idleHeadTarget;
	private List<Action> lateUpdateFunctions;

	public GameObject[] targets;

	//! animation sound effects
	public AudioClip[] hitClips;


	private void Awake()
	{
		initial = transform.rotation;

		target = null;

		canChainMove = false;
		newPunch = null;
		currentPunch = null;
		animState = 0;

		lateUpdateFunctions = new List<Action>();
	}

	private void Start()
	{
		if (!anim)
		{
			anim = GetComponentInChildren<Animation>();
		}

		// clips must not be longer than animNames, since each clip takes the name at its index.
		for(int i = 0; i < clips.Length; i++)
		{
			anim.AddClip( clips[i], animNames[i]);
			if(i == 0)
			{
				// Set up idle
				anim[animNames[i]].blendMode = AnimationBlendMode.Blend;
				anim[animNames[i]].layer = 0;
				anim[animNames[i]].wrapMode = WrapMode.Loop;
			}
			else
			{
				// Set up punches.
				anim[animNames[i]].blendMode = AnimationBlendMode.Blend;
				anim[animNames[i]].wrapMode = WrapMode.Once;
				anim[animNames[i]].layer = 1;
			}
		}

		GetComponentInChildren<BoxerHeadAlignment>().opponentHeadTarget = idleHeadTarget;
		GetComponentInChildren<BoxerHeadAlignment>().headNode = GetComponent<CharacterCustomization>().headNode;

		// Syncs the punch layer so clips on it stay aligned in time.
		anim.SyncLayer(1);

		// Head alignment runs in LateUpdate so it applies after animation has posed the skeleton.
		lateUpdateFunctions.Add(GetComponent<BoxerHeadAlignment>().LateUpdateFunction);

		canChainMove = true;
	}

	// !This function controls player input into the punch machine(player boxer machine FSM)
	public void ThrowPunchToTarget(string punchType, Transform newTarget, float speed)
	{
		// Input is dropped while a punch has not yet reached its chain point.
		if (canChainMove)
		{
			target = newTarget;
			newPunch = punchType;
			// A punch name not in animNames gives -1 and the tuning array lookups throw.
			animIndex = Array.IndexOf(animNames, punchType);

			// If we are already punching, jump into anim part-way through
			// to allow chain moves (we can only chain after the first part of the anim is complete)
			if (currentPunch != null)
			{
				// Chaining skips the wind-up; a first punch starts at 0.1.
				anim[punchType].normalizedTime = chainInTime[animIndex];
			}
			else
			{
				anim[punchType].normalizedTime = 0.1f;
			}

			// Speed only slows a punch down; values of 1 or more leave the current speed
			// unchanged.
			if (speed < 1.0f)
			{
				// Slower punch...
				anim[punchType].speed = speed;

				if (currentPunch != null)
				{
					anim[currentPunch].speed = speed;
				}
			}

			// Repeating the same punch clears currentPunch so the fade-in does not also fade out
			// the punch being started.
			if(currentPunch == newPunch)
			{
				currentPunch = null;
			}

			animState = 1; // Go into blend mode.

			GetComponentInChildren<BoxerHeadAlignment>().opponentHeadTarget = newTarget;

			//Plays sounds here
			GetComponent<AudioSource>().PlayOneShot(hitClips[UnityEngine.Random.Range(0, 2)]);
		}
	}

	public bool IsIdle
	{
		get { return (animState == 0); }
	}

	private void Update()
	{
		// Pressing a= punch to target0, pressing s = punch to target 1, etc.

		if (useManualControl)
		{
			if (Input.GetKeyDown(KeyCode.A))
			{
				ThrowPunchToTarget("jab", targets[0].transform, 1.0f);
			}
			else if (Input.GetKeyDown(KeyCode.S))
			{
				ThrowPunchToTarget("jab", targets[1].transform, 1.0f);
			}

			else if (Input.GetKeyDown(KeyCode.Z))
			{
				ThrowPunchToTarget("lead_hook", targets[0].transform, 1.0f);
			}
			else if (Input.GetKeyDown(KeyCode.X))
			{
				ThrowPunchToTarget("back_hook", targets[1].transform, 1.0f);
			}
			else if (Input.GetKeyDown(KeyCode.D))
			{
				ThrowPunchToTarget("cross", targets[0].transform, 1.0f);
			}

			else if (Input.GetKeyDown(KeyCode.C))
			{
				ThrowPunchToTarget("cross", targets[1].transform, 1.0f);
			}
		}
		// ------------------ Above this - Just testing out

		UpdateAnimState();

		if (target != null)
		{
			Vector3 direction = target.transform.position - transform.position;
			direction.y = 0.0f;

			if (autoRotate)
			{
				// Only yaw follows the target; pitch and roll parts stay from the starting
				// rotation.
				Quaternion rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), rotationSpeed * Time.deltaTime);
				rotation.x = initial.x;
				rotation.z = initial.z;

				transform.rotation = rotation;
			}
		}
	}

	// ! animation manager (state machine should go here)
	// This function updates the state machine that blends the punch animations in and out of idle
	private void UpdateAnimState()
	{
		switch(animState)
		{
			case 0: // Idle
			{
				anim.Blend("idle", 1.0f);
				break;
			}

			case 1: // Fade an animation in
			{
				float fadeTime = 0.0f;

				fadeTime = fadeInTime[animIndex];

				anim.CrossFade(newPunch, fadeTime);
				anim.Blend("idle", 0.0f, fadeTime);
				canChainMove = false;
				if (currentPunch != null) {
					anim.Blend(currentPunch, 0.0f, fadeTime);
				}

				// Exact weight 1 is waited for; the state only advances once the crossfade has
				// fully finished.
				if (anim[newPunch].weight == 1.0f) {
					currentPunch = newPunch;
					newPunch = null;
					animState = 2;
				}
				break;
			}

			case 2: // play animation
			{
				// Once set, chaining stays allowed for the rest of this punch.
				canChainMove |= anim[currentPunch].normalizedTime >= chainOutTime[animIndex] ? true : false;

				if (anim[currentPunch].normalizedTime >= blendToIdleTime[animIndex])
				{
					anim["idle"].normalizedTime = idleStartFrame[animIndex];
					GetComponentInChildren<BoxerHeadAlignment>().opponentHeadTarget= idleHeadTarget;
					animState = 3;
				}
				break;
			}

			case 3: // Fade an animation out
			{
				if (currentPunch != null)
				{
					float fadeTime = 0.0f;

					fadeTime = fadeOutTime[animIndex];

					anim.Blend(currentPunch, 0.0f, fadeTime);
					anim.Blend("idle", 1.0f, fadeTime);
					// Chaining is unlocked only when idle is back to full weight.
					if (anim["idle"].weight == 1.0f)
					{
						currentPunch = null;
						canChainMove = true;
						animState = 0;
					}
				}
				break;
			}
		}
	}

	private void LateUpdate()
	{
		foreach (Action fn in lateUpdateFunctions)
		{
			fn();
		}
	}
}
