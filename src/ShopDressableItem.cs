/*
 * Shop entry for wearable items: it draws the icon, the level requirement, the stat panel, and
 * either the price and buy button or a purchased marker, then caps the icon's height.
 */
using UnityEngine;

public class ShopDressableItem : ShopBaseItem {
	
	public GameObject stats;
	
	public int iconMaxHeight;
	public GameObject purchased;
	
	private void RescaleIcon() {
		Vector3 localScale = imgIcon.transform.localScale;
		// Keeps the aspect ratio: a scale of 200 by 500 with a limit of 340 becomes 136 by 340.
		if (localScale.y > iconMaxHeight) {
			float ratio = localScale.x/localScale.y;
			localScale.y = iconMaxHeight;
			localScale.x = ratio * iconMaxHeight;
			imgIcon.transform.localScale = localScale;
		}
	}
	
    public override void Refresh() {
		
		// Draws everything here without calling base.Refresh; nothing is shown until a proxy is
		// set.
		if ( proxy == null ) {
			return;
		}
		
		ShopItem shopItem = proxy.Details;
		
		UITools.ChangeSprite(imgIcon, shopItem.icon, fixToParentHeight:true, setNativeSize:true);
		
		if( boxerLevel != null ) {
			boxerLevel.SetActive(item.limit_level > 0);
			
			if(item.limit_level > 0) {
			    UITools.SetLabelValue(boxerLevel, "txt_boxer_level", item.limit_level);
			}
		}
		
		
		FillUpgradableActions (stats, item.actions, 0);
		
		if( !proxy.Bought ) {
			
			price.SetActive(true);
			btnBuy.SetActive(true);
			purchased.SetActive(false);

			FillPrice(proxy.price);
			UITools.SetLocalizedText(btnBuy, "TXT_buy");
		}else{
			purchased.SetActive(true);
			btnBuy.SetActive(false);
			price.SetActive(false);
		}
		
		RescaleIcon();
    }
}
