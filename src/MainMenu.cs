using UnityEngine;

/// <summary>
/// Main page controller on the object named and tagged "MainMenu" (which also carries the
/// shortcut components of Shorcuts). The main page and the sections open as panels. At start it
/// shows the main page and runs the bonus popups (daily, friends, first install; their controllers have this object
/// as receiver), then the main-menu placement, then the queued game events.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public GameObject mainPage;
	public GameObject boxers;
	public GameObject market;
	public GameObject missions;
	public GameObject friends;
	public GameObject dailyBonus;
	public GameObject friendBonus;
	public GameObject installBonus;

	static MainMenu instance;

	public static MainMenu GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	void Start()
	{
		UIManager.ShowView(mainPage, UIManager.OpenMode.Panel);
		ShowBonus(0);
	}

	/// <summary>
	/// Shows the first bonus popup from step on that is due; after the last one, the placement,
	/// then the main page again with its events.
	/// </summary>
	void ShowBonus(int step)
	{
		RewardManager rewards = Singleton<RewardManager>.Instance;
		// Each chain is shown once per sync (the menu starts again after a fight or a minigame).
		if (step < 1 && rewards.ShowDailyChain) {
			rewards.ShowDailyChain = false;
			UIManager.ShowPopup(dailyBonus);
		} else if (step < 2 && rewards.ShowFriendsChain) {
			rewards.ShowFriendsChain = false;
			UIManager.ShowPopup(friendBonus);
		} else if (step < 3 && rewards.FbReward != null)
			UIManager.ShowPopup(installBonus);
		else if (!Placements.ShowMainMenu(GoToMainPage))
			GoToMainPage();
	}

	void DailyBonusClosed(GameObject dialog)
	{
		UIManager.ClosePopup();
		ShowBonus(1);
	}

	void FriendBonusClosed()
	{
		UIManager.ClosePopup();
		ShowBonus(2);
	}

	void InstallBonusClosed()
	{
		UIManager.ClosePopup();
		ShowBonus(3);
	}

	void GoToFriends()
	{
		UIManager.ClosePopup();
		UIManager.ShowView(friends, UIManager.OpenMode.Panel);
	}

	/// <summary>
	/// Opens the boxers; a given boxer is focused there (BoxerSelection reads "BoxerSeleFocus").
	/// </summary>
	public void GoToBoxers(Character boxer = null)
	{
		if (boxer != null)
			UIManager.Context.SetObject("BoxerSeleFocus", boxer);
		UIManager.ShowView(boxers, UIManager.OpenMode.Panel);
	}

	public void GoToMarket()
	{
		UIManager.ShowView(market, UIManager.OpenMode.Panel);
	}

	public void GoToMissions()
	{
		UIManager.ShowView(missions, UIManager.OpenMode.Panel);
	}

	/// <summary>
	/// Back on top, the queued events and hints may run.
	/// </summary>
	public void GoToMainPage()
	{
		UIManager.ShowView(mainPage, UIManager.OpenMode.Panel);
		GameEventsTrigger.TriggeredTop();
		CheckNextHint();
	}

	public void CheckNextHint()
	{
		GameEventsTrigger.CheckForEvents();
	}

	/// <summary>
	/// Sent by FeatureUnlockedDialog once closed: the next pending unlock or hint may follow.
	/// </summary>
	void OnFeatureUnlocked(GameFeature feature)
	{
		CheckNextHint();
	}
}
