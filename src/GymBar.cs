/*
 * Fills the gym side of the top bar: profile picture, player name, belt totals per tier, owned
 * boxer count and gym power. Start registers for Facebook login and logout and for character
 * bought and on-sale events, then fills everything once. Later events refresh either the picture
 * or the gym power and boxer count. Events that arrive while the bar is inactive are dropped;
 * RefreshContents, sent when StatusBarChooser shows the bar again, redraws the picture, the
 * details and the gym power.
 */
using UnityEngine;

public class GymBar : MonoBehaviour, EventPublisher.Listener
{
    public UILabel playerName;
    public FbPicture picture;

    public UILabel boxer_counter;
    public UILabel bronze_counter;
    public UILabel silver_counter;
    public UILabel gold_counter;

    bool started;


    #region EventPublisher.Listener implementation
    public void OnPublisherEvent (GameEvent eventID, params object[] param)
    {
        // An inactive bar ignores events entirely, and nothing is queued for later.
        if (!gameObject.activeSelf)
            return;
        
        if (eventID == GameEvent.FB_LOGINEVENT ||
            eventID == GameEvent.FB_LOGOUTEVENT)
        {
            UpdateProfilePicture();
        }   
        else
        {
            UpdateGymPower();
            UpdateBoxers();
        }
    }
    #endregion

    // Use this for initialization
    void Start () 
    {
	    EventPublisher.Register(this, GameEvent.FB_LOGINEVENT, GameEvent.FB_LOGOUTEVENT, 
                                      GameEvent.CHARACTER_BOUGTH, GameEvent.CHARACTER_ON_SALE);
        // Set before the first fill, so RefreshContents works from here on; before Start it does
        // nothing.
        started = true;
        UpdateProfilePicture();
        UpdatePlayerDetails ();
        UpdateGymPower();
        UpdateBoxers();
    }

    void UpdateProfilePicture()
    {       
        if (FacebookWrapper.isLoggedIn)
        {
            picture.SetPictureForProfile(FacebookWrapper.CurrentUser);
        }    
        else
        {
            picture.SetPlaceholder();
        }    
    }


    void OnDestroy()
    {
        EventPublisher.Unregister(this);
    }

    void RefreshContents()
    {
        if (started)
        {
            UpdateProfilePicture();
            UpdatePlayerDetails();  
            UpdateGymPower();
        }      
    }

    void UpdatePlayerDetails()
    {                
        UITools.SetLabelText(playerName,Singleton<PlayerData>.Instance.Player.playerName, toLower:true); 

        UITools.SetLabelValue(bronze_counter, Singleton<PlayerData>.Instance.Stats.getTotalBronzeBelts());
        UITools.SetLabelValue(silver_counter, Singleton<PlayerData>.Instance.Stats.getTotalSilverBelts());
        UITools.SetLabelValue(gold_counter, Singleton<PlayerData>.Instance.Stats.getTotalGoldBelts());                
    }

    void UpdateBoxers()
    {
        UITools.SetLabelValue(boxer_counter, Singleton<CharacterManager>.Instance.Characters.Count);
    }

    void UpdateGymPower()
    {        
        // Writes to the label at child path GymPower/value under this bar.
        UITools.SetLabelText(this.transform,"GymPower/value",Singleton<PlayerData>.Instance.gymPower.ToString(),forceChange:false);                        
    }
}
