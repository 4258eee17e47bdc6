/*
 * Holds inspector references to a fighter controller, bar sprites and text labels; the class only
 * declares these fields and reads or writes none of them.
 */
using UnityEngine;

public class HUD_DebugAI : MonoBehaviour
{
	public BoxerGameController fighter;

	public UIFilledSprite att1;
	public UIFilledSprite def1;
	public UIFilledSprite att2;
	public UIFilledSprite def2;

	public UILabel att1TXT;
	public UILabel def1TXT;
	public UILabel att2TXT;
	public UILabel def2TXT;

	public UILabel instantPROB;
	public UILabel useInstant;
	public UILabel defensePROB;
	public UILabel missDefense;
	public UILabel sequence;
	public UILabel timeToAttack;
	public UILabel superAttPb;
	public UILabel superDefPb;
}
