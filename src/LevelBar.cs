using UnityEngine;

/// <summary>
/// Level bar that shows the character's level attribute, or resets when there is no character.
/// </summary>
public class LevelBar : XpBaseAttributeBar
{	
	void Start()
	{
	}
	
	public void RefreshData(AbstractCharacter character)
	{
		if(character != null)
		{
			XpBasedAttribute attr = character.GetLevel();
			UpdateBar(attr);
		}
		else
		{
			ResetBar();
		}
	}
}
