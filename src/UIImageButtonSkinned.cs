using System;

/// <summary>
/// Image button with several looks (skins), e.g. skin 0 for proceed/sell and skin 1 for redeem;
/// SetCurrentSkin swaps in that skin's images.
/// </summary>
public class UIImageButtonSkinned : UIImageButtonEx
{
	[Serializable]
	public class Skin
	{
		public string normal;
		public string pressed;
		public string disabled;
	}

	public Skin[] skins;

	public void SetCurrentSkin(int index)
	{
		if (skins != null && index < skins.Length) {
			normalSprite = skins[index].normal;
			pressedSprite = skins[index].pressed;
			disabledSprite = skins[index].disabled;
		}
		SetNormal();
	}
}
