/*
 * Shows a row of strategy stat icons in a grid. Awake hides every cell. SetAt activates the cell
 * at a given index with the sprite chosen by the stat's enum value, and Show repositions the grid
 * to lay out the visible cells.
 */
using UnityEngine;

[System.Serializable]
public enum StrategyStat
{
	percentToKo	= 0,
	accuracy	= 1,
	defense		= 2,
	attack		= 3,
	power		= 4,
	speed		= 5,
	absorb		= 6,
	energyreg	= 7,
	crit		= 8
}

public class HUDStrategyBar : MonoBehaviour 
{
	public UIGrid grid;

	public string offsetPosSmallMsg = "TXT_ring_side_offset_small";
	public string offsetPosBigMsg = "TXT_ring_side_offset_big";
	public string offsetPosStdMsg = "TXT_ring_side_divider_neutral";
	public string distanceMsg = "TXT_ring_side_distance";
	public string distanceCloseMsg = "TXT_ring_side_distance_close";
	public string distanceFarMsg = "TXT_ring_side_distance_far";
	public string distanceStdMsg = "TXT_ring_side_distance_neutral";
	public string trainingMsg = "HUD_training";
	public string trainingAttackMsg = "HUD_training_attack";
	public string trainingDefenseMsg = "HUD_training_defense";

	void Awake()
	{
		Hide();
	}

	public void Show()
	{
		grid.Reposition();
	}

	public void Hide()
	{
		foreach(Transform go in grid.transform)
		{
			go.gameObject.SetActive(false);
		}
	}

	public UITexture SetAt(int index, StrategyStat strategy)
	{
		// Returns null when the index is past the last cell, and nothing is changed in that case.
		if (index >= grid.transform.childCount)
			return null;

		GameObject go = grid.transform.GetChild(index).gameObject;
		int spriteIndex = (int)strategy;
		UITools.ChangeSpriteIndex(go, spriteIndex);
		go.SetActive(true);
		return go.GetComponent<UITexture>();
	}
}
