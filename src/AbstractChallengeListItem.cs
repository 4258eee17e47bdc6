/*
 * Drives one challenge row in a list. RefreshData stores the description, fills the title, energy
 * cost and first prize, then picks one display state in the order locked, completed, recovery,
 * running, available. Each Set method toggles the lock icon, timer, play button and info label for
 * its state. The recovery state starts a timer whose completion switches the row to unlocked.
 * Clicking play sends a message up the hierarchy carrying this row's GameObject, so a parent can
 * read Descriptor and the state properties.
 */
using System;
using UnityEngine;

public class AbstractChallengeListItem: MonoBehaviour{
	
	/// <summary>
	/// Set only by RefreshData, and read by every Fill and Set method, so RefreshData must run
	/// before any of them.
	/// </summary>
	protected ChallengeDescription	_descriptor;
	
	public GameObject				timer;
	public GameObject				icoLocked;
	public GameObject				btnPlay;
	public GameObject				winnings;
	public GameObject				energy;

	
	/// <summary>
	/// Name of the method that SendMessageUpwards calls on ancestors when play is clicked; changing
	/// it needs a matching handler on a parent.
	/// </summary>
	public string					onSelectedMessage = "OnChallengeSelected";
	

	void Start()
	{
		// The handler passes this row's GameObject, not the button, as the message argument.
		UIEventListener.Get(btnPlay).onClick					= delegate(GameObject go) 
		{
			SendMessageUpwards										(onSelectedMessage, gameObject);
		};

	}
	
	
	public ChallengeDescription Descriptor
	{
		get{return _descriptor;}
	}

	public bool IsRecovery
	{
		get{return timer.activeSelf && timer.GetComponent<SyncroTimer>().enabled;}
	}
	public bool IsLocked

	{
		get{return icoLocked.activeSelf;}
	}
	
	/// <summary>
	/// When the challenge has more matches than prize entries, shows how many wins are needed; for
	/// 5 matches and 3 prizes, wins is 5 - 3 + 1 = 3 and the plural text key is used. Without a
	/// txt_info child it does nothing.
	/// </summary>
	private void ShowInfo(bool show)
	{
		Transform info													= transform.FindChild("txt_info");
		
		if (info != null)
		{
			if (show)
			{
				if (_descriptor.num_matches > _descriptor.realPrizes.Length)
				{
					info.gameObject.SetActive							(true);
					var wins											= _descriptor.num_matches - _descriptor.realPrizes.Length + 1;
					
					if (wins == 1)
					{
						UITools.SetLocalizedFormattedText				(info.gameObject, "TXT_WinRequired", new object[]{wins});
					}
					else
					{
						UITools.SetLocalizedFormattedText				(info.gameObject, "TXT_WinsRequired", new object[]{wins});
					}
				}
				else
				{
					info.gameObject.SetActive							(false);
				}
			}
			else
			{
				info.gameObject.SetActive								(false);
			}
		}
	}
	
	public void SetUnlocked()
	{
		btnPlay.SetActive												(true);
		btnPlay.GetComponentInChildren<UIImageButtonEx>().isEnabled		= true;
		btnPlay.GetComponentInChildren<UILabel>().enabled				= true;
		btnPlay.GetComponentInChildren<FlexiButton>().SetLocalizedText	("TXT_confirm");
		timer.SetActive													(false);
		ShowInfo														(true);
	}


	public void SetLocked()
	{
		icoLocked.SetActive												(true);
		timer.SetActive													(false);
		btnPlay.SetActive												(true);
		btnPlay.GetComponentInChildren<UIImageButtonEx>().isEnabled		= false;
		btnPlay.GetComponentInChildren<UILabel>().enabled				= false;
		ShowInfo														(false);
	}

	public void SetCompleted()
	{
		icoLocked.SetActive												(false);
		timer.SetActive													(false);
		btnPlay.SetActive												(false);
		ShowInfo														(false);
	}

	public void SetRecovery()
	{
		ShowInfo														(false);
		icoLocked.SetActive												(false);
		timer.SetActive													(true);
		btnPlay.SetActive												(true);
		btnPlay.GetComponent<UIImageButtonEx>().isEnabled				= true;
		btnPlay.GetComponent<FlexiButton>().SetLocalizedText			("TXT_fight_now");
		btnPlay.GetComponentInChildren<UILabel>().enabled				= true;
		
		// Looks up this challenge by id in the current character's list to get its unlock date;
		// First throws if no entry has a matching id.
		var boxer													= CharacterManager.CurrentCharacter();
		DateTime t													= System.Linq.Enumerable.First(Singleton<ChallengeManager>.Instance.GetChallengesArray(boxer), c => c.Description.id == _descriptor.id).UnlockDate;
		
		// The callback is set before the timer starts, so when the unlock date arrives the row
		// switches to its unlocked state.
		timer.GetComponentInChildren<SyncroTimer>().OnTimerComplete     = SetUnlocked;
		
		timer.GetComponentInChildren<SyncroTimer>().StartTimer (t);
	}

	public void SetAvailable(bool available)
	{
		timer.SetActive													(false);
		icoLocked.SetActive												(false);
		// An unavailable row hides the play button but still shows the wins-required info.
		if (available == true)
		{
			btnPlay.SetActive											(true);
			btnPlay.GetComponentInChildren<UIImageButtonEx>().isEnabled	= true;
			btnPlay.GetComponent<FlexiButton>().SetLocalizedText		("TXT_confirm");
			btnPlay.GetComponentInChildren<UILabel>().enabled			= true;
		}
		else
		{
			btnPlay.SetActive											(false);
		}
		
		ShowInfo														(true);
	}
	
	
	public void SetRunning()
	{
		btnPlay.SetActive												(true);
		btnPlay.GetComponentInChildren<UIImageButtonEx>().isEnabled		= true;
		btnPlay.GetComponentInChildren<FlexiButton>().SetLocalizedText	("TXT_continue");
		btnPlay.GetComponentInChildren<UILabel>().enabled				= true;
		
		ShowInfo														(false);

	}

	public virtual void RefreshData(ChallengeItemData arena)
	{		
		_descriptor														= arena.desc;
		
		// The Fill methods run before a state is chosen; FillWinnings indexes realPrizes[0], so
		// the description needs at least one prize.
		FillDescription													();
		FillCosts														();
		FillWinnings													();

		// Flags are checked in priority order, so a locked row is shown as locked even if other
		// flags are also set.
		if (arena.locked)
		{
			SetLocked													();
		}
		else if (arena.completed)
		{
			SetCompleted												();
		}
		else if (arena.recovery)
		{
			SetRecovery													();
		}
		else if (arena.running)
		{
			SetRunning													();
		}
		else
		{
			SetAvailable												(arena.available);
		}
	}

	public virtual void FillDescription()
	{
		UITools.SetLocalizedText										(transform, "txt_challengeTitle", _descriptor.id);
	}

	public virtual void FillWinnings()
	{
		UITools.FillCreditsGain											(winnings, _descriptor.realPrizes[0].coins, _descriptor.realPrizes[0].gems);
	}


	public virtual void FillCosts()
	{
		UITools.SetLabelDecrement										(energy, "txt_boxer_energy", _descriptor.realEnergy);
	}

}
