/*
 * Stat bar that picks its character attribute by its own GameObject name, finds its child widgets
 * by name when they are not assigned, and fills or resets itself through the base class helpers.
 */
using UnityEngine;

public class CharacterStat : XpBaseAttributeBar
{
	void Start ()
	{
		// The child names are built from the object's name, so renaming the object changes which
		// children these lookups find.
		if (!xpFill) xpFill = transform.FindChild("pgsb_" + name ).GetComponentInChildren<UIFilledSprite>();
		if (!levelBar ) levelBar = transform.FindChild("img_orangeBG").GetComponent<UIFilledSprite>();
		if (!value) value = transform.FindChild("txt_" + name + "Value").GetComponent<UILabel>();
	}

	public void SetLocked(bool locked)
	{
		UITools.SetActive(transform, "slc_locked", locked);
	}

	public void RefreshData(AbstractCharacter character) 
	{
		XpBasedAttribute attribute = null;
		if(character != null)
		{
			attribute = character.GetStat(name);
			UpdateBar(attribute);
		}
		else
		{
			ResetBar();
		}
	}
}
