/*
 * Top bar for the selected character: name and alias, weight class, stats panel, energy bar, level
 * bar, belts and a snapshot of the boxer. It registers for character events on Start and routes
 * each one to the narrowest update, playing the XP gain sound on level XP and energy changes. An
 * event that arrives while the bar is inactive only marks it dirty. RefreshContents, sent when
 * StatusBarChooser shows the bar, then redraws everything once Start has run.
 */
using UnityEngine;

public class StatusBar : MonoBehaviour, EventPublisher.Listener
{
    public GameObject statsPanel;
	public GameObject energyBar;
    public GameObject levelBar;
    public GameObject txtBoxerName;
	public GameObject txtBoxerCategory;
    public GameObject boxerTexture;

    public BeltsList belts;

    public AudioClip xpGainClip;

	private Character _currentCharacter;
    private bool dirty;
    bool started;

    #region EventPublisher.Listener implementation

    public void OnPublisherEvent(GameEvent eventMask, params object[] param)
    {       
        if (!gameObject.activeSelf)
        {
            // The event payload is dropped; the later full refresh replaces it.
            dirty = true;
            return;
        }

        // NONE is also handled as a full refresh, although Start does not register for it.
        if (eventMask == GameEvent.NONE || eventMask == GameEvent.CHARACTER_SELECTION_CHANGED)
            RefreshCharacter();
        else if (eventMask == GameEvent.CHARACTER_STATS_CHANGED)
        {
            UpdateCharacterStats();
        }
        else if(eventMask == GameEvent.CHARACTER_LEVEL_XP_CHANGED)
        {
            // param[0] carries the level XP gained, and the character's Weight is passed as the XP
            // chart key.
            int xpGain = (int) param[0];
            levelBar.GetComponent<StatBarAnimation>().SetNewValue(_currentCharacter.Weight, _currentCharacter.levelXp, xpGain, _currentCharacter.maxLevel);

            // The training lock markers are re-read after both level XP and training XP events.
            statsPanel.GetComponent<StatsPanel>().SetTrainingLocked(_currentCharacter.HasTrainingLocked());
            
            NGUITools.PlaySound(xpGainClip);
        }        
        else if(eventMask == GameEvent.CHARACTER_TRAINING_XP_CHANGED)
        {
            statsPanel.GetComponent<StatsPanel>().SetTrainingLocked(_currentCharacter.HasTrainingLocked());
        }       
        else if(eventMask == GameEvent.CHARACTER_ENERGY_CHANGED)
        {
            // param[0] is the energy value passed on to EnergyBar.
            int energy = (int)param[0];
            energyBar.GetComponent<EnergyBar>().EnergyChanged(_currentCharacter, energy);
            
            NGUITools.PlaySound(xpGainClip);
        }
        else if (eventMask == GameEvent.CHARACTER_BELTS_CHANGED)
        {
            // Only the newest belt is animated here, while FillBelts redraws all of them.
            belts.OnNewBelt(_currentCharacter);
        }
        else if (eventMask == GameEvent.CHARACTER_NAME_CHANGED)
        {
            FillCharacterInfo();
        }
    }

    public void UpdateCharacterStats()
    {
        statsPanel.GetComponent<StatsPanel>().RefreshData(_currentCharacter);
    }

    public void FillBelts()
    {
		// BeltsList is looked up among the children of the belts reference.
		belts.GetComponentInChildren<BeltsList>().RefreshData(_currentCharacter);
    }
    #endregion

    // Use this for initialization
    void Start () 
    {
        EventPublisher.Register(this, 
                                GameEvent.CHARACTER_SELECTION_CHANGED,
		                        GameEvent.CHARACTER_STATS_CHANGED, 
		                        GameEvent.CHARACTER_ENERGY_CHANGED,
		                        GameEvent.CHARACTER_TRAINING_XP_CHANGED,
                                GameEvent.CHARACTER_LEVEL_XP_CHANGED,
                                GameEvent.CHARACTER_BELTS_CHANGED,
                                GameEvent.CHARACTER_NAME_CHANGED);

        // started is set only after this first fill; until then RefreshContents does nothing.
        RefreshCharacter();
        started = true;
    }

    void OnDestroy()
    {
        EventPublisher.Unregister(this);
    }

    void RefreshContents()
    {
        if (dirty && started)
            RefreshCharacter();
    }

    void RefreshLevel()
    {
        levelBar.GetComponent<LevelBar>().RefreshData(_currentCharacter);
    }

    void RefreshCharacter()
    {
        // Without PlayerData nothing is filled, but in the editor the snapshot is still drawn,
        // showing the placeholder when no character has been picked.
        if (Singleton<PlayerData>.Instance != null)
        {
            _currentCharacter = CharacterManager.CurrentCharacter();
            FillCharacterInfo();
            FillCharacterStats();
            FillBelts();
            RefreshLevel();
            RefreshSnapshot();
        }
        else if (Application.isEditor)
        {
            RefreshSnapshot();
        }
        // Cleared in every branch, so one refresh settles any number of missed events.
        dirty = false;
    }

    void CharacterSelectionChanged()
    {
        RefreshCharacter();
    }

    void RefreshSnapshot()
    {
        if (_currentCharacter != null)
        {
            boxerTexture.SetActive(true);
            boxerTexture.GetComponent<BoxerSnapTexture>().SetBoxer(_currentCharacter.customization);
        }
        else
        {
            boxerTexture.GetComponent<BoxerSnapTexture>().SetPlaceholder();
        }
    }

    void FillCharacterInfo()
    {
        if(_currentCharacter != null)
        {
			// Shows name and alias as Name "Alias".
			UITools.SetFormattedText(txtBoxerName, "{0} \"{1}\"", _currentCharacter.Name, _currentCharacter.Alias);
			UITools.SetLocalizedText(txtBoxerCategory, _currentCharacter.Weight, 0);
        }
        else
        {
            UITools.SetEmptyText(txtBoxerName);
            UITools.SetEmptyText(txtBoxerCategory);
        }
    }

    void FillCharacterStats()
    {

        statsPanel.GetComponent<StatsPanel>().RefreshData(_currentCharacter);
        if(_currentCharacter != null)
        {
            statsPanel.GetComponent<StatsPanel>().SetTrainingLocked(_currentCharacter.HasTrainingLocked());
        }
		energyBar.GetComponent<EnergyBar>().RefreshData(_currentCharacter);
        levelBar.GetComponent<LevelBar>().RefreshData(_currentCharacter);
    }
}
