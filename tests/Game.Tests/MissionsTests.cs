using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The missions against the stand-in server: a glove bought in the visual shop completes the mission
/// to buy one (tracked by the client), and its list item redeems the reward once.
/// </summary>
[Collection("Headless")]
public class MissionsTests : GameTest
{

	[Fact]
	public void BoughtGloveCompletesItsMissionWhoseRewardIsRedeemedOnce()
	{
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

		// The mission's item in the list: its redeem button.
		GameObject row = BootScene.Child(rows, "mission");
		MissionListItem item = row.AddComponent<MissionListItem>();
		item.btnRedeem = BootScene.Child(row, "ibtn_redeem").AddComponent<UIImageButtonEx>();
		item.btnRedeem.gameObject.AddComponent<BoxCollider>();
		UIEventListener.Get(item.btnRedeem.gameObject);
		item.txtMission = BootScene.Child(row, "txt_mission").AddComponent<UILabel>();
		item.txtDesc = BootScene.Child(row, "txt_desc").AddComponent<UILabel>();
		item.reward = BootScene.Child(row, "reward");
		BootScene.Child(item.reward, "coins").AddComponent<UILabel>();
		BootScene.Child(item.reward, "gems").AddComponent<UILabel>();
		BootScene.Child(item.reward, "img_ico_coins");
		BootScene.Child(row, "img_icon").AddComponent<UISprite>();
		item.RefreshData(mission);
		row.transform.parent = null;
		Headless.RunFrames(1);
		Assert.True(item.btnRedeem.gameObject.activeSelf);
		TestGame.Tap(item.btnRedeem.gameObject);

		Assert.True(TestGame.RunUntil(() => mission.status == MissionStatus.REDEEMED));
		Assert.Equal(Store.StartCoins - 500 + 150, PlayerData.Instance.Credits.Coins);
		Assert.Equal(Store.StartCoins - 500 + 150, player.Coins);
		Assert.Equal(1, player.Missions["M_BUY_GLOVE"]);
		Assert.False(item.btnRedeem.gameObject.activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);

		// A second redeem of the same mission is refused.
		ChallengeCommand again = new ChallengeCommand(HttpVerb.Post, "/me/missions");
		again.SetArg("mission", "M_BUY_GLOVE");
		Assert.True(TestGame.Refused(again));
		Assert.Equal(Store.StartCoins - 500 + 150, player.Coins);
	}
}
