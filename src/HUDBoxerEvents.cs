using System;
using UnityEngine;

/// <summary>
/// Floating combat texts of the fight HUD. Each event is styled by its HUDEventSkin row (text with
/// {0} for the value, colour, size, start and end height, x offset, times) and shown as a PopupText
/// spawned under the anchor of the fighter it concerns (index 0 player, 1 adversary). The hardest
/// hits are drawn criticalMul times larger.
/// </summary>
public class HUDBoxerEvents : MonoBehaviour
{
	public BoxingSimulation sim;
	public GameObject popupPrefab;
	public Transform[] anchors;

	public void OnBoxerAttack(Fighter fighter, AttackData attack, int damage, int typeDamage)
	{
		if (attack.superAttack.bonus > 0) Show(HUDEventSkin.Events.SuperAttack, fighter.index, null);
		Show(HUDEventSkin.Events.AttackMovement, fighter.index, attack.punchClass);
		Show(HUDEventSkin.Events.Damage, fighter.index ^ 1, -damage, typeDamage == 4);
	}

	public void OnBoxerDefense(Fighter fighter, DefenseData defense, int damage, int defenseClass)
	{
		if (defense.superDefense.bonus > 0) Show(HUDEventSkin.Events.SuperDefense, fighter.index, null);
		if (defense.type == null) Show(HUDEventSkin.Events.MissDefense, fighter.index, null);
		else Show(HUDEventSkin.Events.DefenseMovement, fighter.index, defense.type);
		Show(HUDEventSkin.Events.Damage2, fighter.index, -damage, defenseClass == 0);
	}

	/// <summary>
	/// Brings the hit boxer's HP bar down together with the damage text.
	/// </summary>
	public void EnergyBarDamage(Fighter fighter, int damage)
	{
		sim.GetBoxer(fighter.index).UpdateHitPoints();
	}

	public void OnDodge(Fighter fighter) { Show(HUDEventSkin.Events.Dodge, fighter.index, null); }

	public void OnMissed(Fighter fighter) { Show(HUDEventSkin.Events.Miss, fighter.index, null); }

	public void OnBoxerRecovery(Fighter fighter, int hpRestored)
	{
		Show(HUDEventSkin.Events.KORecovery, fighter.index, null);
		OnRestoreHp(fighter, hpRestored);
	}

	public void OnBoxerKO() { Show(HUDEventSkin.Events.KO, KoSide(), null); }

	public void OnCriticalHit() { Show(HUDEventSkin.Events.CriticalHit, KoSide(), null); }

	public void OnUseItem(UseItemEvent ev) { Show(HUDEventSkin.Events.ItemHpRecovery, ev.fighter.index, ev.energyRestored); }

	public void OnRestoreEndRound(RestoreEvent ev) { Show(HUDEventSkin.Events.EndRoundRecoverHp, ev.fighter.index, ev.hitPoints); }

	public void OnRestoreHp(Fighter fighter, int hpRestored) { Show(HUDEventSkin.Events.RecoverHp, fighter.index, hpRestored); }

	int KoSide()
	{
		return sim.Logic.fighterKO != null ? sim.Logic.fighterKO.index : 0;
	}

	void Show(HUDEventSkin.Events ev, int side, object value, bool critical = false)
	{
		HUDEventSkin.FeedbackSkin skin = sim.eventSkin.GetSkin(ev);
		if (skin.off) return;
		GameObject go = NGUITools.AddChild(anchors[side].gameObject, popupPrefab);
		go.transform.localPosition = new Vector3(skin.xPos, skin.startPos, 0f);
		PopupText text = go.GetComponent<PopupText>();
		text.SetText(string.Format(skin.text, skin.useSign && value is int && (int)value > 0 ? "+" + value : Convert.ToString(value)));
		text.TextSize = critical ? skin.fontSize * sim.eventSkin.criticalMul : skin.fontSize;
		text.SetColor(skin.color);
		text.SetDelay(skin.moveDelay);
		text.moveTime = skin.moveTime;
		text.fadeTime = skin.fadeDelay + skin.fadeTime;
		text.translation = new Vector3(0f, skin.endPos - skin.startPos, 0f);
		text.Play();
	}
}
