/*
 * Maps four on-screen strategy buttons to the attack and defense input flags of fighter 0's
 * controller. Every frame it reads the rules to mark each button ready or waiting and feeds the
 * energy widgets from the fighter's energy pools. buttonActiveMask holds one bit per button: 0
 * attack, 1 super attack, 2 defense, 3 super defense. SetMask and EnableButtons set those bits
 * from outside, and disableMaskAfterPress clears them after use.
 */
using DG.Tweening.Core;
using UnityEngine;

public class HUDStrategyBar : MonoBehaviour
{
	public BoxingSimulation sim;

	public HUD_StrategyButton attack;
	public HUD_StrategyButton superAttack;
	public HUD_StrategyButton defense;
	public HUD_StrategyButton superDefense;

	private HUDStrategyEnergy attEnergy;
	private HUDStrategyEnergy superAttackEn;
	private HUDStrategyEnergy defEnergy;
	private HUDStrategyEnergy superDefenseEn;

	public Transform tutAtt;
	public Transform tutSuperAtt;
	public Transform tutDef;
	public Transform tutSuperDef; 

	/// <summary>
	/// The bits in this mask choose which buttons lose their active bit, and get their component
	/// disabled, after being pressed.
	/// </summary>
	public int disableMaskAfterPress;
	public int buttonActiveMask;

	private BoxerGameController controller;
	
	
	void Start () 
	{
		InitButtonSet();

		// Sets the low eight bits (255), so all four button bits start active.
		buttonActiveMask = (1 << 8) - 1; // ready to rock...

		attEnergy.SetValue(100, 1.0f);
		defEnergy.SetValue(100, 1.0f);
		superAttackEn.SetValue(0, 0.0f);
		superDefenseEn.SetValue(0, 0.0f);

		controller = sim.GetBoxer(0);
	}

	private void OnEnable()
	{
		// OnEnable runs before Start the first time, when controller is still null, so clearing
		// the input flags only happens on later re-enables.
		if(controller != null)
		{
			controller.superAttack = false;
			controller.superDefense = false;
			controller.attack = false;
			controller.defense = false;
		}
	}

	private void InitButtonSet()
	{
		attack.onPressed = OnAttack;
		defense.onPressed = OnDefense;
		superAttack.onPressed = OnSuperAttack;
		superDefense.onPressed = OnSuperDefense;
		
		attEnergy = attack.GetComponent<HUDStrategyEnergy>();
		superAttackEn = superAttack.GetComponent<HUDStrategyEnergy>();
		defEnergy = defense.GetComponent<HUDStrategyEnergy>();
		superDefenseEn = superDefense.GetComponent<HUDStrategyEnergy>();
	}
	
	private void OnAttack(bool pressed)
	{
		controller.attack = pressed;

		// Attack clears its bit only on release. The other three buttons clear theirs on every
		// callback, press or release.
		if(!pressed && (disableMaskAfterPress & 1) != 0)
		{
			SetMask(0, false);
			attack.enabled = false;
		}
	}

	private void OnSuperAttack(bool pressed)
	{
		controller.superAttack = pressed;

		if((disableMaskAfterPress & (1 << 1)) != 0)
		{
			SetMask(1, false);
			superAttack.enabled = false;
		}
	}

	private void OnDefense(bool pressed)
	{
		controller.defense = pressed;
		
		if((disableMaskAfterPress & (1 << 2)) != 0)
		{
			SetMask(2, false);
			defense.enabled = false;
		}
	}

	private void OnSuperDefense(bool pressed)
	{
		controller.superDefense = pressed;
		
		if((disableMaskAfterPress & (1 << 3)) != 0)
		{
			SetMask(3, false);
			superDefense.enabled = false;
		}
	}

	private bool CheckMask(int btn)
	{
		return ((buttonActiveMask & (1 << btn)) != 0);
	}

	private void UpdateValidStrategies()
	{
		var strategies = sim.Logic.strategies;
		
		// Check available strategies
		if(CheckMask(0))
		{
			attack.SetReady();
			attEnergy.SetAlpha(1.0f);
		}
		else
		{
			attack.SetWaiting();
			attEnergy.SetAlpha(0.5f);
		}

		if(CheckMask(2))
		{
			defense.SetReady();
			defEnergy.SetAlpha(1.0f);
		}
		else
		{
			defense.SetWaiting();
			defEnergy.SetAlpha(0.5f);
		}

		// Super buttons need both their mask bit and the rules' availability for fighter 0:
		// Attack1 for super attack and Defense1 for super defense.
		if(!CheckMask(1))
		{
			superAttack.SetWaiting();
		}
		else
		{
			if(sim.Logic.IsStrategyAvailable(sim.Logic.GetFighter(0), BoxingRules.Strategy.Attack1))
				superAttack.SetReady();
			else
				superAttack.SetWaiting();
		}

		if(!CheckMask(3))
		{
			superDefense.SetWaiting();
		}
		else
		{
			if(sim.Logic.IsStrategyAvailable(sim.Logic.GetFighter(0), BoxingRules.Strategy.Defense1))
				superDefense.SetReady();
			else
				superDefense.SetWaiting();
		}

		// A disabled super button also drops its input flag, so a press held at the moment of
		// disabling does not stay active.
		if(!superDefense.enabled)
		{
			controller.superDefense = false;
		}
		if(!superAttack.enabled)
		{
			controller.superAttack = false;
		}
	}
	
	void Update () 
	{
		if (sim== null || sim.Battle == null || sim.Logic == null)
			return;
		
		var player = sim.GetFighter(0);

		UpdateValidStrategies();

		// The regular buttons show the att2 and def2 pools, and the super buttons show att1 and
		// def1.
		attEnergy.UpdateValue(player.att2Energy.current, player.att2Energy.relative);
		defEnergy.UpdateValue(player.def2Energy.current, player.def2Energy.relative);
		superAttackEn.UpdateValue(player.att1Energy.current, player.att1Energy.relative);
		superDefenseEn.UpdateValue(player.def1Energy.current, player.def1Energy.relative);
	}


	public void SetMask(int btn, bool val)
	{
		// btn & 0x1f keeps the shift within 0–31, so btn 33 would map to bit 1.
		if(val)
			buttonActiveMask |= (1 << (btn & 0x1f));
		else
			buttonActiveMask &= ~(1 << (btn & 0x1f));
	}

	public void DisableButton(int btn)
	{
		SetMask(btn, false);

		if(btn == 0)
		{
			attack.SetWaiting();
			attEnergy.SetAlpha(0.5f);
		}
		else if (btn == 1)
		{
			superAttack.enabled = false;
		}
		else if (btn == 2)
		{
			defense.SetWaiting();
			defEnergy.SetAlpha(0.5f);
		}
		else if (btn == 3)
		{
			superDefense.enabled = false;
		}
	}

	/// <summary>
	/// The parameter order (att, def, superAtt, superDef) differs from the bit order, which puts
	/// superAtt at bit 1 and def at bit 2.
	/// </summary>
	public void EnableButtons(bool att, bool def, bool superAtt, bool superDef)
	{
		SetMask(0, att);
		SetMask(1, superAtt);
		SetMask(2, def);
		SetMask(3, superDef);
	}
}
