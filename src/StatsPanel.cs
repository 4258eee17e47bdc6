/*
 * Holds one child per character stat, each named after its stat, and routes refreshes, lock states
 * and XP gain animations to them. Gains from bonus actions and from direct stat updates take the
 * same path. The stat is looked up on the current character, and its child's StatBarAnimation is
 * given the capped XP, the gain and the max level.
 */
using UnityEngine;

public class StatsPanel : MonoBehaviour 
{
	public AudioClip xpGainClip;

	public void RefreshData(AbstractCharacter character)
	{
		foreach(Transform stat in transform)
		{
            // Children without a CharacterStat component are skipped.
            CharacterStat statBar = stat.GetComponent<CharacterStat>();
            if (statBar)
            {
                statBar.RefreshData(character);
            }
		}
	}

	public void SetTrainingLocked(bool locked)
	{
		foreach(Transform stat in transform)
		{
            UITools.SetActive(stat, "slc_locked", locked);
		}
	}

    public void OnStatGainAction(BonusAnimations.BonusAction action)
    {
        XpBasedAttribute attribute = CharacterManager.CurrentCharacter().GetStat(action.actionParam);
        PlayStatUpgrade(CharacterManager.CurrentCharacter(), attribute, action.actionGain);

        NGUITools.PlaySound(xpGainClip);
    }

    public void OnUpdateStat(string statName, int delta)
    {
    	XpBasedAttribute attribute = CharacterManager.CurrentCharacter().GetStat(statName);
        PlayStatUpgrade(CharacterManager.CurrentCharacter(), attribute, delta);

        NGUITools.PlaySound(xpGainClip);
    }

    public void FlashStat(string statName)
    {
    	Transform stat = transform.FindChild(statName);
    	TweenAlpha flash = stat.FindChild("white").GetComponent<TweenAlpha>();
        flash.gameObject.SetActive(true);
    	flash.Reset();
        flash.Play(true);
    	// Hides the flash object again when its tween finishes, so it can be replayed.
    	flash.onFinished = delegate(UITweener tween)
    	{
    		tween.gameObject.SetActive(false);
    	};
    }

    private void PlayStatUpgrade(AbstractCharacter character, XpBasedAttribute stat, int delta)
    {
        // Requires a child whose name equals stat.name.
        Transform child = transform.FindChild(stat.name);
        child.GetComponent<StatBarAnimation>().SetNewValue(stat.name, stat.cappedXp, delta, stat.maxLevel);
    }
}
