/*
 * Makes a punching bag react to a glove. A caller chooses a punch type, which sets the impulse and
 * the sound, and then arms the collider. The first trigger contact after that plays the clip once
 * and pushes the rigidbody, and later contacts are ignored until the bag is armed again. The
 * GloveTarget overload only moves the hit marker, stores the type and resets both flags, so force
 * and clip keep whatever the last string-based call chose.
 */
using UnityEngine;

public class BoxingBag : MonoBehaviour
{
	public GameObject boxer;
	public Vector3 forceJab = new Vector3(1, 0, 0);
	public Vector3 forceLHook = new Vector3(1.5f, 0, 1);
	public Vector3 forceRHook = new Vector3(1.5f, 0, 1);
	public Vector3 forceCross = new Vector3(2.5f, 0, 0.5f);
	public Vector3 breakingPunch = new Vector3(90, 15, 10);

	public string punchType;
	/// <summary>
	/// Set on the first trigger contact and cleared when the bag is armed, so a single swing
	/// registers at most one hit.
	/// </summary>
	private bool wasHit;
	public Transform hitMarker;
	public AudioClip hit1;
	public AudioClip hit2;
	public AudioClip hit3;
	private AudioClip punchClip;
	private Vector3 punchForce;
	private bool isBreaking;

	public bool WasHit { get {return wasHit; } }

	void Start() {
		wasHit = false;
	}

	public void SetConfiguration(GloveTarget target) {
		hitMarker.localPosition = target.targetPosition;
		punchType = target.punchType;
		GetComponent<Collider>().enabled = true;
		wasHit = false;
		isBreaking = false;
	}

	/// <summary>
	/// Any type other than cross, lead_hook or back_hook, including null, falls to the jab force
	/// and the first clip; a breaking punch ignores the type entirely.
	/// </summary>
	public void SetConfiguration(string type, bool breaking) {
		punchType = type;

		if (!breaking) {
			switch (punchType){
				case "cross" :
					punchForce = forceCross;
						punchClip = hit2;
						break;

				case "lead_hook":
					punchForce = forceLHook;
						punchClip = hit3;
						break;

				case "back_hook":
					punchForce = forceRHook;
						punchClip = hit3;
						break;

				default:
					punchForce = forceJab;
						punchClip = hit1;
						break;
				}
		} else {
			punchForce = breakingPunch;
			isBreaking = true;

			punchClip = hit2;
		}

		EnableCollision();

	}

	public void EnableCollision(){
		GetComponent<Collider>().enabled = true;
		wasHit = false;
	}

	void OnTriggerEnter(Collider other) {
		if (!WasHit){
			wasHit = true;
			if (isBreaking) {
				// Breaking punches play louder, at volume 2.5 instead of 2.
				GetComponent<AudioSource>().PlayOneShot(punchClip, 2.5f);
			} else {
				GetComponent<AudioSource>().PlayOneShot(punchClip, 2);
			}
			// The impulse is relative, so it acts along the bag's own axes rather than world axes.
			GetComponent<Rigidbody>().AddRelativeForce( punchForce, ForceMode.Impulse);
		}
	}

}
