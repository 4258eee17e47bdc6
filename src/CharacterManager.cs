/*
 * Keeps the player's boxers and their market sales in one shared instance: an id lookup holding
 * every known character, a roster of those not on sale, the full sale list and the subset of sales
 * with running timers. SynchronizeCharacters returns a command whose completion parses characters
 * first, then sales, then training and energy. Sales resolve character ids through the lookup, so
 * that order is required. When a sale's timer fires, the sale leaves the active list and the
 * server is asked for its status, which marks it sold, marks it expired and raises OnSalesChanges,
 * or re-arms a timer. Initialize must run before CreateCharacter.
 */
using System;
using System.Collections.Generic;
using BC_Json;
using UnityEngine;
public class CharacterManager : Singleton<CharacterManager>
{
    /// <summary>
    /// Both stay null until Initialize copies them from the game database; CreateCharacter reads
    /// both.
    /// </summary>
    private XpTable xpTable;
    private GameConfiguration config;

    private CharacterBaseMarketplace _baseMarketplace;
    private CharacterList _characterList;
    private CharacterSales _sales;
    private WorldMarketplace _worldMarketplace;
    /// <summary>
    /// Holds every parsed character, including those on sale, while the roster gets only characters
    /// not on sale; Sold removes entries.
    /// </summary>
    private Dictionary<string, Character> _lookup;
    /// <summary>
    /// Subset of the sale list whose timers are running; entries are only added through
    /// AddToActiveSales.
    /// </summary>
    private List<CharacterOnSale> _activeSales;
    private VisualItemChanger _visualChanger;

    /// <summary>
    /// Raised after a sale is added, returned to the gym, sold, or reported expired by the server.
    /// </summary>
    public event Action OnSalesChanges;
    public CharacterManager()
    {
        _baseMarketplace = new CharacterBaseMarketplace();
        _worldMarketplace = new WorldMarketplace();
        _lookup = new Dictionary<string, Character>(16);
        _activeSales = new List<CharacterOnSale>(16);
        _characterList = new CharacterList();
        _visualChanger = new VisualItemChanger();
        _sales = new CharacterSales();
    }

    public void Initialize()
    {
        xpTable = GameDatabase.Instance.XpChart;
        config = GameDatabase.Instance.Configuration;
    }

    public static Character CreateCharacter()
    {
        // Without a prior Initialize, config is null and reading energyMax throws a
        // NullReferenceException.
        return new Character(CharacterManager.Instance.xpTable, CharacterManager.Instance.config.energyMax, CharacterManager.Instance.config.energyRechargeRate);
    }
    public static Character CurrentCharacter()
    {
        // Returns null when no instance exists; CurrentCategory has no such guard and also needs a
        // selection.
        if ( CharacterManager.Instance != null )
        return CharacterManager.Instance._characterList.currentSelect;
        else
        return null;
    }
    public static string CurrentCategory()
    {
        return CharacterManager.Instance._characterList.currentSelect.Weight;
    }
    public static void SetCurrent(Character current)
    {
        Character old = CharacterManager.Instance._characterList.currentSelect;
        CharacterManager.Instance._characterList.currentSelect = current;
        // The event is published and the id persisted only on a real change, so the next
        // LoadSelection restores this boxer.
        if (current != old)
        {
            EventPublisher.Instance.notifyEvent(GameEvent.CHARACTER_SELECTION_CHANGED);
            PlayerData.Instance.LocalData.SetString("CurrentBoxer", current.id);
        }
    }

    public CharacterBaseMarketplace BaseMarketplace { get { return _baseMarketplace; } }
    public WorldMarketplace WorldMarket { get { return _worldMarketplace; } }
    public CharacterList Characters { get { return _characterList; } }
    public CharacterSales Sales { get { return _sales; } }

    public Character GetCharacterById( string characterId  )
    {
        Character result;
        // Unknown ids log a warning and return null instead of throwing.
        if (_lookup.TryGetValue(characterId, out result))
            return result;
        Debug.LogWarning("Character " + characterId + " not found");
        return null;
    }

    public int GetMaxBoxerLevel()
    {
        // Starts at 0, so an empty roster yields 0; only roster entries are scanned, so boxers on
        // sale are not counted.
        int maxLevel = 0;
        foreach( Character c in Characters )
        {
            if (c.level > maxLevel)
                maxLevel = c.level;
        }
        return maxLevel;
    }

