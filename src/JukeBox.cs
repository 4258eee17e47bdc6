/*
 * Plays looping background music and win or lose jingles through two AudioSources created on this
 * object. A helper class holds one fade at a time: Fadein or Fadeout sets a per-second volume
 * step, and JukeBox.Update applies it to the music every frame. A jingle ducks the music, and a
 * coroutine fades the music back up when the jingle ends. Most public methods do nothing while the
 * component is disabled.
 */
using System.Collections;
using UnityEngine;



// Audio effect utility class
class AudioEffect {
    enum Effect {
        FadeOut,
        FadeIn,
        None
    }

    Effect effect;
    float inVolume;
    float outVolume;
    float volumeInc;
    bool  stopOnFinished;

    public AudioEffect() {
    }

    public void Fadein(AudioSource audio, float startVol, float endVol, float fadeTime) {
        inVolume = startVol;
        outVolume = endVol;
        // The step is volume per second. Fading from 0 to 1 over 2 seconds gives 0.5, about 0.0083
        // per frame at 60 fps. fadeTime must be non-zero.
        volumeInc = (endVol - startVol) / fadeTime;
        effect = Effect.FadeIn;
        stopOnFinished = false;
        audio.volume = inVolume;
    }

    public void Fadeout(AudioSource audio, float startVol, float endVol, float fadeTime, bool stopOnComplete) {
        inVolume = startVol;
        outVolume = endVol;
        volumeInc = (endVol - startVol) / fadeTime;
        effect = Effect.FadeOut;
        stopOnFinished = stopOnComplete;
        audio.volume = inVolume;
    }

    /// <summary>
    /// The effect stays set after reaching its target. Each later frame adds the step and then
    /// clamps back to outVolume, holding the volume there until Stop is called.
    /// </summary>
    public void Do(AudioSource audio) {
        if (effect == Effect.None)
            return;

        if (effect == Effect.FadeIn) {
            audio.volume += volumeInc * Time.deltaTime;
            if (audio.volume >= outVolume)
                OnFinished(audio);
        }
        else if (effect == Effect.FadeOut) {
            audio.volume += volumeInc * Time.deltaTime;
            if (audio.volume <= outVolume)
                OnFinished(audio);
        }
    }

    public void Stop() {
        effect = Effect.None;
    }

    public void OnFinished(AudioSource audio) {
        audio.volume = outVolume;
        if (stopOnFinished)
            audio.Stop();
    }
}


public class JukeBox : MonoBehaviour {
    public AudioClip winJingle;
    public AudioClip loseJingle;
    public AudioClip musicTrack;
    public float musicfadeInTime;

    private AudioSource music;
    private AudioSource jingle;
    private AudioEffect  effect;

    public float        musicVolume = 1.0f;
    public float        jingleVolume = 1.0f;
    public float        jingleVolumeMod = 0.1f;
    public float        musicFadeoutSec = 1.0f;
    public float        globalVolume = 1.0f;

    void  Awake() {
        music = gameObject.AddComponent<AudioSource>();
        jingle = gameObject.AddComponent<AudioSource>();
        // A spatial blend of 0 plays both sources as 2D sound, unaffected by listener position.
        music.spatialBlend = 0;
        jingle.spatialBlend = 0;

        effect = new AudioEffect();
        music.playOnAwake = false;
        jingle.playOnAwake = false;
        GameObject.DontDestroyOnLoad(gameObject);
    }

    public static JukeBox Get() {
        // Finds the object by the name "JukeBox", so this returns null when no object has that
        // name.
        GameObject jukebox = GameObject.Find("JukeBox");
        if (jukebox != null)
            return jukebox.GetComponent<JukeBox>();

        return null;
    }

    public void    SetMusic(AudioClip clip) {
        if (!this.enabled)
            return;

        music.Stop();
        effect.Stop();
        // With musicVolume at zero, later PlayMusic and FadeInMusic calls target silence until the
        // field is set again.
        musicVolume = 0.0f;
        music.clip = clip;
        music.loop = true;
    }

    public void    PlayMusic(AudioClip clip, bool fadeIn = false) {
        if (!this.enabled)
            return;

        music.Stop();
        effect.Stop();
        
        music.clip = clip;
        music.loop = true;
        music.SetScheduledStartTime(0.1f);
        if (fadeIn) {
            music.volume = 0.0f;
            effect.Fadein(music, 0, musicVolume * globalVolume, musicFadeoutSec);
        } else {
            music.volume = musicVolume * globalVolume;
        }
        music.Play();
    }

    // Completely stop all music
    public void    StopAll() {
        if (!this.enabled)
            return;

        music.Stop();
        effect.Stop();
        jingle.Stop();
    }

    public void Update() {
        effect.Do(music);
    }

    public void PlayMusicDefault(bool fade) {
        PlayMusic(musicTrack, fade);
    }

    public void FadeOutMusic(bool stopOnComplete) {
        if (!this.enabled)
            return;

        effect.Fadeout(music, music.volume, 0, musicFadeoutSec, stopOnComplete);
    }

    public void FadeInMusic() {
        if (!this.enabled)
            return;

        effect.Fadein(music, music.volume, musicVolume * globalVolume, musicFadeoutSec);
    }
        

    public void    PlayJingle(bool won) {
        if (!this.enabled)
            return;

        AudioClip clip = won ? winJingle : loseJingle;

        if (jingle.isPlaying)
            jingle.Stop();

        // With the default values, music drops to 1.0 * 0.1 * 1.0 = 0.1 while the jingle plays at
        // 1.0. Stopping the effect after ducking keeps a running fade from overriding the lower
        // volume.
        music.volume = musicVolume * jingleVolumeMod * globalVolume;
        jingle.volume = jingleVolume * globalVolume;
        jingle.clip = clip;
        jingle.loop = false;
        jingle.Play();
        effect.Stop();

        StartCoroutine(Jingle());
    }

    /// <summary>
    /// Waits for the clip to finish loading, then for playback to end. It then fades the music from
    /// its ducked level to musicVolume * globalVolume over musicFadeoutSec.
    /// </summary>
    private IEnumerator Jingle() {
        while(jingle.clip.loadState != AudioDataLoadState.Loaded)
            yield return null;

        while(jingle.isPlaying)
            yield return null;

        FadeInMusic();
    }
}
