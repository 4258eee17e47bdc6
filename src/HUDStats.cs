/*
 * Pushes a character's values to each child stat bar, and flashes a named stat by showing its
 * "white" child, replaying that child's alpha tween and hiding it when the tween ends.
 */
using UnityEngine;

public class HUDStats : MonoBehaviour {

    public void RefreshData(AbstractCharacter character) {
        // Each direct child is expected to carry a HUD_StatBar.
        foreach(Transform child in transform) {
            HUD_StatBar statBar = child.GetComponent<HUD_StatBar>();
            statBar.RefreshData(character);
        }
    }

    /// <summary>
    /// One static callback shared by every flash, which deactivates the tweened object.
    /// </summary>
    static UITweener.OnFinished s_TweenFinished = delegate(UITweener tween) { 
        tween.gameObject.SetActive(false);
    };
    
    public void FlashStat(string statName) {
        Transform statTransform = transform.FindChild(statName);
        TweenAlpha tweener = statTransform.FindChild("white").GetComponent<TweenAlpha>();
        
        // Reactivates the object that the finished-tween callback hid on the previous flash.
        tweener.gameObject.SetActive(true);
        tweener.Reset();
        tweener.Play(true);
        tweener.onFinished = s_TweenFinished;
    }
}
