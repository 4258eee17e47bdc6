using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The missions against the stand-in server: a glove bought in the visual shop completes the mission
/// to buy one (tracked by the client), counted by the missions tab's badge, and its row in the missions
/// screen redeems the reward once.
/// </summary>
[Collection("Headless")]
public class MissionsTests : GameTest
{

	[Fact]
	public void BoughtGloveCompletesItsMissionWhoseRewardIsRedeemedOnce()
	{
		TestGame.BootPlayer(dataPath).Tutorial = 15;
		Player player = TestGame.BootPlayer(dataPath);
		int errors = Debug.ErrorCount;
		Mission mission = MissionManager.Instance.Missions["M_BUY_GLOVE"];
		Assert.Equal(MissionStatus.RUNNING, mission.status);

		// The visual shop's glove tab, and the buy button of its glove.
		UIManager.Context.SetString("Shop/WeightCategory", "LIGHT");
		UIManager.Context.SetString("Shop/Category", "ICV_GLOVE");
		GameObject screen = new GameObject("VisualShop");
		screen.SetActive(false);
		VisualShop shop = screen.AddComponent<VisualShop>();
		shop.listView = BootScene.Child(screen, "list");
		BootScene.Child(shop.listView, "items").AddComponent<UIArrayListWrapped>();
		shop.tabs = BootScene.Child(screen, "tabs").AddComponent<TabBar>();
		BootScene.Child(BootScene.Child(screen, "ANCHOR_RIGHT"), "txt_pageTitle").AddComponent<UILabel>();
		screen.SetActive(true);
		Headless.RunFrames(2);
		GameObject rows = new GameObject("rows");
		rows.SetActive(false);
		ShopBaseItem glove = BootScene.Child(rows, "row").AddComponent<ShopBaseItem>();
		glove.RefreshData(GameDatabase.Instance.ShopDB.GetProductById("LIGHT_V_GLOVE001"));
		shop.SendMessage("OnShopBtnPressed", BootScene.Child(glove.gameObject, "ibtn_buy"));

		Assert.True(TestGame.RunUntil(() => mission.status == MissionStatus.COMPLETED));
		Assert.Equal(0, player.Inventory["LIGHT_V_GLOVE001"]);
		Assert.Equal(Store.StartCoins - 500, player.Coins);
		Assert.Equal(1, MissionManager.Instance.GetNumMissionToRedeem());

		// The missions tab: its badge counts the mission, whose row redeems it.
		GameObject badge = GameObject.Find("UIRoot/MenuBar/tab_missions/badge");
		Assert.False(badge.GetComponentInChildren<UISprite>().enabled);
		TestGame.Click(GameObject.Find("UIRoot/MenuBar/tab_missions"), 2);
		Assert.Equal("Missions", UIManager.Instance.CurrentPanel);
		Assert.True(badge.GetComponentInChildren<UISprite>().enabled);
		Assert.Equal("1", badge.GetComponentInChildren<UILabel>().text);
		MissionListItem item = MainMenu.GetInstance().missions.GetComponentsInChildren<MissionListItem>().Single(i => i.mission == mission);
		TestGame.Tap(item.btnRedeem.gameObject);

		Assert.True(TestGame.RunUntil(() => mission.status == MissionStatus.REDEEMED));
		Assert.Equal(1, player.Missions["M_BUY_GLOVE"]);
		Assert.Equal(Store.StartCoins - 500 + 150, PlayerData.Instance.Credits.Coins);
		Assert.Equal(Store.StartCoins - 500 + 150, player.Coins);
		Assert.DoesNotContain(MainMenu.GetInstance().missions.GetComponentsInChildren<MissionListItem>(), i => i.mission == mission);
		// Closed back to the main page: the badge is gone.
		TestGame.Click(MainMenu.GetInstance().missions.transform.Find("ibtn_close").gameObject, 2);
		Assert.True(BootScene.FirstScreenShown);
		Assert.False(badge.GetComponentInChildren<UISprite>().enabled);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}
}
