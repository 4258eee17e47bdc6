/*
 * Colors a row's background sprite with a highlight color for the player's own row, or with one of
 * two alternating colors.
 */
using UnityEngine;

public class AlternateRow : MonoBehaviour 
{
	public Color altColor;
	public Color normalColor;
	public Color meColor;

	public UISprite	bg;

	public void SetMe()
	{
		bg.color = meColor;
	}

	public void SetAlt( bool useAlt )
	{
		if( useAlt )
		{
			bg.color = altColor;
		}
		else
		{
			bg.color = normalColor;
		}
	}
}
