/*
 * UI component showing a boxer's name, alias, category, nation and flag, with level, belts and
 * stats sub-panels. A button toggles between the stats view and the description view. RefreshData
 * must run before the stats view opens, because the career panel reads the stored character.
 * Opening stats sends one analytics event, chosen first by a running tutorial and then by the
 * screen found on the menu stack.
 */
using UnityEngine;

public class CharacterSelectionDetails : MonoBehaviour
{
    GameObject btnStats;
    bool statsShown;
    Character character;

    public Character boxer { get { return character; } }

    // Use this for initialization
    void Start()
    {
        // Expects a child named "ibtn_stat"; the click handler flips the current state.
        btnStats = transform.FindChild("ibtn_stat").gameObject;
        statsShown = false;

        UIEventListener.Get(btnStats).onClick = delegate(GameObject go)
        {
            ToggleStats(!statsShown);
        };
        ShowStatsPanel(false);
    }

    public void RefreshData(Character currentCharacter)
    {
        character = currentCharacter;
        // Each refresh returns to the description view.
        ToggleStats(false);
        UITools.SetLabelText(this.transform, "info/txt_name", character.Name, false);
        UITools.SetLabelText(this.transform, "info/txt_nickname", character.Alias, false);
        UITools.SetLocalizedText(this.transform, "info/txt_category", character.Weight);
        UITools.SetLocalizedText(this.transform, "info/txt_country", character.Nation);
        // The NationsMap indexer throws for an unknown nation; the exception is caught, the nation
        // is logged and the flag is left unchanged.
        try
        {
            UITools.ChangeSpriteAtPath(this.transform, "info/img_country/image"
             , GameDatabase.Instance.NationsMap[character.Nation].icon, false);
        }
        catch (System.Exception)
        {
            DbgUtil.Error(character.Nation);
        }
        GetComponentInChildren<StatsPanel>().RefreshData(character);
        GetComponentInChildren<LevelBar>().RefreshData(character);
        GetComponentInChildren<BeltsList>().RefreshData(character);
        
    }

    void ToggleStats( bool showStats )
    {
        statsShown = showStats;
        ShowStatsPanel(statsShown);
        ShowDescriptionPanel(!statsShown);
        if (showStats)
        { 
            // Reads the menu stack entry at depth 1 to name the screen for analytics; the tutorial
            // checks take precedence over it.
            GameObject current = UIManager.Instance.menuStack.GetBack(1);
            if( SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
            {
                Analytics.SendOptionalEvent(Analytics.EventArea.NULL, "TUTORIAL", "Step12.1.1_op_StatsOpponent");
            }
            else if (SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.IsRunning)
            {
                Analytics.SendOptionalEvent(Analytics.EventArea.NULL, "TUTORIAL", "Fight_Step7.1_op_StatsOpponent");
            }
            else if( current.name == "BetDetails" )
            {
                Analytics.SendDesignEvent(Analytics.EventArea.GP, "BET_OPPONENT_INFO", "Stats");
            }
            else if (current.name == "MatchSelection")
            {
                Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_OPPONENT_INFO", "Stats");
            }
            else if (current.name == "FriendsArenaMatchSelection")
            {
                Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_OPPONENT_INFO", "Stats");
            }
            else if (current.name == "MarketBuyWorld")
            {
                Analytics.SendDesignEvent(Analytics.EventArea.GP, "MARKET_WORLD", "Boxer_Info", "Stats");
            }
            else if (current.name == "FriendsList")
            {
                Analytics.SendDesignEvent(Analytics.EventArea.GP, "FRIENDS", "Friends", "FriendDetails", "Stats");
            }
            else
            {
                Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER", "Stats");
            }
        }        
    }

    void ShowStatsPanel( bool show )
    {
        if (show)
        {
            transform.FindChild("statistics").gameObject.SetActive(true);
            // The career panel is refreshed only when the stats view is shown.
            this.GetComponentInChildren<CharacterCareerPanel>().RefreshData(character);
            
        }
        else
        {
            transform.FindChild("statistics").gameObject.SetActive(false);
        }
    }

    void ShowDescriptionPanel( bool show )
    {
        // The description view consists of the info, level and belts children, shown or hidden
        // together.
        transform.FindChild("info").gameObject.SetActive(show);
        transform.FindChild("level").gameObject.SetActive(show);
        transform.FindChild("belts").gameObject.SetActive(show);
    }
}
