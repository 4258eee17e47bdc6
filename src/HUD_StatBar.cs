/*
 * Shows one character stat as a filled bar and a number, looking the stat up by this GameObject's
 * name; a boosted stat's number is drawn in boostedColor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HUD_StatBar : MonoBehaviour
{
	public UIFilledSprite levelBar;
	public UILabel value;

	public Color normalColor = Color.white;
	public Color boostedColor = Color.green;

	void Start ()
	{
		// Unassigned references are found by child name, with the label child named "txt_" +
		// object name + "Value".
		if(!levelBar)
			levelBar = transform.FindChild("img_orangeBG").GetComponent<UIFilledSprite>();

		if(!value)
			value = transform.FindChild("txt_" + name + "Value").GetComponent<UILabel>();
	}

	public void RefreshData(AbstractCharacter character)
	{
		XpBasedAttribute stat = character.GetStat(name);

		levelBar.fillAmount = stat.valuePercent();

		if(stat.boost > 0)
		{
			value.color = boostedColor;
			value.text = stat.value.ToString();
		}
		else
		{
			value.color = normalColor;
			value.text = stat.value.ToString();
		}
	}
}
