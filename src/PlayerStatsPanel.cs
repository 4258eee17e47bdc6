/*
 * Fills one child row per entry in DISPLAYED_STATS with a localized label and the player's value.
 */
using UnityEngine;
using DIVVY;

public class PlayerStatsPanel : MonoBehaviour {

	public readonly PlayerStats.Field[] DISPLAYED_STATS = { 
			PlayerStats.Field.totalWins,
			PlayerStats.Field.totalLosses,
			PlayerStats.Field.totalWinsKO,
			PlayerStats.Field.totalLossesKO,
			PlayerStats.Field.totalRounds,
			PlayerStats.Field.totalBettingWins,
			PlayerStats.Field.totalBelts
		};


	public void RefreshData() {
		PlayerStats ps = Singleton<PlayerData>.Instance.Stats;
		for(int i = 0; i < DISPLAYED_STATS.Length; i++) {
			// Child order must follow DISPLAYED_STATS, and at least seven children are needed or
			// GetChild throws.
			Transform t = transform.GetChild(i);
			UITools.SetLocalizedText(t, "txt_label", "TXT_" + DISPLAYED_STATS[i].ToString());
			UITools.SetLabelValue(t, "txt_value", ps[DISPLAYED_STATS[i]]);
		}
	}
}
