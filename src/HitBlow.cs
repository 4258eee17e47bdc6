/*
 * Drives one punch target and the glove held as its first child. SetNewConfiguration places both,
 * enables the glove's collider and picks a hit sound from the punch type. OnHit marks the target
 * as hit, plays that sound and starts its animation. Update then waits until the animation stops
 * and calls ResetPosition, which returns the target to startPosition and the glove to zero.
 * ReadyToReceiveBlow reports true whenever no animation is playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class HitBlow : MonoBehaviour
{
    public GameObject target;
    public string punchType;
    public float speed = 1f;
    public bool resetOnHit = true;
    public AudioClip hit1;
    public AudioClip hit2;
    public AudioClip hit3;

    public Vector3 startPosition = Vector3.zero;

    private bool wasHit = false;
    private AudioClip currentClip;

    private static Dictionary<string, int> rk;

    public void Start()
    {
        transform.localPosition = startPosition;
        wasHit = false;
    }

    public void OnHit()
    {
        wasHit = true;
        GetComponent<AudioSource>().PlayOneShot(currentClip, 2f);
        GetComponent<Animation>().Play(PlayMode.StopAll);
    }

    public bool WasHit
    {
        get
        {
            return wasHit;
        }
    }

    public bool ReadyToReceiveBlow
    {
        get
        {
            return !GetComponent<Animation>().isPlaying;
        }
    }

    public void SetNewConfiguration(GloveTarget target)
    {
        transform.localPosition = target.targetPosition;
        transform.GetChild(0).localPosition = target.glovePosition;
        // The glove's collider is enabled again on every new configuration; ResetPosition leaves
        // it as it is.
        transform.GetChild(0).GetComponent<Collider>().enabled = true;
        punchType = target.punchType;
        speed = target.animSpeed;

        // "cross" gets hit3 and both hooks get hit2. "jab" and any other string, including an
        // unknown type, fall through to hit1.
        switch (punchType)
        {
            case "cross":
                currentClip = hit3;
                break;
            case "lead_hook":
                currentClip = hit2;
                break;
            case "back_hook":
                currentClip = hit2;
                break;
            case "jab":
            default:
                currentClip = hit1;
                break;
        }
        // Clears the hit flag so that Update does not reset the freshly placed target.
        wasHit = false;
    }

    public void Update()
    {
        // The reset waits for the hit animation to finish, so the target stays where it was struck
        // until then.
        if (wasHit && !GetComponent<Animation>().isPlaying)
        {
            ResetPosition();
        }
    }

    public void ResetPosition()
    {
        transform.localPosition = startPosition;
        transform.GetChild(0).transform.localPosition = Vector3.zero;
        wasHit = false;
    }
}
