/*
 * Tracks network reachability as a singleton component. On Android it starts a native plugin and
 * asks it for a connection type string, which getReachability maps to a Unity NetworkReachability
 * value. The value is read once in Start and changes later only through OnConnectionChanged, which
 * raises onConnectionChanged when the mapped value differs. The static hasInternetConnection falls
 * back to Application.internetReachability when no instance exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Reachability : SingletonMonobehavior<Reachability>
{
    const string TYPE_2G       = "2G";
    const string TYPE_3G       = "3G";
    const string TYPE_4G       = "4G";
    const string TYPE_CELL     = "cellular";

    const string TYPE_ETHERNET = "ethernet";
    const string TYPE_WIFI     = "wifi";
    const string TYPE_NONE     = "none";

    const string TYPE_UNKOWN   = "unknown";


    NetworkReachability _reachability;
    readonly HashSet<string> cellularTypes =  new HashSet<string>{ TYPE_CELL, TYPE_2G, TYPE_3G, TYPE_4G };
    readonly HashSet<string> validTypes =  new HashSet<string>{ TYPE_CELL, TYPE_2G, TYPE_3G, TYPE_4G, TYPE_NONE, TYPE_ETHERNET, TYPE_WIFI, TYPE_UNKOWN };

    AndroidJavaClass _androidPluginClass;

    public event Action<NetworkReachability> onConnectionChanged;

    void Start()
    {
        Initialize();
        UpdateConnectionStatus();
    }

    public bool HasInternetConnection 
    {
        get {
            return _reachability != NetworkReachability.NotReachable;
        }
    }

    public bool IsConnectedWithWIFI 
    {
        get {
            return _reachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public bool IsCarrierConnection 
    {
        get {
            return _reachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }
    }

    public static bool hasInternetConnection()
    {
        if ( Instance != null ) {
            return Instance.HasInternetConnection;
        }
        else if( Application.internetReachability == NetworkReachability.NotReachable ) {
            return false;
        }
        return true;
    }

    public static bool checkConnection()
    {
        // When the instance reports no connection, GameManager is told before false is returned;
        // without an instance, the check passes.
        if ( Instance != null ) {
            if( Instance.HasInternetConnection ) {
                return true;
            }
            GameManager.Instance.NoInternetConnection();
            return false;
        }
        return true;
    }

    void OnConnectionChanged (string connectionType)
    {
        NetworkReachability prev = getReachability( connectionType );
        // Listeners hear only real changes: a new type string that maps to the same value, such as
        // "3G" after "4G", raises nothing.
        if( _reachability != prev ) {
            _reachability = prev;
            if( onConnectionChanged != null ) {
                onConnectionChanged( _reachability );
            }
        }
    }

    void UpdateConnectionStatus()
    {
        _reachability = getReachability (GetConnectionStatus ());
    }

    /// <summary>
    /// Everything other than "none" and the four cellular strings maps to LocalAreaNetwork,
    /// including "wifi", "ethernet", "unknown", null and unrecognized strings.
    /// </summary>
    NetworkReachability getReachability( string connectionType  ) 
    {
        if (connectionType == TYPE_NONE) {
            return NetworkReachability.NotReachable;
        }
        
        if (cellularTypes.Contains (connectionType)) {
            return NetworkReachability.ReachableViaCarrierDataNetwork;
        }
        
        return NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    void Initialize()
    {
        // On other platforms no plugin is created, so GetConnectionStatus reports "none", which
        // maps to NotReachable.
        if( Application.platform != RuntimePlatform.Android ) {
            return;
        }

        // A failure to load or start the plugin is only logged, and the class then behaves as if
        // no plugin existed.
        try {
            _androidPluginClass = new AndroidJavaClass ("com.raldavia.reachability.Reachability");
            _androidPluginClass.CallStatic ("InitPlugin", new object[] { });
        }
        catch(System.Exception e){
            Debug.LogException(e);
        }
    }

    string GetConnectionStatus()
    {
        if( _androidPluginClass != null ) {
            return _androidPluginClass.CallStatic<string> ("getConnetionType", new object[] { } );

        }

        return TYPE_NONE;
    }

}
