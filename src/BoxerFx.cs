/*
 * Plays a boxer's sound effects. Each public method picks a random clip from its own array and
 * plays it as a one-shot through a single AudioSource, which Start finds on the object or adds. A
 * method does nothing when its array is null or empty.
 */
using UnityEngine;

public class BoxerFx : MonoBehaviour
{
    public AudioClip[] hitClips;
    public AudioClip[] reactionClips;
    public AudioClip[] koClips;
    public AudioClip[] defenseClips;
    public AudioClip[] gloveHitClips;
    
    AudioSource source;
    
    /// <summary>
    /// Reuses an existing AudioSource so its settings are kept; one is only added when none exists.
    /// </summary>
    void Start()
    {
        source = GetComponent<AudioSource>();

        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
    }

    public void OnPunchHitFx()
    {
        if((hitClips != null)&&(hitClips.Length > 0))
        {
           // The int overload of Random.Range excludes the max, so a 3-clip array yields index 0,
           // 1 or 2.
           source.PlayOneShot(hitClips[Random.Range(0, hitClips.Length)], 1f);
        }
    }

    public void OnHitReactionFx()
    {
        if ((reactionClips != null) && (reactionClips.Length > 0))
        {
            source.PlayOneShot(reactionClips[Random.Range(0, reactionClips.Length)], 1f);
        }
    }
    public void OnKoHitFx()
    {
        if ((koClips != null) && (koClips.Length > 0))
        {
            source.PlayOneShot(koClips[Random.Range(0, koClips.Length)], 1f);
        }
    }

    public void DefenseFx()
    {

        if ((defenseClips != null) && (defenseClips.Length > 0))
        {
            source.PlayOneShot(defenseClips[Random.Range(0, defenseClips.Length)], 1f);
        }
    }

    /// <summary>
    /// Unlike the other methods, the volume scale is the caller's, defaulting to 2 rather than 1.
    /// </summary>
    public void PlayGloveHit(float scale = 2f)
    {
        if ((gloveHitClips != null) && (gloveHitClips.Length > 0))
        {
            source.PlayOneShot(gloveHitClips[Random.Range(0, gloveHitClips.Length)], scale);
        }
    }
}
