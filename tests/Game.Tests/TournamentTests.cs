using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Tournaments against the stand-in server, through the menu scene's screens and TournamentManager:
/// the list joins a tier's group, the standings, the result dialog completes and redeems; and the
/// ranking screen.
/// </summary>
[Collection("Headless")]
public class TournamentTests : GameTest
{
	readonly Player stored;
	readonly int exceptions;

	public TournamentTests()
	{
		stored = TestGame.BootPlayer(dataPath);
		exceptions = Headless.ExceptionCount;
	}

	static UserTournament T { get { return TournamentManager.Instance.activeTournament; } }

	static void Run(Action<Action> command)
	{
		bool done = false;
		command(() => done = true);
		Assert.True(TestGame.RunUntil(() => done));
	}

	/// <summary>
	/// The list joins on its first showing: a full group of the first tier, whose item is the current
	/// one with its timer; the next tier is locked behind it.
	/// </summary>
	[Fact]
	public void TheTournamentListJoinsTheFirstTier()
	{
		Hire();
		GameObject screen = UIManager.Find("main/TournamentsList");
		UIManager.ShowView(screen, UIManager.OpenMode.Panel);
		Transform grid = screen.GetComponent<TournamentSelection>().grid.transform;
		TournamentItem first = grid.GetChild(0).GetComponent<TournamentItem>(), second = grid.GetChild(1).GetComponent<TournamentItem>();
		Assert.True(TestGame.RunUntil(() => grid.gameObject.activeSelf && first.timerText.GetComponent<UILabel>().text != ""));

		Assert.Equal("TIER_ROOKIE", T.tier);
		Assert.Equal("TIER_ROOKIE", PlayerData.Instance.CurrentTier);
		Assert.Equal("TIER_ROOKIE", stored.Tier);
		Assert.Equal(10, T.mParticipants.Count);
		Assert.Equal(stored.Id, T.mParticipants.Single(p => p.isPlayer).userId);
		Assert.Equal(10, T.groups.Last().maxBoardPosition);
		Assert.False(first.icoLocked.gameObject.activeSelf);
		Assert.True(second.icoLocked.gameObject.activeSelf);
		Assert.Equal(TextManager.GetFormattedText("TXT_category_lock", TextManager.GetText("TIER_ROOKIE")), second.lockedText.text);
		Assert.Equal(exceptions, Headless.ExceptionCount);
	}

	/// <summary>
	/// The standings screen lays out the groups' rows and fills them from the server; the player's and a
	/// rival's score gains show when it is shown again, not within 20 s of the last fetch.
	/// </summary>
	[Fact]
	public void StandingsFollowTheScoresGained()
	{
		Run(TournamentManager.Instance.Join);
		Player rival = Store.Players[T.mParticipants.Last(p => !p.isPlayer).userId];
		rival.Scores["GLOBAL"] = rival.Scores.GetValueOrDefault("GLOBAL") + 100000;
		Win(500);
		GameObject screen = UIManager.Find("main/TournamentView");
		UIManager.ShowView(screen, UIManager.OpenMode.Panel);
		TestGame.RunUntil(() => screen.GetComponentsInChildren<PartecipantRow>().Any(r => r.userName.text != ""));
		PartecipantRow[] rows = screen.GetComponentsInChildren<PartecipantRow>();
		Assert.Equal(10, rows.Length);
		Assert.NotEqual(rival.Id, rows[0].participant.userId);

		Headless.RunFrames(600);
		screen.SendMessage("RefreshContents");
		Assert.True(TestGame.RunUntil(() => rows[0].participant.userId == rival.Id && rows[0].points.text == T.mParticipants[0].points.ToString()));
		Assert.Equal(rival.Name, rows[0].userName.text);
		Assert.Equal("1", rows[0].rank.text);
		PartecipantRow me = rows.Single(r => r.participant.isPlayer);
		Assert.Equal("500", me.points.text);
		Assert.False(me.btnShow.activeSelf);
		Assert.True(T.mParticipants.Zip(T.mParticipants.Skip(1), (a, b) => a.rankValue > b.rankValue).All(x => x));
		Assert.Equal(exceptions, Headless.ExceptionCount);
	}