    public void BackToGym(CharacterOnSale onSale)
    {
        // Removing from the sale list also clears the record's IsOnSale flag.
        _characterList.InsertCharacter(onSale.character);
        _sales.Remove(onSale);
        if (OnSalesChanges != null)
            OnSalesChanges();
    }

    public VisualItemChanger VisualChanger { get { return _visualChanger; } }

    public void AddToSales(CharacterOnSale onSale)
    {
        // Insert sets IsOnSale; AddToActiveSales then starts the timer and marks the sale active.
        _sales.Insert(onSale);
        AddToActiveSales(onSale);
        if (OnSalesChanges != null)
            OnSalesChanges();
    }

    public void AddCharacter( Character character )
    {
        _characterList.AddCharacter(character);
        // Dictionary.Add throws an ArgumentException if the id is already present.
        _lookup.Add(character.id, character);
    }

    private void AddToActiveSales( CharacterOnSale onSale )
    {
        // The timer is named by the sale id, which is how OnSaleExpired finds the sale again.
        onSale.timer = TimerManager.Instance.AddTimer(onSale.saleId, onSale.endDate);
        onSale.timer.onCompleted += OnSaleExpired;
        onSale.IsActive = true;
        _activeSales.Add(onSale);
    }

    public void Sold(CharacterOnSale onSale)
    {
        _sales.Remove(onSale);
        _activeSales.Remove(onSale);
        // Once removed from the lookup, GetCharacterById no longer finds the character; the other
        // managers then drop its challenges and pending activities.
        _lookup.Remove(onSale.character.id);
        ChallengeManager.Instance.RemoveBoxerChallenges(onSale.character);
        TrainingManager.Instance.CancelPendingActivities(onSale.character);
        MiniGameManager.Instance.CancelPandingActivities(onSale.character);
        if (OnSalesChanges != null)
            OnSalesChanges();
    }

    public int TotalSalesCount { get { return _sales.Count; } }

    public void ResetState()
    {
        // Empties every collection and ends any visual edit, leaving the manager ready for a fresh
        // server load.
        _sales.Clear();
        _activeSales.Clear();
        _characterList.Clear();
        _baseMarketplace.Clear();
        _lookup.Clear();
        _visualChanger.EndEdit();
    }

    private void OnSaleExpired(ManagedTimer timer)
    {
        // find sale
        int index = _activeSales.FindIndex(obj=>obj.saleId == timer.Name);
        // A sale no longer in the active list, for example one already sold, gives -1 and nothing
        // happens.
        if (index >= 0)
        {
            CharacterOnSale sale = _activeSales[index];
            // Removed before the server check; the server's answer may add it back through
            // AddToActiveSales.
            _activeSales.RemoveAt(index);
            CheckSaleStatusOnServer(sale);
        }
    }
    
    public void LoadSelection()
    {
        // Selection order: the stored id if it is in the lookup, otherwise the first roster entry,
        // otherwise null.
        Character current = null;
        // get character stored in the local data
        if( PlayerData.Instance.LocalData.HasKey("CurrentBoxer") )
        {
            string boxerId = PlayerData.Instance.LocalData.GetString("CurrentBoxer");
            if( boxerId != null && boxerId != string.Empty )
            {
                // The lookup also holds characters on sale, so a stored boxer that is now on sale
                // can still be selected.
                _lookup.TryGetValue(boxerId, out current);
            }
        }

        // if not found just get the first boxer
        if( current == null && _characterList.Count > 0)
        {
            current = _characterList.Get(0);
            // Persisted so the next load picks the same fallback boxer.
            PlayerData.Instance.LocalData.SetString("CurrentBoxer", current.id);
        }
        _characterList.currentSelect = current;
    }
    
    #region Server Sync
    public AsyncCommand SynchronizeCharacters()
    {
        // Not sent here, so the caller must send it; SynchronizeMarket sends its own command.
        AsyncCommand Command = new ChallengeCommand(HttpVerb.Get, "/me/characters");
        Command.OnComplete += OnCharactersData;
        return Command;
    }

