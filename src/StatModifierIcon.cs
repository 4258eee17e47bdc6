/*
 * Shows a stat modifier as an icon and a value label, formatted as a percent when percentage is
 * set, and runs in edit mode as well. References left empty are looked up among the children at
 * Start. SetData sets the icon from the stat name and then the value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StatModifierIcon : MonoBehaviour {
	public UILabel txtValue;
	public UISprite imgIcon;
	public bool percentage;
	
	protected virtual void Start() {
		if ( !txtValue ) {
			txtValue = GetComponentInChildren<UILabel>();
		}
		if ( !imgIcon ) {			
			// Throws if there is no child named img_icon, because FindChild then returns null.
			imgIcon = transform.FindChild("img_icon").GetComponent<UISprite>();
		}
	}
	
	public virtual void SetValue( int value ) {
		if( txtValue ) {
			if( percentage ) {
				UITools.SetLabelIncrementPercent( txtValue, value );
			}else {
				UITools.SetLabelIncrement( txtValue, value );
			}
		}
	}
	
	public void SetIcon( string stat ) {
		// Maps the stat name to a sprite name through stats_icons.
		string iconName = CharacterAttributes.stats_icons[stat];
		UITools.ChangeSprite(imgIcon, iconName, changeWidgetToTextureSize:false, setNativeSize: true);
	}
	
	public void SetData( string stat, int value ) {
		SetIcon( stat );
		SetValue( value );
	}
}
