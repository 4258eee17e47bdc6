/*
 * Stat icon that also fills a sprite in proportion to its value, treating the value as a percent.
 */
using UnityEngine;

public class StatBoostIcon : StatModifierIcon {
	public UIFilledSprite fillSprite;
	public int minVisiblePixels = 10;
	public int lowPercentBound = 10;
	
	protected override void Start() {
		base.Start();
		if ( !fillSprite ) {
			fillSprite = GetComponentInChildren<UIFilledSprite>();
		}
	}
	
	public override void SetValue( int value ) {
		base.SetValue( value );
		
		// minFill is a fraction of the sprite: 10 pixels on an icon scaled 200 high gives a floor
		// of 0.05.
		float minFill = minVisiblePixels / imgIcon.transform.localScale.y;
		float fill = value * 0.01f;
		if( value < lowPercentBound ) {
			fill = Mathf.Sqrt( fill * lowPercentBound ) * 0.01f;
		}
		
		// The fill never drops below minFill or goes beyond a full sprite.
		float clampedFill = Mathf.Clamp( fill, minFill, 1f );
		fillSprite.fillAmount = clampedFill;
	}
}