    public AsyncCommand SynchronizeMarket()
    {
        // Old market timers are dropped before fetching; OnMarketData registers the new ones after
        // parsing.
        if (_baseMarketplace != null)
            _baseMarketplace.UnregisterTimers();

        AsyncCommand Command = new ChallengeCommand(HttpVerb.Get, "/marketplace/base/market");
        Command.OnComplete += OnMarketData;
        Command.Send();
        return Command;
    }

    public void Update()
    { 
        // One timestamp serves the whole pass, so every boxer is updated against the same moment.
        DateTime now = ChallengeClient.Now;
        long nowTicks = DateTimeUtils.Ticks(now);
        foreach (Character character in _characterList)
        {            
            if (!character.isOnSale)
            {
                // Recharge returns the units gained; only a positive gain is reported to
                // analytics.
                int recharged = character.energy.Recharge(nowTicks);
                if (recharged > 0)
                {
                    Analytics.Source("energy", recharged,
                        "EnergyShop", character.Weight + "RechargeEnergy");
                }
                character.UpdateInjured(now);                
            }
        }
    }
  
    private void ParseSales( IList<object> jsonData )
    {
        DateTime now = ChallengeClient.Now;
        foreach( object obj in jsonData)
        {
            CharacterOnSale data = new CharacterOnSale();
            data.ParseFromJSON(obj);
            // The indexer throws KeyNotFoundException for an unknown id, so ParseCharacterData
            // must have run first.
            data.character = _lookup[data.characterId];
            // Example: an endDate of 10:00 with now at 09:59 makes the sale active, and a timer
            // starts unless it is already sold.
            data.IsActive = now < data.endDate;
            _sales.Insert(data);
            if (data.IsActive && !data.IsSold)
                AddToActiveSales(data);
        }
    }

    private void ParseCharacterData( IList<object> jsonData)
    {
        if( jsonData != null)
        { 
            for( int i = 0; i < jsonData.Count; i++)
            {
                // Characters on sale go into the lookup only, not into the roster.
                Character character = utils.ParseCharacter(jsonData[i] as JsonObject, true, true);
                _lookup.Add(character.id, character);
                if (!character.isOnSale)                
                {
                    _characterList.AddCharacter(character);
                }
            }
            _characterList.Sort();
        }
    }

    private void ParseTraining( JsonObject data )
    {
        if (data.ContainsKey("trainings"))
            TrainingManager.Instance.SynchronizeTrainingActivities(data["trainings"]);
        if (data.ContainsKey("minigames"))
            MiniGameManager.Instance.ParseMinigameStatus(data["minigames"]);
    }

    private void ParseEnergy(object data)
    {
        // The map is keyed by character id; unknown ids are skipped, and each value is reported to
        // analytics as recharged energy.
        Dictionary<string,object> energyInfo = data as Dictionary<string,object>;

        if (energyInfo != null)
        {             
            foreach( KeyValuePair<string,object> kv in energyInfo)
            {
                Character character;
                if (_lookup.TryGetValue(kv.Key, out character))
                {     
                    int energy = utils.ParseInt(kv.Value);
                    Analytics.Source("energy", energy, "EnergyShop", character.Weight + "RechargeEnergy");
                }
            }
        }
    }

    private void OnCharactersData( AsyncCommand cmd )
    {
        // Character data must be parsed before sales, which resolve their characters through the
        // lookup.
        JsonObject result = cmd.GetJsonObject();           
        ParseCharacterData(result.GetList("characters"));
        ParseSales(result.GetList("sales"));
        ParseTraining( result );
        if (result.ContainsKey("energy"))
            ParseEnergy(result["energy"]);
    }

    private void OnMarketData( AsyncCommand cmd )
    {
        // Clear, parse, then register, so timers exist only for the freshly parsed market.
        _baseMarketplace.Clear();
        _baseMarketplace.ParseFromJSON(cmd.Result);
        _baseMarketplace.RegisterTimers();
    }

