/*
 * Shop entry for an energy refill: it shows the icon, the level requirement, a price or a free
 * label, and the amount of energy restored, and it forwards buy clicks upward as OnBuyItem.
 * RefreshData may arrive before Start, so the started flag defers drawing until Start has wired
 * the button, and Start then refreshes. PlayBoughtAnimation runs the flash tween, which hides
 * itself when finished, and spawns a purchase effect.
 */
using UnityEngine;

public class ShopEnergyBar : MonoBehaviour {
	
	public GameObject energy;
	public GameObject animPrefab;
	
	public GameObject imgIcon;
	public GameObject price;
	public GameObject btnBuy;
	public GameObject boxerLevel;
	
	public GameObject flashSprite;
	
	bool started = false;
	
	ShopProductProxy proxy;
	
	void Start() {

		started = true;
		
		// Replaces any value set in the inspector with the child named flash.
		flashSprite = transform.FindChild("flash").gameObject;

		UIEventListener.Get (btnBuy).onClick = delegate(GameObject go) {
			// RequireReceiver makes Unity log an error if no ancestor handles OnBuyItem.
			SendMessageUpwards("OnBuyItem", this, SendMessageOptions.RequireReceiver);
			};

		Refresh ();
	}
	
	#region accessors
	
	public ShopProductProxy product {
		get {
			return proxy;
		}
	}
	
	public ShopItem item{
		get {
			// Reading this before RefreshData dereferences a null proxy.
			return proxy.Details;
		}
	}
	
	public void RefreshData(ShopProductProxy shopProduct) {
		
		proxy = shopProduct;
		if ( started ) {
			Refresh( );
		}
	}
	
	public void PlayBoughtAnimation() {
		
		if( flashSprite != null ) {
			flashSprite.SetActive(true);
			UITweener tw = flashSprite.GetComponent<UITweener>();
			tw.onFinished = OnFlashFinished;
			tw.Play(true);
			tw.Reset();
		}
		
		if( animPrefab != null ) {
			BonusAnimations.Instance.SpawnCollectBought( animPrefab, gameObject.transform.position);
		}
	}
	
	#endregion
	
	/// <summary>
	/// Local positions for the price parts: gems on the left and coins on the right when both show,
	/// or either one alone in the centre.
	/// </summary>
	static readonly Vector3 leftPrice = new Vector3(0,0,0);
	static readonly Vector3 rightPrice = new Vector3(285,0,0);
	static readonly Vector3 centerPos = new Vector3(128,0,0);
	
	private void Refresh() {
		
		if ( proxy == null ) {
			return;
		}

		ShopItem item = proxy.Details;
		
		UITools.ChangeSprite(imgIcon, item.icon, fixToParentHeight:true, setNativeSize:true);
		
		boxerLevel.SetActive(this.item.limit_level > 0);

		if(this.item.limit_level > 0) {
		    UITools.SetLabelValue(boxerLevel, "txt_boxer_level", this.item.limit_level);
		}

		

		// A free item hides the price, shows the sponsored child and forces the button enabled.
		if( !proxy.IsFree ) {
			price.SetActive(true);

			UITools.SetActive(transform, "sponsored", false);
			UITools.SetLocalizedText(btnBuy, "TXT_buy");
			FillPrice(proxy.price);
		}else{
			price.SetActive(false);
			UITools.SetLocalizedText(btnBuy, "TXT_free");
			UITools.SetActive(transform, "sponsored", true);
			btnBuy.GetComponent<UIImageButtonEx>().isEnabled = true;
		}
		
		FillEnergyRestore(energy, item);
	}
	
	private void FillEnergyRestore( GameObject energy, ShopItem shopItem ) {
		// The restore amount is the first action's first upgrade value, shown as a plain number
		// rather than a percentage.
		ItemAction energyRestore = shopItem.actions[0];
		energy.GetComponent<StatBoostIcon>().percentage = false;
		energy.GetComponent<StatBoostIcon>().SetValue( energyRestore.updgradeValues[0] );
	}
	
	private void FillPrice( VirtualCurrency.Credits itemPrice ) {
		Transform coinsPrice = price.transform.FindChild("coins");
		Transform dollarsPrice = price.transform.FindChild("dollars");
		
		price.SetActive(true);
		// Example: 100 coins and 2 gems show both labels, gems at x 0 and coins at x 285; 100
		// coins and 0 gems show coins alone at x 128; zero coins always shows the gems label, even
		// when it reads 0.
		if( itemPrice.coins > 0  && itemPrice.gems > 0) {
			coinsPrice.gameObject.SetActive(true);
			dollarsPrice.gameObject.SetActive(true);
			dollarsPrice.localPosition = leftPrice;
			coinsPrice.localPosition = rightPrice;
			UITools.SetLabelDecrement(coinsPrice, "txt_coins", itemPrice.coins);
			UITools.SetLabelDecrement(dollarsPrice, "txt_dollars", itemPrice.gems);
		}else if( itemPrice.coins > 0 ) {
			dollarsPrice.gameObject.SetActive(false);
			coinsPrice.gameObject.SetActive(true);
			coinsPrice.localPosition = centerPos;
			UITools.SetLabelDecrement(coinsPrice, "txt_coins", itemPrice.coins);
		}else{
			coinsPrice.gameObject.SetActive(false);
			dollarsPrice.gameObject.SetActive(true);
			dollarsPrice.localPosition = centerPos;
			UITools.SetLabelDecrement(dollarsPrice, "txt_dollars", itemPrice.gems);
		}
	}
	
	private void OnFlashFinished(UITweener tw) {
		tw.gameObject.SetActive(false);
	}
}
