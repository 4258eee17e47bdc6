/// <summary>
/// Enumerations used across the game: challenge connection events, internal command priorities,
/// fight tutorial steps, first-time events and game features. NUM_FEATURES comes after the real
/// entries, so its value equals their count.
/// </summary>
public enum ChallengeEventName
{
	COMPLETION,
	CONNECTING,
	LOGIN_SUCCESS,
	LOGIN_FAILURE,
	LOGOUT,
	SERVER_ERROR,
	CONNECTION_ERROR
}

internal enum CommandPriority
{
	NORMAL,
	HIGH,
	SUPER
}

public enum FightTutorSteps
{
	Fight_Step1_PopupGotoFight,
	Fight_Step2_ConfirmFight,
	Fight_Step3_ConfirmTournament,
	Fight_Step4_PlayMatch,
	Fight_Step5_ConfirmChallenge,
	Fight_Step6_PopupInfoOpponent,
	Fight_Step7_ConfirmInfoOpponent,
	Fight_Step7_1_op_StatsOpponent,
	Fight_Step8_PopupFightItem,
	Fight_Step9_ConfirmFightItem,
	Fight_Step10_ConfirmFight
}

public enum FirstTimeEvent
{
	FriendsInvite,
	GymRankingGlobal,
	GymTrophies
}

public enum GameFeature
{
	BETTING,
	MARKET,
	NUM_FEATURES
}