    private void CheckSaleStatusOnServer(CharacterOnSale activity)
    { 
        ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Get, "/marketplace/sales/status");
        cmd.SetArg("sale_id", activity.saleId);
        cmd.background = true;// private command (no UI blocking)
        cmd.Send();
        // Outcomes: "sold" only sets IsSold and the record stays in the sale list; "expired"
        // deactivates and notifies listeners; any other status re-arms a timer with the same end
        // date.
        cmd.OnComplete += (obj) =>
            {
                JsonObject result = obj.GetJsonObject();
                string status = result.ParseString("status");
                if (status == "sold")
                {
                    activity.IsSold = true;
                }
                else if( status == "expired")
                {
                    activity.IsActive = false;
                    if( OnSalesChanges != null )
                        OnSalesChanges();
                }
                else
                {
                    AddToActiveSales(activity);
                }
            };
    }
    #endregion

    /// <summary>
    /// A failed verification logs and returns the template unchanged. Otherwise the code is decoded
    /// into a configuration, then model, width and depth scale, head, hair, beard, brows, eyes and
    /// bodyness are replaced with random picks. The picks are bounded by the category's generation
    /// parameters and the race's arrays. Race, hair colour, visual items and height scale keep
    /// their decoded values before the result is encoded again.
    /// </summary>
    public CustomConfigurationCode GenerateCodeFromTemplate(string category, string codeTemplate, BoxerConfig boxerConfig, bool randomize = false)
    {
        CustomConfigurationCode code = new CustomConfigurationCode { code = codeTemplate };
        if (!code.Verify(boxerConfig))
        {
            DbgUtil.Error("INVALID CUSTOMIZATION CODE (failed verification");
            return code;
        }
        CharacterCustomConfiguration config = new CharacterCustomConfiguration();
        RaceConfiguration race = boxerConfig.config.races[code.GetRaceIndex()];
        config.head = race.heads[code.GetHeadIndex()];
        config.hairs = race.hairs[code.GetHairsIndex()];
        config.beard = race.beardsModels[code.GetBeardIndex()];
        config.eyesbrown = race.eyesbrown[code.GetHairBrownsIndex()];
        config.race = race.name;
        config.model = boxerConfig.config.models[code.GetModelIndex()];
        config.bodyness = boxerConfig.config.bodyness[code.GetBodynessIndex()];
        config.bodytype = boxerConfig.config.bodynessBinding[code.GetBodynessIndex()];
        config.eyes = boxerConfig.config.eyesTextures[code.GetEyesIndex()];
        config.hairColor = code.GetHairDiffuse();
        config.scale = code.GetScale();
        config.visual = code.DecodeVisualConfiguration(category);

        if (randomize)
            UnityEngine.Random.seed = (int) System.DateTime.Now.Ticks;

        CharacterAttributes.GenParams genParams = CharacterAttributes.genParams[category];
        if (genParams.models.Length > 1)
        {
            // The integer Random.Range excludes its upper bound, so every index stays inside the
            // array.
            config.model = genParams.models[UnityEngine.Random.Range(0, genParams.models.Length)];                
        }
        else
        {
            config.model = genParams.models[0];
        }

        // Example: with scaleMin 0.5 and scaleMax 1.5, a sample of 1.0 gives 0.5, and Lerp yields
        // 1.0; Mathf.Lerp clamps t to [0,1], so results stay within 0.75 to 1.25.
        float scaleDt = UnityEngine.Random.Range(genParams.scaleMin, genParams.scaleMax) - 0.5f;
        float scaleRd = Mathf.Lerp(0.75f, 1.25f, scaleDt);
        
        config.scale.x = scaleRd;
        config.scale.z = scaleRd;
        config.head = race.heads[UnityEngine.Random.Range(0, race.heads.Length)];
        config.hairs = race.hairs[UnityEngine.Random.Range(0, race.hairs.Length)];
        config.beard = race.beardsModels[UnityEngine.Random.Range(0, race.beardsModels.Length)];
        config.eyesbrown = race.eyesbrown[UnityEngine.Random.Range(0, race.eyesbrown.Length)];
        config.eyes = boxerConfig.config.eyesTextures[UnityEngine.Random.Range(0, boxerConfig.config.eyesTextures.Length)];
        // A single index picks both bodyness and its binding so the two stay paired.
        int bodyNessIndex = UnityEngine.Random.Range(0, boxerConfig.config.bodyness.Length);
        config.bodyness = boxerConfig.config.bodyness[bodyNessIndex];
        config.bodytype = boxerConfig.config.bodynessBinding[bodyNessIndex];

        return CustomConfigurationCode.Create(config, boxerConfig);
    }
}
