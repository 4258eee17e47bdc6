using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The bonus rewards against the stand-in server: the day's bonus that the menu shows after the boot,
/// redeemed from its popup (then the friends' chain shows, closed back to the main page; neither shows
/// again when the menu starts anew), an invited player's install bonus and the ads rewards the server
/// keeps, redeemed from their popup.
/// </summary>
[Collection("Headless")]
public class RewardsTests : GameTest
{

	[Fact]
	public void DailyBonusShownAtStartIsRedeemedOnce()
	{
		int errors = Debug.ErrorCount;
		Player player = TestGame.BootPlayer(dataPath);
		GameObject popup = MainMenu.GetInstance().dailyBonus;
		Assert.True(popup.activeSelf);
		DailyBonusItem today = popup.GetComponentsInChildren<DailyBonusItem>().Single(i => i.reward != null);
		Assert.Equal(0, today.ChainIndex);

		GameObject redeem = today.GetComponentInChildren<UIImageButtonEx>().gameObject;
		TestGame.Tap(redeem);
		// Redeemed, the popup gives way to the friends' chain.
		Assert.True(TestGame.RunUntil(() => MainMenu.GetInstance().friendBonus.activeSelf));
		Headless.RunFrames(1);
		Assert.False(popup.activeSelf);
		Assert.Equal(Store.StartCoins + 100, PlayerData.Instance.Credits.Coins);
		Assert.Equal(Store.StartCoins + 100, player.Coins);
		Assert.Null(RewardManager.Instance.DailyReward);
		Assert.Equal(DateTime.UtcNow.Date, player.DailyDate);
		// Closed, the friends' chain gives way to the main page.
		GameObject close = MainMenu.GetInstance().friendBonus.transform.Find("ibtn_close").gameObject;
		TestGame.Tap(close);
		Headless.RunFrames(2);
		Assert.False(MainMenu.GetInstance().friendBonus.activeSelf);
		Assert.True(BootScene.FirstScreenShown);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);

		// Back to the menu (as from a fight), twice: the main page with no bonus popup.
		for (int i = 0; i < 2; i++) {
			GameManager.Instance.UnloadLoadSimulation();
			Assert.True(TestGame.RunUntil(() => BootScene.FirstScreenShown));
			Headless.RunFrames(2);
			Assert.False(MainMenu.GetInstance().dailyBonus.activeSelf || MainMenu.GetInstance().friendBonus.activeSelf);
		}
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void AnInvitedPlayerRedeemsTheInstallBonusFromItsPopupOnce()
	{
		// Invited by a friend (as the server holds it once linked), the day's bonus already taken.
		Player player = TestGame.BootPlayer(dataPath);
		player.FriendId = "inviter";
		player.DailyDate = DateTime.UtcNow.Date;
		TestGame.BootPlayer(dataPath);
		int errors = Debug.ErrorCount;
		GameObject popup = MainMenu.GetInstance().installBonus;
		Assert.True(popup.activeSelf);
		FirstInstallBonusItem item = popup.GetComponentInChildren<FirstInstallBonusItem>();
		Assert.Equal("inviter", item.reward.rewardUser);
		Assert.Equal(TextManager.GetText("TXT_fb_bonus"), item.transform.Find("txt_inviteDescription").GetComponent<UILabel>().text);

		TestGame.Tap(item.GetComponentInChildren<UIImageButtonEx>().gameObject);
		Assert.True(TestGame.RunUntil(() => !popup.activeSelf && BootScene.FirstScreenShown));
		Assert.Equal(Store.StartCoins + 500, PlayerData.Instance.Credits.Coins);
		Assert.Equal(Store.StartGems + 2, PlayerData.Instance.Credits.Gems);
		Assert.Equal(Store.StartCoins + 500, player.Coins);
		Assert.Equal(Store.StartGems + 2, player.Gems);
		Assert.Null(RewardManager.Instance.FbReward);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);

		// Once: the next session shows no install bonus.
		TestGame.BootPlayer(dataPath);
		Assert.False(MainMenu.GetInstance().installBonus.activeSelf);
	}

	[Fact]
	public void PendingAdRewardsAreReadByTheTapPointsCheckAndRedeemedFromTheirPopupOnce()
	{
		Player player = TestGame.BootPlayer(dataPath);
		lock (Store.Sync) {
			player.AdsCoins = 30;
			player.AdsGems = 3;
		}
		AdsManager.Tapjoy.CheckTapPoints();
		Assert.True(TestGame.RunUntil(() => RewardManager.Instance.HasAdsRewardPending));
		Assert.Equal(30, RewardManager.Instance.AdsRewards.coins);
		Assert.Equal(3, RewardManager.Instance.AdsRewards.gems);

		// The credits shop shows the reward's popup; its redeem button takes it from the server, once.
		Shorcuts.GoToCreditsShop("coins");
		Headless.RunFrames(10);
		AdsRewardPopup popup = UIManager.Find("dialogs/AdsRewardPopup").GetComponent<AdsRewardPopup>();
		TestGame.Tap(popup.buttonRedeem.gameObject);
		Assert.True(TestGame.RunUntil(() => !RewardManager.Instance.HasAdsRewardPending));
		Assert.False(popup.buttonRedeem.isEnabled);
		Assert.Equal(Store.StartCoins + 30, player.Coins);
		Assert.Equal(Store.StartGems + 3, player.Gems);
		Assert.Equal(player.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(player.Gems, PlayerData.Instance.Credits.Gems);
		Assert.Equal(0, player.AdsCoins);
		Assert.True(TestGame.RunUntil(() => !popup.gameObject.activeSelf));
		Assert.Equal(0, Headless.ExceptionCount);
	}
}
