/*
 * Plays the UITweener components on an object one after another in tweenGroup order. Each tween's
 * onFinished is pointed at OnTweenCompleted, which starts the next tween and calls onFinished
 * after the last. current is -1 while idle. Setting play starts the sequence in LateUpdate once it
 * is idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class TweenSequence : MonoBehaviour
{
    public delegate void OnFinished(TweenSequence sequence);
    public OnFinished onFinished;
	public List<UITweener> sequence = new List<UITweener>();
    int current;
    public bool play = false;

    /// <summary>
    /// Orders tweens by ascending tweenGroup. List.Sort is unstable, so tweens with equal groups
    /// may run in either order.
    /// </summary>
    static System.Comparison<UITweener> byTweenGroup = (x, y) =>
    {
        if (x.tweenGroup > y.tweenGroup)
            return 1;
        
        if (x.tweenGroup < y.tweenGroup)
            return -1;
            
        return 0;
    };
    
    // utility methods
    public void AddTween(UITweener tween)
    {
        sequence.Add(tween);
        // The group is the 1-based position after adding, and the list is not re-sorted.
        tween.tweenGroup = sequence.Count;
        tween.onFinished = OnTweenCompleted;
    }
    
    public void InsertTween(UITweener tween, int index)
    {
        sequence.Insert(index, tween);
        // Shifts every tween from the index onward, the new one included, before the new tween's
        // group is set to the index.
        for (int i = index; i < sequence.Count; ++i)
            sequence[i].tweenGroup++;
        tween.tweenGroup = index;
        tween.onFinished = OnTweenCompleted;
    }

    void OnTweenCompleted(UITweener tween)
    {
        if (++current < sequence.Count) {
            Play(current);
        } else {
            current = -1;
            if (onFinished != null) {
                onFinished(this);
            }
        }
    }

    void Start()
    {
        UITweener[] tweeners = GetComponents<UITweener>();
        foreach (UITweener t in tweeners) {
            t.onFinished = OnTweenCompleted;
            // Tweens start disabled so that none runs until the sequence reaches it.
            t.enabled = false;
            sequence.Add(t);
        }
        sequence.Sort(byTweenGroup);
        current = -1;
    }

    public void Play()
    {
        // Restarts from the first tween even if the sequence is already running.
        if (sequence.Count > 0) {
            Play(0);
            current = 0;
        }
    }

    public void Stop()
    {
        if (current > -1) {
            // Only the running tween is disabled, and later ones were never started.
            sequence[current].enabled = false;
            current = -1;
        }
    }
    
    void Play(int tween)
    {
        sequence[tween].Reset();
        sequence[tween].Play(true);
    }

    void LateUpdate()
    {
        // The flag stays set while the sequence runs and fires once the sequence is idle.
        if (play && current < 0) {
            play = false;
            Play();
        }
    }
}
