/*
 * Shows debugging information about the controller's music. It flashes a sprite on each beat and
 * prints the real time, the sample-based time, the sample position and the beat count. The beat is
 * computed as floor(time × BPM / 60), where time is timeSamples divided by the clip's frequency.
 */
using UnityEngine;

public class MiniMusicInfo : MonoBehaviour
{
    public MiniGameController controller;
    public int currentBPM;

    private UISprite sprite;
    private int lastBeat;

    void Start() {
        sprite = GetComponentInChildren<UISprite>();
        sprite.enabled = true;
        sprite.alpha = 0;

        // Starting at -1 makes the first frame (beat 0) flash.
        lastBeat = -1;
    }

    void Update() {
        AudioSource audioSrc = controller.GetComponent<AudioSource>();

        float timeUnit = 1f/audioSrc.clip.frequency;
        currentBPM = controller.GetComponent<MinigameTracker>().bpm;
        int currentSample = audioSrc.timeSamples;
        float currentTime = currentSample * timeUnit;
        float ratio = currentBPM/60f;
        // At 44100 Hz, sample 66150 is 1.5 s. At 120 BPM that gives floor(1.5 × 2) = beat 3.
        int currentBeat = (Mathf.FloorToInt(currentTime*currentBPM/60));


        if (currentBeat != lastBeat) {
            sprite.alpha = 1.0f;
            lastBeat = currentBeat;
        } else {
            // Fading by beats per second takes the alpha from 1 to 0 in about one beat; at 120 BPM
            // that is 0.5 s.
            sprite.alpha -= Time.deltaTime * ratio;
        }

        UITools.SetFormattedText(this.transform, "txt_realTime", "RT:{0}", audioSrc.time);
        UITools.SetFormattedText(this.transform, "txt_time", "ST:{0}", currentTime);
        UITools.SetFormattedText(this.transform, "txt_timeSample", "SP:{0}", currentSample);
        UITools.SetFormattedText(this.transform, "txt_beats", "BEATS:{0}", currentBeat);

    }
}
