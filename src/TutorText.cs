/// <summary>
/// Tutorial texts, help screens and hints; each name is also its text key. A value is the bit index
/// of the text in the 64-bit "already shown" mask kept on the server (TutorialStatus), so there must
/// be fewer than 64 and new ones go at the end.
/// </summary>
public enum TutorText
{
	HELP_BOOST_SHOP,
	HELP_BOXERS,
	HELP_BOXER_HIRED,
	HELP_BUYCENTRAL,
	HELP_BUYWORLD,
	HELP_FIGHT_SHOP,
	HELP_FRIENDS_INVITE,
	HELP_FRIENDS_NO_FB,
	HELP_GENERAL_RULES,
	HELP_MISSIONS,
	HELP_SCORE_SYSTEM,
	HELP_SELLWORLD,
	HELP_SHOP,
	HELP_SHOP_EQUIP,
	HELP_TIPS_TRICKS,
	HELP_TOURNAMENTS_LDB,
	HELP_TOURNAMENTS_LIST,
	HINT_BOOST_1,
	HINT_BOOST_2,
	HINT_BUY_ITEM,
	HINT_SLOT_UNLOCKED,
	TUTOR_BETTING_STEP_1,
	TUTOR_BETTING_STEP_3,
	TUTOR_FIGHT_STEP_3,
	TUTOR_FIGHT_STEP_4,
	TUTOR_GYM_STEP_7
}