	/// <summary>
	/// First at the end: the game's event shows the result dialog, which completes the tournament; its
	/// click redeems the first group's prize and a trophy of the tier, and the next join is a tier up.
	/// </summary>
	[Fact]
	public void TheResultDialogPaysThePlacementAndPromotes()
	{
		Run(TournamentManager.Instance.Join);
		Win(1000000);
		stored.TournamentEnd = DateTime.UtcNow;
		Run(TournamentManager.Instance.Status);
		Assert.True(TournamentManager.Instance.IsTournamentOver());

		GameObject dlg = UIManager.Find("dialogs/TournamentCompleteDlg");
		TournamentCompleteDlg result = dlg.GetComponent<TournamentCompleteDlg>();
		GameEventsTrigger.CheckForEvents();
		Assert.True(TestGame.RunUntil(() => dlg.activeSelf && result.positionText.text != ""));
		TournamentGroup first = TournamentManager.Instance.GetFinalPlacement();
		Assert.Same(T.groups[0], first);
		Assert.Equal("1", result.positionText.text);
		Assert.Equal(TextManager.GetText("TNM_GROUP_PROMOTED_HEADER"), result.titleText.text);
		int coins = PlayerData.Instance.Credits.Coins, gems = PlayerData.Instance.Credits.Gems;

		dlg.SendMessage("OnClick");
		Assert.True(TestGame.RunUntil(() => T == null && !dlg.activeSelf));
		Assert.Equal(coins + first.reward.coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(gems + first.reward.gems, PlayerData.Instance.Credits.Gems);
		Assert.Equal(stored.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(1, PlayerData.Instance.Trophies["TIER_ROOKIE"]);
		Run(TournamentManager.Instance.Join);
		Assert.Equal("TIER_AMATEUR", T.tier);
		Assert.Equal(UserTournament.Condition.PROMOTED, T.condition);
		Assert.Equal(exceptions, Headless.ExceptionCount);
	}

	/// <summary>Last of a higher tier: no prize, a tier down, the boxers' tournament wins reset on both sides.</summary>
	[Fact]
	public void ADropResetsTheBoxersTournamentWins()
	{
		Character boxer = Hire(3);
		stored.Tier = "TIER_AMATEUR";
		Run(TournamentManager.Instance.Join);
		stored.TournamentEnd = DateTime.UtcNow;
		Run(TournamentManager.Instance.Status);
		Run(TournamentManager.Instance.Complete);
		Assert.Equal("TNM_GROUP_DROPPED", TournamentManager.Instance.GetFinalPlacement().id);
		int coins = PlayerData.Instance.Credits.Coins;

		Run(TournamentManager.Instance.Redeem);
		Assert.Equal(coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal("TIER_ROOKIE", stored.Tier);
		Assert.Equal(0, boxer.career.stats.tournamentWins);
		Assert.Equal(0, ((Dictionary<string, object>)stored.Boxers[0]["career"])["tournamentWins"]);
		Run(TournamentManager.Instance.Join);
		Assert.Equal(UserTournament.Condition.DROPPED, T.condition);
	}

	/// <summary>
	/// The ranking screen: the GLOBAL tab's rows are the server's top list, the player's own rank asked apart;
	/// a weight's tab lists that weight's scores; a row's show button opens that user's gym.
	/// </summary>
	[Fact]
	public void RankingShowsEachTabsTopAndOpensAUsersGym()
	{
		Run(TournamentManager.Instance.Join);
		Win(1);
		Player rival = Store.Players[T.mParticipants.First(p => !p.isPlayer).userId];
		rival.Scores["LIGHT"] = 1000000;
		GameObject screen = UIManager.Find("main/Ranking");
		Ranking ranking = screen.GetComponent<Ranking>();
		ranking.numRankings = 3;
		UIManager.ShowView(screen, UIManager.OpenMode.Panel);
		RankingRow me = ranking.playerRow.GetComponent<RankingRow>();
		Assert.True(TestGame.RunUntil(() => me.rankRow != null && me.rankRow.rank > 0));

		List<Player> best = Store.Players.Values.Where(p => p.Scores.GetValueOrDefault("GLOBAL") > 0).OrderByDescending(p => p.Scores["GLOBAL"]).ToList();
		Func<RankingRow[]> rows = () => ranking.scrollView.GetComponentsInChildren<RankingRow>().OrderBy(r => r.rankRow.rank).ToArray();
		Assert.Equal(best.Take(3).Select(p => p.Name), rows().Select(r => r.playerName.text));
		Assert.Equal(best.IndexOf(stored) + 1, me.rankRow.rank);
		Assert.Equal(me.rankRow.rank.ToString(), me.playerRank.text);

		TestGame.Tap(ranking.tabs.transform.Find("LIGHT").gameObject);
		Assert.True(TestGame.RunUntil(() => rows().Length > 0 && rows()[0].rankRow.userId == rival.Id));
		Assert.Equal("1000000", rows()[0].playerPoints.text);
		Assert.Equal(Math.Min(3, Store.Players.Values.Count(p => p.Scores.GetValueOrDefault("LIGHT") > 0)), rows().Length);
		TestGame.Tap(rows()[0].btnShow);
		Assert.Equal("ParticipantGym", UIManager.Instance.CurrentPanel);
		Assert.Equal(rival.Id, ((ParticipantDetails)UIManager.Context.GetObject("Participant")).userId);
		Assert.Equal(exceptions, Headless.ExceptionCount);
	}

	/// <summary>The player's boxer, hired and synced (with tournament wins from earlier tournaments), current.</summary>
	Character Hire(int tournamentWins = 0)
	{
		CharacterManager.SetCurrent(TestGame.HireBoxer(() => ((Dictionary<string, object>)stored.Boxers[0]["career"])["tournamentWins"] = tournamentWins));
		return CharacterManager.CurrentCharacter();
	}

	/// <summary>A challenge's scores, as its completion stores them on both sides.</summary>
	void Win(int score)
	{
		stored.Scores["GLOBAL"] = score;
		PlayerData.Instance.Scores.SetScore("GLOBAL", score);
	}
}
