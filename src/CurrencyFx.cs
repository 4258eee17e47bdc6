/*
 * Animates a currency label from its shown value to a new total. The count eases with constant
 * acceleration so that it lands within a time between minAnimTime and maxAnimTime, a tick sound
 * plays at spaced intervals, and particles play on gains. The owner must call Update every frame.
 * SetCurrentValue jumps to a value without animation, and StartAnim begins a run from the value
 * currently shown.
 */
using UnityEngine;

[System.Serializable]
public class CurrencyFx
{
    public int clipGroup = 10;
    public float minSoundDelay = 0.15f;

    public bool       useReady;
    public AudioClip  clip;
    public ParticleSystem particles;
    public UILabel    label;
    public float      maxAnimTime;
    public float      minAnimTime;
    public float      lowFrequency;
    public AudioSource source;

    private int      currentValue;
    private float    sndDeltaTime;
    private int      targetValue;
    private float    delta;
    private float    deltaSpeed;
    private float    deltaAccell;
    private float    deltaAnimTime;
    private float    deltaSound;
    private float    fxPitch;
    private bool     animate;

    public void Reset()
    {
        sndDeltaTime = 0;
        delta = 0;
        deltaSpeed = 0;
        deltaAccell = 0;
        animate = false;
        particles.Stop();
    }

    public void SetCurrentValue(int value)
    {
        Reset();

        currentValue = value;
        
        UITools.SetLabelValue(label, value);
    }

    public void StartAnim(int endValue)
    {
        targetValue = endValue;
        delta       = targetValue-currentValue;
        // Duration grows with the change at 0.1 s per unit and is then clamped: a gain of 400 asks
        // for 40 s and gets maxAnimTime.
        deltaAnimTime = Mathf.Clamp(delta*0.1f, minAnimTime, maxAnimTime);
        deltaSpeed  = Mathf.Sign(delta);

        // Sound spacing as a fraction of clip length: clipGroup 10 over a change of 400 gives
        // 0.025, which is raised to minSoundDelay 0.15.
        deltaSound = Mathf.Clamp(clipGroup/delta, minSoundDelay, 1);

        // Solves delta = v0*t + a*t*t/2 for a, with starting speed v0 = ±1, so the remaining
        // distance reaches zero at deltaAnimTime. With delta 400 and t 2, a = 2*(400-2)/4 = 199.
        deltaAccell = 2*(delta - deltaSpeed * deltaAnimTime)/Mathf.Pow(deltaAnimTime, 2);

        animate    = true;
        if(delta > 0)
        {
            fxPitch = 1;
            particles.Play();
        }
        else
        {
            // Losses play the clip at lowFrequency pitch and without particles.
            fxPitch = lowFrequency;
        }
    }
    
    public void UpdateSounds(int currentValue, int prevValue)
    {
        sndDeltaTime -= Time.deltaTime;
        if(sndDeltaTime <= 0)
        {
            if(useReady == false
               || clip.loadState == AudioDataLoadState.Loaded)
            {
                source.pitch = fxPitch;
                source.PlayOneShot(clip);
                // The next tick comes after the clip length times deltaSound, for example 0.15 s
                // for a 1 s clip.
                sndDeltaTime = clip.length * deltaSound;
            }
        }
    }

    public void Update()
    {
        if(animate)
        {
            int prevValue = currentValue;
            UpdateAnim();
            UpdateSounds(currentValue, prevValue);
        }
    }

    private void UpdateAnim()
    {
        delta -=deltaSpeed * Time.deltaTime;

        // delta is the distance still to go, so the shown value is the target minus delta,
        // floored.
        currentValue = Mathf.FloorToInt(targetValue-delta);

        deltaSpeed += deltaAccell*Time.deltaTime;

        // Once delta crosses zero in the direction of travel, the value snaps to the target and
        // Reset ends the run.
        if((deltaSpeed > 0 && delta <= 0)|| (deltaSpeed < 0 && delta >= 0))
        {
            currentValue = targetValue;
        } 

        UITools.SetLabelValue(label, currentValue);
        if(currentValue == targetValue)
        {
            Reset();
        }
    }
}
