using GameServer;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;

/// <summary>
/// The start's boot through GameManager against the stand-in server on a loopback port: the first
/// run registers and reaches the first screen with the player's state synced; the second run (a
/// fresh engine and fresh managers, the same PlayerPrefs) logs in as the stored user.
/// </summary>
[Collection("Headless")]
public class BootTests : GameTest
{
	[Fact]
	public void RegistersOnFirstRunThenLogsInWithTheStoredUser()
	{
		int errors = Debug.ErrorCount;
		Assert.True(TestGame.Boot(dataPath));
		UserProfile user = PlayerData.Instance.Player;
		Assert.True(user.IsValid);
		Assert.True(ChallengeClient.Instance.LoggedIn);
		Player stored = Store.Players[user.userID];
		Assert.Equal(stored.Nonce, user.nonce);

		// The synced state is the server's new player.
		Assert.True(PlayerData.Instance.IsLoaded);
		Assert.Equal(stored.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(stored.Gems, PlayerData.Instance.Credits.Gems);
		Assert.Equal(stored.GymSlots, PlayerData.Instance.GymSlotCount);
		Assert.True(PlayerData.Instance.Features.IsLocked(GameFeature.MARKET));
		Assert.Equal(0, CharacterManager.Instance.Characters.Count);
		Assert.Null(CharacterManager.CurrentCharacter());
		Assert.True(Tutorial.Instance.MainTutorial.IsPhase(TutorialPhase.UNLOCK_CHARACTER));
		Assert.NotNull(GameDatabase.Instance.Configuration);
		Assert.False(InAppPurchase.Instance.isBillingEnabled);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);

		// The second run signs in with the stored user, and syncs what the server now holds.
		stored.Coins = 1234;
		stored.GymSlots++;
		Assert.True(TestGame.Boot(dataPath));
		Assert.Equal(stored.Id, PlayerData.Instance.Player.userID);
		Assert.Single(Store.Players.Values, p => p.Uuid == GameManager.GetDeviceID());
		Assert.Equal(1234, PlayerData.Instance.Credits.Coins);
		Assert.Equal(stored.GymSlots, PlayerData.Instance.GymSlotCount);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}
}
