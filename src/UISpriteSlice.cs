/// <summary>
/// A filled sprite that draws only the slice from fillStart to fillAmount; bars use it to flash
/// the span just lost or regained.
/// </summary>
public class UISpriteSlice : UIFilledSprite {

	public float fillStart;
}
