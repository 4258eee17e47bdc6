/// <summary>
/// Steps of the main tutorial in the order they are played (MainTutorialFSM uses each value as its
/// step index, so the values run 0, 1, 2... without gaps). The upper-case phases are where
/// MainTutorialFSM.Start resumes: UNLOCK_CHARACTER (no boxer yet: hire the first
/// boxer), CHOOSE_STAGE (no round fought yet), FINISHED (the first challenge is running),
/// FIRST_MISSION (no mission redeemed yet) and CHALLENGE. Moving past the last phase completes the
/// tutorial.
/// </summary>
public enum TutorialPhase
{
	UNLOCK_CHARACTER,
	Step4_ArrowMarket,
	Step5_ArrowBuy,
	Step6_ConfirmBuy,
	Step7_PopupTutGym7,
	Step8_ArrowFight,
	CHOOSE_STAGE,
	Step12_ArrowStartChallenge,
	Step13_ArrowFight,
	Step14_StartMatch,
	Step15_MatchResult,
	Step16_Reward,
	FINISHED,
	FIRST_MISSION,
	Step18_ConfirmMission,
	Step19_RedeemMission,
	CHALLENGE,
	Step20_PopupEndTutorial
}
