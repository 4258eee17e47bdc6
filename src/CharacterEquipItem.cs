/*
 * Shows one equipment slot of a character as a list row. Start wires a click that, for an
 * unequipped slot, sends OnItemEquipped upward, then draws the row. RefreshData may arrive before
 * Start, so the started flag holds off drawing until Start has run. Refresh shows either the item
 * view (icon, stat boosts, level bar) or an empty-slot placeholder, then toggles the equipped and
 * tap markers.
 */
using UnityEngine;

public class CharacterEquipItem : ListElementBehavior 
{
	public GameObject statBoost;
	public UISprite icon;
	public GameObject barSmall;
	/// <summary>
	/// Index 0 is for shorts, 1 for gloves, 2 for shoes and 3 for all tattoo slots; any other class
	/// resets the icon's parent scale to one.
	/// </summary>
	public float[] scales = new float[]{ 0.5f, 0.7f, 0.7f, 0.7f };

	private Vector2 iconScale;
	private bool started = false;

	public CharacterEquipController.EquippedItem equipData;

	void Start()
	{
		UIEventListener.Get(gameObject).onClick = delegate(GameObject go) 
		{
			// Tapping a slot that is already equipped does nothing.
			if(!equipData.equipped)
				gameObject.SendMessageUpwards("OnItemEquipped", gameObject);	
		};
		started = true;

		Refresh ();
	}

	public override void RefreshData (object data)
	{
		equipData = data as CharacterEquipController.EquippedItem;

		if(started)
			Refresh();
	}

	public void Refresh()
	{
		if (equipData == null)
			return;

		//	Item is equipped
		if (equipData.visual != null) {
			icon.gameObject.SetActive(true);
			UITools.ChangeSprite(icon, equipData.visual.item.icon);
			SetItemScale(equipData.visual.item.itemClass);
			FillActions();
			FillLevelBar();
		}
		//	Empty slot type
		else {
			statBoost.SetActive(false);
			barSmall.SetActive(false);
			
			// Only tattoo slots get a placeholder sprite; other empty slots hide the icon.
			if(equipData.itemClass == ShopItemClass.VisualTattooArm)
			{
				icon.gameObject.SetActive(true);
				UITools.ChangeSprite(icon, "visual/braccio_null");
			}
			else if(equipData.itemClass == ShopItemClass.VisualTattooBack)
			{
				icon.gameObject.SetActive(true);
				UITools.ChangeSprite(icon, "visual/schiena_null");
			}
			else if(equipData.itemClass == ShopItemClass.VisualTattooChest)
			{
				icon.gameObject.SetActive(true);
				UITools.ChangeSprite(icon, "visual/petto_null");
			}
			else
			{
				icon.gameObject.SetActive(false);
			}

			SetItemScale(equipData.itemClass);
		}

		SetEquipped (equipData.equipped);
	}

	public void SetEquipped(bool equip)
	{
		if(equip)
		{
			UITools.SetActive(transform, "txt_tap", false);
			UITools.SetActive(transform, "equipped", true);
		}
		else
		{
			UITools.SetActive(transform, "equipped", false);
			UITools.SetActive(transform, "txt_tap", true);
		}
	}

	private void SetItemScale(ShopItemClass itemClass)
	{
		// For visual classes only x and y change, so the parent's z scale is kept; the default
		// case resets all three axes.
		Vector3 scale = icon.transform.parent.localScale;
		
		switch(itemClass)
		{
		case ShopItemClass.VisualShorts:
			scale.x = scale.y = scales[0];
			break;
		case ShopItemClass.VisualGloves:
			scale.x = scale.y = scales[1];
			break;
		case ShopItemClass.VisualShoes:
			scale.x = scale.y = scales[2];
			break;
		case ShopItemClass.VisualTattooArm:
		case ShopItemClass.VisualTattooChest:
		case ShopItemClass.VisualTattooBack:
			scale.x = scale.y = scales[3];
			break;
		default:
			scale = Vector3.one;
			break;
		}
		
		icon.transform.parent.localScale = scale;
	}

	protected void FillActions()
	{
		int actionCount = 0;
		
		if(equipData.visual.item.actions == null || equipData.visual.item.actions.Count == 0)
		{
			statBoost.SetActive(false);
			return;
		}
		else
		{
			statBoost.SetActive(true);
		}
		
		// Each stat set in an action's descriptor fills the next child of statBoost in order, so
		// two actions with two stats each use children 0 to 3; statBoost needs at least that many
		// children.
		foreach(ItemAction a in equipData.visual.item.actions)
		{
			for(int i = 0; i < CharacterAttributes.numStats; i ++)
			{
				if(a.descriptor.IsStatSet(i))
				{
					Transform child = statBoost.transform.GetChild(actionCount);
					child.gameObject.SetActive(true);
					child.GetComponent<StatModifierIcon>().percentage = true;
					// The boost value is picked from the action's upgrade values by the item's
					// current level.
					child.GetComponent<StatModifierIcon>().SetData(a.descriptor.stats[i], a.updgradeValues[equipData.visual.itemLevel]);
					
					actionCount ++;
				}
			}
		}
		
		// Hides the remaining children so boosts from a previously shown item don't linger.
		for(; actionCount < statBoost.transform.childCount; actionCount ++)
		{
			statBoost.transform.GetChild(actionCount).gameObject.SetActive(false);
		}
	}

	protected void FillLevelBar()
	{
		if (equipData.visual.updgradable) {
			barSmall.SetActive (true);
			barSmall.GetComponent<ConsumableBar> ().FillActiveBars (equipData.visual.itemLevel);
		} else {
			barSmall.SetActive (false);
		}
	}
}
