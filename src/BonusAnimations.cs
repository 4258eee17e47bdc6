/*
 * Spawns short reward effects on a UI panel: text labels that grow and fade where they appear, and
 * icons that bounce and then fly to a coins, gems or stat icon, running a BonusAction when they
 * land. Each effect object comes from a pool keyed by prefab name. AllocObject reuses or
 * instantiates an object, createBonusObject places it under the panel, and the sequence's
 * OnComplete deactivates it and returns it to the pool. The pool is built in Start, so spawning
 * earlier fails. Instance is set in Awake and cleared in OnDestroy, which also kills every DOTween
 * tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core.Easing;

public class BonusAnimations : MonoBehaviour {
	
	public GameObject bonusPrefab;
	public GameObject cashPanel;
	public Transform statsBar;
	public UIPanel panel;

	public float animDuration = 1.0f;
	public float bounceOffset = 30f;
	public float bouncePeriod = 0.25f;
	public int numBounce = 2;

	private static BonusAnimations _instance;
	public static BonusAnimations Instance { get { return _instance; } }

	/// <summary>
	/// Keys are prefab names. Spawned objects are renamed to their prefab's name, dropping Unity's
	/// clone suffix, so completion callbacks find their list through go.name. That list always
	/// exists by then, because AllocObject creates it on first use.
	/// </summary>
	private Dictionary<string, List<GameObject>> objectsPool;
	
	void Awake(){
		_instance = this;
	}

	/// <summary>
	/// Counts every playing DOTween tween in the game, not only the ones started here.
	/// </summary>
	public bool HasActiveAnimations {
		get { return DOTween.TotalPlayingTweens() > 0; }
	}
	
	// Use this for initialization
	void Start () {
		DOTween.Init(true, true)
			   .SetCapacity(100, 30);
		objectsPool = new Dictionary<string, List<GameObject>> ();
	}
	
	void OnDestroy(){
		DOTween.KillAll (false);
		_instance = null;
	}

	GameObject AllocObject(GameObject prefab){
		List<GameObject> objType = null;
		if(!objectsPool.TryGetValue(prefab.name, out objType)){
			objType = new List<GameObject>(5);
			objectsPool.Add(prefab.name, objType);
		}
		if(objType.Count == 0){
			return Instantiate(prefab) as GameObject;
		}else{
			GameObject obj = objType[objType.Count-1];
			objType.RemoveAt(objType.Count-1);
			return obj;
		}
	}

	GameObject createBonusObject(GameObject prefab, Vector3 startPos){

		GameObject bonusInstance = AllocObject(prefab);
		
		Vector3 localStart = panel.transform.InverseTransformPoint(startPos);
		localStart.z = 0;

		bonusInstance.SetActive (true);
		bonusInstance.name = prefab.name;
		// Setting parent keeps the world position and scale, so local scale and position are set
		// only after reparenting.
		bonusInstance.transform.parent = panel.transform;
		bonusInstance.transform.localScale = Vector3.one;
		bonusInstance.transform.localPosition = localStart;

		return bonusInstance;
	}


	public void SpawnCollectBought(GameObject prefab, Vector3 worldPosition) {
		SpawnTextAnim("+1", prefab, worldPosition, Color.red, Color.white);
	}

	public void SpawnPositionChanged(int deltaPos, GameObject prefab, Vector3 worldPosition) {
		if(deltaPos > 0) {
			// Argument {1} is the count and {0} the word, which is plural only when the magnitude
			// exceeds one: a delta of 3 gives "+3" and the plural word, and -1 gives "-1" and the
			// singular.
			SpawnTextAnim(string.Format("+{1} {0}", deltaPos > 1 ? TextManager.GetText("TXT_positions") : TextManager.GetText("TXT_position"), deltaPos), prefab, worldPosition, Color.green, Color.white);
		} else {
			SpawnTextAnim(string.Format("-{1} {0}", deltaPos < -1 ? TextManager.GetText("TXT_positions") : TextManager.GetText("TXT_position"), Mathf.Abs(deltaPos)), prefab, worldPosition, Color.red, Color.white);
		}
	}
	
	/// <summary>
	/// Scales the label from 1 to 2.5 over 1 s. The colour tween starts at 0.5 s and blends to
	/// endColor, with its alpha forced to 0, over the last 0.5 s, so the fade and the growth end
	/// together; the label is reset on its next spawn.
	/// </summary>
	UILabel SpawnTextAnim(string text, GameObject prefab, Vector3 worldPosition, Color startColor, Color endColor){
		GameObject go = createBonusObject(prefab, worldPosition);

		UILabel label = go.GetComponentInChildren<UILabel>();
		label.color = startColor;
		label.alpha = 1;
		label.text = text;

		endColor.a = 0;
		go.transform.localScale = Vector3.one;
		Sequence seq = DOTween.Sequence();
		Tweener scaleTween = go.transform.DOScale(new Vector3(2.5f, 2.5f, 1.0f), 1.0f).SetEase(Ease.Linear);
		Tweener alphaTween = DOTween.To(() => label.color, x => label.color = x, endColor, 0.5f)
													   .SetEase(Ease.Linear);
		
		seq.Append(scaleTween);
		seq.Insert(0.5f, alphaTween);
		seq.OnComplete(() =>{
			go.SetActive (false);
			objectsPool[go.name].Add (go);
		});
		seq.Play();
		
		return label;
	}
	
	public Sequence SpawnCoinsBonus(int gain, Vector3 startPos, bool play = true){
		Transform target = cashPanel.transform.FindChild("coins/img_ico_coins");
		
		return SpawnBonus("ico_coins", false, startPos, target.position,
		                  BonusAction.CreateCreditsGainAction(gain, VirtualCurrency.Type.Coins, cashPanel), play);
	}
		
	public Sequence SpawnGemsBonus(int gain, Vector3 startPos, bool play = true){
		Transform target = cashPanel.transform.FindChild("dollars/img_ico_dollars");
		
		return SpawnBonus("ico_dollars", false, startPos, target.position,
		                  BonusAction.CreateCreditsGainAction(gain, VirtualCurrency.Type.Gems, cashPanel), play);
	}

	public Sequence SpawnStatsBonus(string stat, int statGain, Vector3 startPos, bool play = true){
		Transform target = statsBar.FindChild(stat);
		Transform targetItem = target.FindChild("img_ico_" + stat);

		string spriteName = CharacterAttributes.stats_icons[stat];

		return SpawnBonus(spriteName, true, startPos, targetItem.position,
		                  BonusAction.CreateStatGainAction(statGain, stat, statsBar.gameObject) , play);
	}
	
	/// <summary>
	/// All three spawners share this method. The returned sequence already has its OnComplete set;
	/// with play false, only the explicit Play call is skipped.
	/// </summary>
	public Sequence SpawnBonus(string imageName, bool showBackground, Vector3 startPosition, Vector3 targetPos, BonusAction bonusAction, bool play){

		GameObject bonusInstance = createBonusObject(bonusPrefab, startPosition);
        bonusInstance.transform.FindChild("bg").gameObject.SetActive(showBackground);
		UISprite imgIcon = bonusInstance.transform.FindChild("img").GetComponent<UISprite>();
		imgIcon.spriteName = imageName;
		imgIcon.MakePixelPerfect();

		Sequence seq = MakeSequence(targetPos, bonusInstance);
        seq.OnComplete(() =>
        {
            bonusInstance.GetComponentInChildren<ParticleSystem>().Stop(true);
            bonusInstance.SetActive(false);
            objectsPool[bonusInstance.name].Add(bonusInstance);
            // The action runs after the object is back in the pool, so a handler that spawns
            // another bonus can reuse it at once.
            bonusAction.Execute();
        });

		// A pooled instance keeps particles from its previous flight, so they are cleared before
		// restarting.
		bonusInstance.GetComponentInChildren<ParticleSystem>().Clear(true);
		bonusInstance.GetComponentInChildren<ParticleSystem>().Play(true);

		if(play){
			seq.Play();
		}
		
		return seq;
	}

	/// <summary>
	/// The target is converted to panel space once, when the sequence is built, because the travel
	/// tween moves localPosition; a target that moves later is not followed.
	/// </summary>
	private Sequence MakeSequence (Vector3 targetPos, GameObject go) {
		Vector3 targetLocal = panel.transform.InverseTransformPoint(targetPos);
		
		Sequence seq = DOTween.Sequence();
		
		Tweener bounceTween = go.transform.DOLocalMoveY(bounceOffset, bouncePeriod).SetRelative(true);
		bounceTween.SetEase(Ease.Linear);
		// These are relative yoyo loops: with 2 loops the icon rises 30 units in 0.25 s and falls
		// back in 0.25 s, ending where it started, and an odd count ends it raised. It then
		// travels for animDuration, making 1.5 s in all by default.
		bounceTween.SetLoops(numBounce, LoopType.Yoyo);

		seq.Append(bounceTween);
		
		Tweener travelTween = go.transform.DOLocalMove(targetLocal, animDuration);
		travelTween.SetEase(Ease.Linear);
		
		seq.Append(travelTween);
		
		seq.timeScale = 1f;
		
		return seq;
	}
	

	
	/// <summary>
	/// Execute sends actionName to actionTarget with the action itself as argument, so the handler
	/// reads actionGain and actionParam. With no target nothing happens, and a target without that
	/// method gets Unity's missing-receiver error.
	/// </summary>
	public class BonusAction {
		private const string CoinGainAction = "OnCoinsGainAction";
		private const string GemsGainAction = "OnGemsGainAction";
		private const string StatGainAction = "OnStatGainAction";

		public GameObject actionTarget;
		public string actionName;
		public string actionParam;
		public int actionGain;
		
		public BonusAction(){
			actionName = null;
			actionTarget = null;
			actionParam = null;
			actionGain = 0;
		}
		
		public BonusAction(string actName, string actParam, int actValue, GameObject target){
			actionName = actName;
			actionTarget = target;
			actionParam = actParam;
			actionGain = actValue;
		}
		
		public virtual void Execute(){
			if(actionTarget != null){
				actionTarget.SendMessage(actionName, this);
			}
		}
		//-------- STATIC HELPERS ----------
		public static BonusAction CreateCreditsGainAction(int gain, VirtualCurrency.Type type, GameObject target){
			BonusAction bonus = new BonusAction();
			bonus.actionTarget = target;
			bonus.actionGain = gain;
			// Any currency type other than Coins is treated as gems.
			if(type == VirtualCurrency.Type.Coins){
				bonus.actionParam = "coins";
				bonus.actionName = CoinGainAction;
			}else{
				bonus.actionParam = "gems";
				bonus.actionName = GemsGainAction;
			}
			return bonus;
		}
		public static BonusAction CreateStatGainAction(int gain, string statName, GameObject target){
			BonusAction bonus = new BonusAction(StatGainAction, statName, gain, target);
			return bonus;
		}
	}
}
