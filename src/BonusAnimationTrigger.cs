/*
 * Plays a bonus animation for a configured amount through a PlayBonusAnimation on the same
 * GameObject, either on direct Play calls or on an NGUI click.
 */
using UnityEngine;

public class BonusAnimationTrigger : MonoBehaviour
{
    public string statName;
    public int gain;
    public PlayBonusAnimation.BonusType bonusType;

    private void Start()
    {
    }

    public void Play()
    {
        // Requires a PlayBonusAnimation on this GameObject. statName is passed only for STAT, and
        // other types do nothing.
        switch (bonusType)
        {
            case PlayBonusAnimation.BonusType.COINS:
                GetComponent<PlayBonusAnimation>().PlayCoinsGain(gain);
                break;
            case PlayBonusAnimation.BonusType.GEMS:
                GetComponent<PlayBonusAnimation>().PlayGemsGain(gain);
                break;
            case PlayBonusAnimation.BonusType.STAT:
                GetComponent<PlayBonusAnimation>().PlayStatGain(statName, gain);
                break;
            default: break;
        }
    }

    //This function will be catched by NGUI if the BonusAnimationTrigger is attached to a button
    public void OnClick()
    {
        // Clicks are ignored while the component is disabled or the object is inactive.
        if (enabled && gameObject.activeInHierarchy)
        {
            Play();
        }
    }
}
