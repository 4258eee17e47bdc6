/*
 * Shows ads for a set of named tags: each tag must pass its own rules before FuseSDK is asked to
 * show it, and FuseSDK event handlers track what happens next. Tapjoy is set up alongside for
 * user, level and offer-wall state. Initialize must run first because it builds the tags, fills
 * tagList and subscribes the handlers; LoadConf then fills the tag rules from a text table.
 * ShowTag records currentTag and clears the result flags, then ShowAd starts the SDK call plus a
 * watchdog coroutine. The show, close and failure handlers update isShowingAd, consume the tag and
 * raise onAdOpened/onAdClosed, after which callers read IsVideoCompleted and IsFailed.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using TapjoyUnity;
using FuseMisc;
using System;

public class AdsManager : SingletonMonobehavior<AdsManager> {

	// Tags names
	public const string TAG_BOOSTS = "b5b5240";
	public const string TAG_ENERGY = "6808473a";
	public const string TAG_FIGHTITEMS = "617c67d0";
	public const string TAG_KORECOVERY = "1bcd1fb7";
	public const string TAG_PREMATCH = "71a3fc37";
	public const string TAG_QUICKSKIP = "606106bf";
	public const string MAIN_OFFER = "b72639c";

	// Tapjoy sdk
	private TapjoyProvider tapjoy;
	private Offers offers;

	/// <summary>
	/// Set when a non-rewarded ad closes or the rewarded-completion callback fires; ShowTag and
	/// OnAdFailed reset it.
	/// </summary>
	private bool lastVideoCompleted;
	private bool lastAdFailed;
	private string currentTag;

	/// <summary>
	/// Lets Prefetch keep only one preload pending; HandleAdAvailabilityResponse or
	/// HandleSessionLoginError clears it.
	/// </summary>
	private bool cachingAd;
	/// <summary>
	/// Keeps the CheckAdShowing loop alive; the show, close and failure handlers clear it, which
	/// ends the watchdog.
	/// </summary>
	private bool checkAdShown;

	public GameObject fusePrefab;

	// Rechargable tags
	RechargableTag energyTag;
	RechargableTag boostsTag;
	RechargableTag fightItemsTag;
	RechargableTag koRecoveryTag;
	RechargableTag quickSkipTag;

	// Event based tags (once per match)
	EventBasedTag matchTag;
	
	/// <summary>
	/// True from the show callback until close or failure; ShowTag refuses new ads while it is set.
	/// </summary>
	private bool isShowingAd;


	public event Action onAdOpened;
	public event Action onAdClosed;
	
	public bool sessionStarted { get; private set; }
	
	/// <summary>
	/// Passed to every ShowAdForZoneID call to turn off the rewarded pre-roll and post-roll
	/// prompts.
	/// </summary>
	readonly Dictionary<string,string> defaultOpt = new Dictionary<string, string>{
		{FuseMisc.Constants.RewardedAdOptionKey_ShowPreRoll, false.ToString()},
		{FuseMisc.Constants.RewardedAdOptionKey_ShowPostRoll, false.ToString()}
	};

	// Tags list
	SortedList<string,AdsTag> tagList = new SortedList<string,AdsTag>(10);
	/// <summary>
	/// Must run once before any static helper, since they all read tagList or tapjoy; a second call
	/// would throw, because SortedList.Add rejects duplicate keys.
	/// </summary>
	public void Initialize() {
		// Init Fuse
		GameObject fuse = Instantiate(fusePrefab) as GameObject;
		FuseSDK fs = fuse.GetComponent<FuseSDK>();

		if(Application.platform == RuntimePlatform.Android) {
			fs.registerForPushNotifications = true;
		} else {
			fs.registerForPushNotifications = false;
		}

		// Init Tapjoy
		tapjoy = new TapjoyProvider();
		tapjoy.Initialize();

		lastVideoCompleted = false;
		isShowingAd = false;

		// configure tags
		energyTag = new RechargableTag(TAG_ENERGY, true);
		koRecoveryTag = new RechargableTag(TAG_KORECOVERY, true);
		boostsTag = new RechargableTag(TAG_BOOSTS, true);
		fightItemsTag = new RechargableTag(TAG_FIGHTITEMS, true);
		quickSkipTag = new RechargableTag(TAG_QUICKSKIP, true);

		// The only non-rewarded tag, so its completion is recorded when the ad closes.
		matchTag = new EventBasedTag(TAG_PREMATCH, false);

		// Add them to the list
		tagList.Add(energyTag.name, energyTag);
		tagList.Add(koRecoveryTag.name, koRecoveryTag);
		tagList.Add(boostsTag.name, boostsTag);
		tagList.Add(fightItemsTag.name, fightItemsTag);
		tagList.Add(matchTag.name, matchTag);
		tagList.Add(quickSkipTag.name, quickSkipTag);

		lastAdFailed = false;
		currentTag = null;

		offers = new Offers();
		InitAdsSDK();
	}

	/// <summary>
	/// Must follow Initialize, because ParseConfiguration writes into the tag objects created
	/// there.
	/// </summary>
	public void LoadConf() {
		ParseConfiguration(Singleton<GameDatabase>.Instance.LoadText("Data/AdsConfig", ".txt"));
	}

	public static Offers GetOffers() {
		return Instance.offers;
	}

	/// <summary>
	/// Rows before the "Prefight" marker are gym-power bands. Column 0 is a percentage turned into
	/// a fraction (25 becomes 0.25), followed by cap and recharge-minute pairs for energy, KO
	/// recovery, boosts, fight items and quick skip; missing cells default to 0. Bands must be in
	/// ascending threshold order because GetConf takes the first match.
	/// </summary>
	void ParseConfiguration(string data) {
		SimpleImporter importer = new SimpleImporter(data);
		// Skip header
		importer.MoveNext();

		while(importer.MoveNext()) {
			if(importer.GetString(0) == "Prefight") {
				break;
			}

			float thr = importer.GetFloat(0) / 100;

			energyTag.AddConf(thr, importer.GetInt(1, 0), importer.GetInt(2, 0));
			koRecoveryTag.AddConf(thr, importer.GetInt(3, 0), importer.GetInt(4, 0));
			boostsTag.AddConf(thr, importer.GetInt(5, 0), importer.GetInt(6, 0));
			fightItemsTag.AddConf(thr, importer.GetInt(7, 0), importer.GetInt(8, 0));
			quickSkipTag.AddConf(thr, importer.GetInt(9, 0), importer.GetInt(10, 0));
		}

		// The loop stops on the marker row, so this moves to the next row, which holds the normal
		// first-time and rate values; the row after it holds the spender values.
		importer.MoveNext();
		matchTag.firstTime = importer.GetInt(1, 0);
		matchTag.rate = importer.GetInt(2, 0);
		importer.MoveNext();
		matchTag.spenderFirstTime = importer.GetInt(1, 0);
		matchTag.spenderRate = importer.GetInt(2, 0);

		// Runs last so Init sees the values just read.
		matchTag.Init(Singleton<PlayerData>.Instance.Player.segments);
	}

	// Call from Tapjoy activity
	public static void OnApplicationPause(bool paused) {
		AdsManager am = Instance;
		if(am == null) {
			return;
		}

		if(am.tapjoy != null) {
			am.tapjoy.OnApplicationPause(paused);
		}
	}
	
	/// <summary>
	/// Preloads the main offer zone only when offers reports the player eligible.
	/// </summary>
	public static void PrecacheOffers() {
		if(Instance.offers != null && Instance.offers.CheckEligibleForOffers(true))
			FuseSDK.PreloadAdForZoneID(AdsManager.MAIN_OFFER);
	}

	// Precache the ad tagged "tag" if it isn't already cached
	public static void Prefetch(string tag) {
		// Only one preload at a time. GetTag then requires that the tag is registered.
		if(Instance == null || Instance.cachingAd) {
			return;
		}

		if(!FuseSDK.IsAdAvailableForZoneID (tag)) {
			AdsTag t = GetTag(tag);

			// Set before the preload request and cleared by the SDK availability or login-error
			// callbacks.
			Instance.cachingAd = true;
			if(t.rewarded) {			
				Debug.Log("Precaching rewarded vide: " + t.name);				
			} else {			
				Debug.Log("Precaching tag: " + t.name);								
			}

			FuseSDK.PreloadAdForZoneID (t.name);
		}
	}
	
	public static void PrecacheRewardedVideo(string tag){
		FuseSDK.PreloadAdForZoneID (tag);
	}

	/// <summary>
	/// Preloads the pre-match ad once one event or fewer remains before it may be shown.
	/// </summary>
	public static void PrefetchNextMatchIfNeeded() {
		AdsTag t = GetTag(TAG_PREMATCH);
		if(t.shouldShownNextTime()) {
			Prefetch(TAG_PREMATCH);
		}
	}

	void InitAdsSDK() {
		FuseSDK.SessionStartReceived += HandleSessionStartReceived;
		FuseSDK.SessionLoginError += HandleSessionLoginError;
		FuseSDK.AdAvailabilityResponse += HandleAdAvailabilityResponse;
		FuseSDK.AdWillClose += OnAdClosed;
		FuseSDK.AdDidShow += OnAdShow;
		FuseSDK.AdFailedToDisplay += OnAdFailed;
		FuseSDK.RewardedAdCompletedWithObject += HandleRewardedAdCompletedWithObject;
	}
	
	/// <summary>
	/// Gym power is scaled by 100 and floored, e.g. 0.456 becomes level 45.
	/// </summary>
	public static void RegisterUser() {
		PlayerData pi = Singleton<PlayerData>.Instance;

		if(pi != null) {
			TapjoyUnity.Tapjoy.SetUserID(pi.Player.userID.ToString());
			TapjoyUnity.Tapjoy.SetUserCohortVariable(1, PlatformUtils.CurrentPlatformName());
			FuseSDK.RegisterLevel(Mathf.FloorToInt (pi.gymPower.current * 100));
		}
	}
	
	public static void RegisterCurrency(VirtualCredits credits) {
		// Slot 0 holds coins and slot 1 holds gems.
		FuseSDK.RegisterCurrency(0, credits.Coins);
		FuseSDK.RegisterCurrency(1, credits.Gems);
	}
	
	public static void RegisterLevel(float level) {
		TapjoyUnity.Tapjoy.SetUserLevel(Mathf.FloorToInt (level*100));
		FuseSDK.RegisterLevel(Mathf.FloorToInt (level * 100));
	}

	/// <summary>
	/// Order matters here: the busy check comes before canShow, and the result flags are reset only
	/// when a show is actually attempted.
	/// </summary>
	public static bool ShowTag(string tag, string extraArgs = null) {
		AdsTag t = GetTag(tag);
		if( t == null) {
			return false;
		}

		// A request made while another ad is on screen still consumes the tag, so it counts
		// against the cap or restarts the event countdown.
		if(Instance.isShowingAd) {
			DbgUtil.Error("tag {0} already in progress. Consuming", tag);
			t.consume();
			return false;
		}

		if(!t.canShow()) {
			return false;
		}

		Instance.currentTag = tag;
		Instance.lastAdFailed = false;
		Instance.lastVideoCompleted = false;
		return ShowAd(t, extraArgs);
	}

	public static bool AdAvailable(string tag) {
		// In the editor every tag is reported available.
		if(Application.isEditor)
			return true;
		
		return FuseSDK.IsAdAvailableForZoneID(tag);
	}

	/// <summary>
	/// For a RechargableTag, canShow can reset its count as a side effect, so this query can change
	/// tag state.
	/// </summary>
	public static bool CanShowTag(string tag) {
		AdsTag t = GetTag(tag);
		return t.canShow() && AdAvailable(tag);
	}

	public static bool TagIsReady(string tag) {
		AdsTag t = GetTag(tag);
		return t.canShow();
	}

	/// <summary>
	/// Counts one event down on the pre-match tag.
	/// </summary>
	public static void SignalEvent(string tag) {
		AdsTag t = GetTag(TAG_PREMATCH);
		t.onEvent();
	}

	public static bool IsVideoCompleted() {
		if(Application.isEditor) {
			return true;
		}

		return Instance.lastVideoCompleted;
	}

	public static bool IsFailed() {
		return Instance.lastAdFailed;
	}

	public static bool CanShowOfferWall() {
		return Application.isEditor || Instance.tapjoy.isConnected;
	}
	
	public static TapjoyProvider Tapjoy {
		get { return Instance.tapjoy; }
	}

	/// <summary>
	/// In the editor no SDK call is made; EditorAds reports a failure one frame later. Otherwise an
	/// ad is shown only when the SDK already has one cached. Rewarded ads first set the reward user
	/// ID to the player ID, or to "id::data" when customData is given, e.g. "123::pack".
	/// </summary>
	static bool ShowAd(AdsTag adsTag, string customData = null) {
		if(Application.isEditor) {
			Instance.StartCoroutine(EditorAds());
			return true;
		}

		if(!adsTag.rewarded) {
			if(FuseSDK.IsAdAvailableForZoneID(adsTag.name)){
				FuseSDK.ShowAdForZoneID(adsTag.name, Instance.defaultOpt);
				Instance.StartCoroutine("CheckAdShowing");
				return true;
			}
			return false;			
		} else {
			if(FuseSDK.IsAdAvailableForZoneID(adsTag.name)){
				if(customData == null) {
					FuseSDK.SetRewardedVideoUserID(Singleton<PlayerData>.Instance.Player.userID.ToString());
				} else {
					FuseSDK.SetRewardedVideoUserID(string.Format("{0}::{1}", Singleton<PlayerData>.Instance.Player.userID, customData));
				}
				FuseSDK.ShowAdForZoneID(adsTag.name, Instance.defaultOpt);
				Instance.StartCoroutine("CheckAdShowing");
				return true;
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// Acts as a watchdog. If no callback clears checkAdShown within 10 seconds of frame time, it
	/// calls OnAdFailed, which clears the flag and ends the loop on the next pass.
	/// </summary>
	System.Collections.IEnumerator CheckAdShowing() {
		float timer = 10.0f;
		checkAdShown = true;
		while(checkAdShown) {
			timer -= Time.deltaTime;
			if(timer <= 0.0f) {
				DbgUtil.Error("UNABLE TO SHOW TAG {0}", currentTag);
				OnAdFailed();
			}
			yield return null;
		}
	}

	static System.Collections.IEnumerator EditorAds() {
		yield return null;
		Instance.OnAdFailed();
	}

	/// <summary>
	/// Indexes tagList directly, so an unknown name throws KeyNotFoundException instead of
	/// returning null.
	/// </summary>
	static AdsTag GetTag(string tag) {
		AdsManager adm = Instance;

		return adm.tagList[tag];
	}
	
	void PauseAudio(bool pause) {
	
		// Writes AudioListener.pause only when the value actually changes.
		if(pause != AudioListener.pause) {
			AudioListener.pause = pause;
		}
	}
	
	void OnAdShow(int networkId, int mediaType) {
		PauseAudio(true);
		Instance.isShowingAd = true;
		Instance.checkAdShown = false;

		// onAdOpened fires only for ads started through ShowTag, since only those set currentTag.
		if(currentTag != null && onAdOpened != null) {
			onAdOpened();
		}
	}
	
	/// <summary>
	/// The tag is consumed here, on close, rather than when the show is requested. The flags are
	/// set before onAdClosed fires, so listeners can read IsVideoCompleted and IsFailed.
	/// </summary>
	void OnAdClosed() {
		PauseAudio(false);
		Instance.isShowingAd = false;
		Instance.checkAdShown = false;

		if(currentTag != null) {
			AdsTag t = GetTag(currentTag);
			t.consume();
			
			// Closing a non-rewarded ad counts as completion; rewarded ads rely on the reward callback.
			if(!t.rewarded) {
				lastVideoCompleted = true;
			}
			lastAdFailed = false;

			if(onAdClosed != null) {
				onAdClosed();
			}

			currentTag = null;
		}
	}

	/// <summary>
	/// Does not consume the tag, so a failed show does not count against the cap. Listeners still
	/// receive onAdClosed and tell the outcome apart with IsFailed.
	/// </summary>
	void OnAdFailed() {
		Instance.isShowingAd = false;
		Instance.checkAdShown = false;

		if(currentTag != null) {
			lastVideoCompleted = false;
			lastAdFailed = true;

			if(onAdClosed != null) {
				onAdClosed();
			}
			
			currentTag = null;
		}
	}

	/// <summary>
	/// OnAdClosed never sets this flag for rewarded tags, so their success depends on this
	/// callback.
	/// </summary>
	void HandleRewardedAdCompletedWithObject (RewardedInfo rewardedInfo)
	{
		lastVideoCompleted = true;
	}

	void HandleAdAvailabilityResponse(bool adAvailable, FuseError error)
	{
		if ( error != FuseError.error_NONE )
		{

		}
		// Any availability response ends the pending preload, whether or not an ad arrived.
		cachingAd = false;
	}

	void HandleSessionLoginError(FuseError error)
	{
		Debug.Log("Unable to start session. Error: " + error.ToString());
		cachingAd = false;
	}
	
	/// <summary>
	/// RegisterIAPForAds and RegisterPurchasedProduct do nothing until sessionStarted is set here.
	/// </summary>
	void HandleSessionStartReceived() 	{
		Debug.Log ("FuseSDK session started");
		AdsManager.Instance.sessionStarted = true;
		
		if(Singleton<InAppPurchase>.Instance != null) {
			AdsManager.RegisterIAPForAds(Singleton<InAppPurchase>.Instance.Inventory);
		}
	}

	/// <summary>
	/// Runs only on iOS and only after the FuseSDK session has started; HandleSessionStartReceived
	/// calls it again once that happens.
	/// </summary>
	public static void RegisterIAPForAds(OnePF.Inventory inventory) {
		// iOS must register the IAP themselves
		if(Application.platform != RuntimePlatform.IPhonePlayer) {
			return;
		}
		if(Instance.sessionStarted && inventory != null) {
			List<OnePF.SkuDetails> purchases = inventory.GetAllAvailableSkus();
			if(purchases != null && purchases.Count > 0) {
				List<Product> listOfProducts = new List<Product>( purchases.Count );
				//loop with each purchase and register them
                foreach (OnePF.SkuDetails purchase in inventory.GetAllAvailableSkus()) 
				{	
					
					Product product = new Product();
					// PriceValue is divided by 100, e.g. 199 becomes 1.99.
					product.Price = ((float)purchase.PriceValue) * .01f;
					product.PriceLocale = purchase.Price;
					product.ProductId = purchase.ProductId;
					listOfProducts.Add( product );
				}
				
                FuseSDK.RegisterIOSInAppPurchaseList(listOfProducts.ToArray());
			}
		}
	}

	/// <summary>
	/// iOS sends the receipt as UTF-8 bytes, while Android sends the token and the price scaled by
	/// 0.01.
	/// </summary>
	public static void RegisterPurchasedProduct(OnePF.Purchase purchase) {
		if(Instance.sessionStarted) {
			var skuDetails = Singleton<InAppPurchase>.Instance.Inventory.GetSkuDetails(purchase.Sku);
			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				FuseSDK.RegisterIOSInAppPurchase(skuDetails.ProductId, purchase.OrderId, System.Text.Encoding.UTF8.GetBytes(purchase.Receipt), IAPState.PURCHASED);
			} else if(Application.platform == RuntimePlatform.Android) {
                FuseSDK.RegisterAndroidInAppPurchase(IAPState.PURCHASED, purchase.Token, skuDetails.ProductId, purchase.OrderId, purchase.PurchaseTime, purchase.DeveloperPayload, (double)(((float)skuDetails.PriceValue) * .01f), skuDetails.CurrencyCode);
			}
		}
	}
}

/// <summary>
/// canShow gates ShowTag, consume runs when an ad closes or a request is refused because another ad
/// is busy, onEvent counts game events, and shouldShownNextTime drives prefetching.
/// </summary>
abstract class AdsTag {
	public string name { get; protected set; }
	public bool rewarded { get; set; }
	
	// Internal availability flag
	public bool available { get; set; }

	public abstract bool canShow();
	public abstract void consume();
	public abstract void onEvent();
	public abstract bool shouldShownNextTime();
}

class RechargableTag : AdsTag {
	private class Conf {
		public float thr;
		public int cap;
		public int rate;
		public Conf(float t, int c, int r) {
			thr = t;
			cap = c;
			rate = r;
		}
	}

	List<Conf> levelConf;
	int count;
	/// <summary>
	/// Set only when count reaches the cap; until then it keeps DateTime's default minimum value.
	/// </summary>
	DateTime refreshTime;

	public RechargableTag(string _name, bool isRewarded) {
		name = _name;
		levelConf = new List<Conf>(10);
		count = 0;
		rewarded = isRewarded;
		available = false;
	}

	/// <summary>
	/// Returns the first band whose threshold is at least gp, otherwise the last one. With
	/// thresholds 0.25, 0.5 and 1.0, gp 0.3 picks 0.5 and gp 1.2 picks 1.0. With no bands loaded it
	/// throws.
	/// </summary>
	Conf GetConf(float gp) {
		for(int i = 0; i < levelConf.Count; ++i) {
			if(gp <= levelConf[i].thr) {
				return levelConf[i];
			}
		}
		return levelConf[levelConf.Count - 1];
	}

	/// <summary>
	/// The count is reset lazily. With cap 3 and rate 60, the third consume sets refreshTime to now
	/// plus 60 minutes, and the first canShow after that time clears the count.
	/// </summary>
	public override bool canShow() {
		Conf c = GetConf(Singleton<PlayerData>.Instance.gymPower.current);
		// Cap reached and recharge time passed
		if(count >= c.cap && refreshTime <= ChallengeClient.Now) {
			count = 0;
		}
	
		return count < c.cap;
	}

	public override bool shouldShownNextTime() {
		Conf c = GetConf(Singleton<PlayerData>.Instance.gymPower.current);
		// Compares against the current band's cap without applying the recharge reset.
		return count <= c.cap;
	}

	/// <summary>
	/// The band is looked up again from the current gym power, so a band change can move the cap
	/// partway through a count.
	/// </summary>
	public override void consume() {
		Conf c = GetConf(Singleton<PlayerData>.Instance.gymPower.current);
		if(count < c.cap) {
			count ++;
			if(count == c.cap) {
				refreshTime = ChallengeClient.Now.AddMinutes(c.rate);
			}
		}
	}
	
	// Configuration methods
	public void AddConf(float thr, int cap, int rate) {
		levelConf.Add(new Conf(thr, cap, rate));
	}

	public override void onEvent() {}
}

/// <summary>
/// numEvents counts down through onEvent. An ad is allowed at zero, and consume reloads the
/// countdown.
/// </summary>
class EventBasedTag : AdsTag {
	public int spenderFirstTime;
	public int spenderRate;

	public int firstTime;
	public int rate;

	public int numEvents;

	private bool useNormalRate;

	public EventBasedTag(string _name, bool isRewarded) {
		name = _name;
		numEvents = 0;
		rewarded = isRewarded;
		useNormalRate = true;
		available = false;
	}

	public override void onEvent() {
		if(numEvents > 0) {
			--numEvents;
		}
	}

	public void Configure(HashSet<string> segments) {
		// A null segment set, or one without "spender", selects the normal values.
		if(segments == null || !segments.Contains("spender")) {
			useNormalRate = true;
		} else {
			useNormalRate = false;
		}
	}

	/// <summary>
	/// Must run after the four config fields are set. For example, firstTime 3 requires three
	/// events before the first ad.
	/// </summary>
	public void Init(HashSet<string> segments) {
		Configure(segments);

		if(useNormalRate) {
			numEvents = firstTime;
		} else {
			numEvents = spenderFirstTime;
		}
	}
	
	public override bool canShow() {
		return numEvents == 0;
	}

	public override bool shouldShownNextTime() {
		// True with one event left, so the pre-match ad is prefetched one event early.
		return numEvents <= 1;
	}

	/// <summary>
	/// With rate 2, two more events must pass before the next ad.
	/// </summary>
	public override void consume() {
		if(useNormalRate) {
			numEvents = rate;
		} else {
			numEvents = spenderRate;
		}
	}
}
