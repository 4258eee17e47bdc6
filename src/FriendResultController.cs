/*
 * Shows the outcome of a friend challenge and lets the player redeem it. RefreshContents loads the
 * current friend challenge from ChallengeManager, picks the win or lose layout from its prize, and
 * fills one row per match result. Clicking redeem posts a completion command. On success the
 * manager is told, prize gains are applied and animated, CHALLENGE_COMPLETED is published, and the
 * friend list view is reopened. RefreshContents must set the challenge field before redeem is
 * clicked.
 */
using UnityEngine;

public class FriendResultController : MonoBehaviour {

	public  GameObject youWin;
	public  GameObject youLose;
	public  GameObject matches;
	public  GameObject pageCity;
	public	GameObject btnRedeem;
	public	GameObject friendListView;
	
	private Challenge challenge;

	
	// Use this for initialization
	void Start () {
		
		// Attaches a new UIEventListener component to the redeem button and subscribes the
		// completion request to its click.
		btnRedeem.AddComponent<UIEventListener>().onClick	+= CompleteChallenge;
	}



	void CompleteChallenge(GameObject go)
	{
		// The server identifies the result by character, challenge and friend ids, all taken from
		// the challenge loaded in RefreshContents.
		ChallengeCommand command 			= new ChallengeCommand(HttpCommand.Verb.Post, "/challenges/friends/complete");
		command.SetArg("character_id", 		challenge.Player.id);
		command.SetArg("challenge_id", 		challenge.ChallengeId);
		command.SetArg("friend_id" , 		challenge.friendId);
		command.OnComplete					+= OnChallengeCompletedSuccess;
		ChallengeClient.PostCommand(command);
	}

	void OnChallengeCompletedSuccess(AsyncCommand command)
	{
		Singleton<ChallengeManager>.Instance.OnChallengeFriendsCompleted();
		
		ChallengePrize prize				= challenge.GetPrize;

		// Disabling the collider blocks further clicks so completion is not posted twice;
		// RefreshContents enables it again.
		btnRedeem.collider.enabled			= false;

		if (prize != null)
		{		
			GameActivities.ApplyChallengeGains(challenge, prize);
			GameActivities.PlayGainAnimation(prize.coins, prize.gems, transform);

			// Invoke calls OnBack by name after one second, leaving time for the gain animation;
			// renaming OnBack means changing this string.
			Invoke("OnBack", 1.0f);
		}
		else
		{
			OnBack();
		}

		SingletonMonobehavior<EventPublisher>.Instance.notifyEvent(GameEvent.CHALLENGE_COMPLETED, challenge.ChallengeId);
	}
	void OnBack()
	{
		UIManager.ShowView(friendListView, UIManager.OpenMode.Panel);
	}
	
	private void RefreshContents()
	{
		challenge									= Singleton<ChallengeManager>.Instance.GetCurrentFriendChallenge();

		btnRedeem.collider.enabled					= true;

		GetComponent<ChallengePageTitle>().SetTitle(challenge);

		var prize		= challenge.GetPrize;

		// A result counts as a win only if the prize is worth some coins or gems; a prize of zero
		// of both shows the lose layout.
		if (prize != null && (prize.coins > 0 || prize.gems > 0))
		{
			UITools.FillCreditsGain					(gameObject, prize.coins, prize.gems);

			UITools.SetLocalizedText				(btnRedeem, "TXT_redeem");
			
			btnRedeem.GetComponent<UIImageButtonSkinned>().SetCurrentSkin(1);
			
			youLose.SetActive						(false);
			youWin.SetActive						(true);
			UITools.SetLocalizedText				(youWin, "TXT_win");
			
		}
		else
		{
			btnRedeem.GetComponent<UIImageButtonSkinned>().SetCurrentSkin(0);
			youWin.SetActive						(false);
			youLose.SetActive						(true);
			
			UITools.SetLocalizedText				(btnRedeem, "TXT_proceed");
			
			transform.FindChild						("img_ico_coins")	.gameObject.SetActive(false);
			transform.FindChild						("img_ico_dollars")	.gameObject.SetActive(false);
			transform.FindChild						("txt_coins")		.gameObject.SetActive(false);
			transform.FindChild						("txt_dollars")		.gameObject.SetActive(false);
			
			// A lost challenge with more than one match shows the eliminated text; a single lost
			// match shows the plain lose text.
			if (challenge.Lost && challenge.NumMatches > 1)
			{
				UITools.SetLocalizedText			(youLose, "TXT_eliminated");
			}
			else
			{
				UITools.SetLocalizedText			(youLose, "TXT_lose");
			}

		}		
		
		Character player								= challenge.Player;
		// Reuses the children of matches as rows, so matches needs at least NumResults children or
		// GetChild throws. Match labels are 1-based, so i = 0 shows match 1.
		for (int i = 0 ; i < challenge.NumResults ; i++)
		{
			var row									= matches.transform.GetChild(i);
			row.gameObject.SetActive(true);
			 
			var opp									= challenge.GetMatch(i);
			var winner								= challenge.GetMatchResults(i).winner == CombatResults.Winner.PLAYER;
			
			UITools.SetCharacterName2Row			(row, "player/txt_boxerName", player.Name, player.Alias);
			UITools.SetCharacterName2Row			(row, "opp/txt_boxerName", opp.Name, opp.Alias);
			
			row.FindChild	("player/img_sticker_winner_player").gameObject.SetActive		(winner);
			row.FindChild	("player/txt_winner").gameObject.SetActive						(winner);
			
			row.FindChild	("opp/img_sticker_winner_opp")		.gameObject.SetActive(!winner);
			row.FindChild	("opp/txt_winner")					.gameObject.SetActive(!winner);
			
			row.FindChild	("player/img_ico_boxerhead").GetComponentInChildren<BoxerSnapTexture>().SetBoxer(player.customization);
			row.FindChild	("opp/img_ico_boxerhead")	.GetComponentInChildren<BoxerSnapTexture>().SetBoxer(opp.customization);
			
			UITools.SetLocalizedFormattedText		(row, "txt_matchName", "TXT_match_num", (i+1));
		}
		
		
		// Hides the leftover rows, from the last child down to index NumResults, so rows from an
		// earlier, longer result do not stay visible.
		for (int i = matches.transform.childCount-1 ; i >= challenge.NumResults; i--)
		{
			var row									= matches.transform.GetChild(i);
			row.gameObject.SetActive(false);
		}
	}


	
	
	void UpdateBeltProgression(){

	}
}
