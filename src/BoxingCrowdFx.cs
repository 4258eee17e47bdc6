/*
 * Plays crowd sounds through the AudioSource on the same object, which is fetched on every call.
 * Ambience makes the ambience clip the source's main clip. The other methods layer one-shots over
 * it, and Stop stops the source.
 */
using UnityEngine;

public class BoxingCrowdFx : MonoBehaviour {

    public AudioClip boooClip;
    public AudioClip surpriseClip;
    public AudioClip cheerClip;
    public AudioClip ambience;
    
    public void Ambience()
    {
        // The clip must be assigned before Play, which starts whatever clip is set.
        GetComponent<AudioSource>().clip = ambience;
        GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Plays a cheer or a boo, depending on the human param
    /// </summary>
    public void OnHitEvent(bool human)
    {
        if(human)
        {
            GetComponent<AudioSource>().PlayOneShot(cheerClip);
        }
        else
        {
            GetComponent<AudioSource>().PlayOneShot(boooClip);
        }
    }

    public void Cheer()
    {
        GetComponent<AudioSource>().PlayOneShot(cheerClip);
    }

    public void Booo()
    {
        GetComponent<AudioSource>().PlayOneShot(boooClip);
    }

    public void Surprise()
    {
        GetComponent<AudioSource>().PlayOneShot(surpriseClip);
    }

    public void Stop()
    {
        GetComponent<AudioSource>().Stop();
    }
}
