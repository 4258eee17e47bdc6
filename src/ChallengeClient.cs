/*
 * Keeps one persistent client object that holds the login session and runs server commands through
 * a coroutine started in Start. Posted commands land in a foreground or a background queue. Each
 * frame, all background commands and, when no foreground command is running, the next foreground
 * one are initialized and moved into the running list. Every running command is executed once per
 * frame, and a finished one goes through CompletedJob, which updates the remote clock, raises the
 * command's events or ServerError, and calls Done. The sign-in methods send commands whose
 * handlers update PlayerData, open the session, report analytics and raise SigninSuccess or
 * SigninFailed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BC_Json;
using UnityEngine;
using System.Net.NetworkInformation;
//
// Challenge Manager Singleton
//

public class ChallengeClient : MonoBehaviour
{
	static ChallengeClient _instance = null;

	string _signinToken = null;

	bool _loggedIn;
	bool _dispatchCommands;
	bool _firstFBLogin;
	bool _firstLogin;
	bool _newUser;

	/// <summary>
	/// _commandQueue holds foreground commands, which are started one at a time; _backgroundQueue
	/// holds commands that are moved out in bulk each frame.
	/// </summary>
	LinkedList<AsyncCommand> 
		_commandQueue,
		_backgroundQueue;

	URLCache _cache;
	RemoteClock _serverTime;

	string _socialID = null;
	string _userID = null;
	string _serverUrl;
	List<AsyncCommand> _runningJobs;

	/// <summary>
	/// True when no foreground command is running; a foreground completion or ResetCommandQueue
	/// sets it again.
	/// </summary>
	bool _checkQueue;
	ClientConfig _clientConfig;

	public DebugOptions debug;
	
	public event Action SigninSuccess;
	public event Action<int, object> LinkCallback;
	public event Action<int> ServerError;
	public event Action<int> SigninFailed;
	public event Action<AsyncCommand> CommandStarted;
	public event Action<AsyncCommand> CommandCompletion;

	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// The name matters: PostCommand finds this object by it when called before the instance
		// has been stored.
		name = "ChallengeClient";
		_instance = this;
		_loggedIn = false;
		_dispatchCommands = true;

		_signinToken = null;
		_newUser = false;
		_firstFBLogin = false;
		_firstLogin = false;
		_checkQueue = true;

		_userID = null;
		_socialID = null;

		_commandQueue = new LinkedList<AsyncCommand>();
		_backgroundQueue = new LinkedList<AsyncCommand>();
		_runningJobs = new List<AsyncCommand>(16);

		_cache = new URLCache (3 << 20, "ChallengeCache");
	}
	
	void Start()
	{
		_serverTime = GetComponent<RemoteClock>();
		_clientConfig = ClientConfig.Instance;
		_serverUrl = "challenge-server.example";
		StartCoroutine(ProcessCommandQueue());
	}
	
	public static void PostCommand( AsyncCommand command )
	{
		// still not awaken
		if( !_instance )
		{
			GameObject clientObject = GameObject.Find("ChallengeClient");
			if( clientObject ) {
				_instance = clientObject.GetComponent<ChallengeClient>();
			}
		}

		// With no client found, the command is discarded and none of its events ever fire.
		if( _instance )
		{
			_instance.Post(command);
		}
	}
	
	public string Token
	{
		get { return _signinToken; }
		set { _signinToken = value; }
	}

	/// <summary>
	/// Reads through _instance, so it needs a client that has already awakened.
	/// </summary>
	public static DateTime Now 
	{
		get { return _instance.UtcNow(); }
	}
	
	public string UserId
	{
		get { return _userID; }
		set { _userID = value; }
	}
	
	public string SocialID
	{
		get { return _socialID; }
		set { _socialID = value; }
	}

	public URLCache cache
	{
		get { return _cache; }
	}

	public static ChallengeClient Instance 
	{
		get { return _instance; } 
	}
	
	public DateTime UtcNow()
	{
		// Without a RemoteClock on the same object, device UTC is used.
		if( _serverTime != null )
			return _serverTime.UtcNow;
		else
			return DateTime.UtcNow;
	}
	
	public string ServerUrl 
	{
		get { return _serverUrl; }
		set { _serverUrl = value; }
	}
	
	public ClientConfig Config 
	{
		get { return _clientConfig; }
	}
	
	public bool LoggedIn
	{
		get { return _loggedIn; }
	}

	public bool FirstFBLogin
	{
		get { return _firstFBLogin; }
	}

	public bool FirstLogin
	{
		get { return _firstLogin; }
		set { _firstLogin = value; }
	}

	public void OpenSession(JsonObject jsonData, string fbUserID, bool firstFBLogin, bool newUser)
	{
		_userID = jsonData.ParseString( "user_id" );
		_firstLogin = jsonData.ParseBool( "first_login" );
		_newUser = newUser;

		_firstFBLogin = firstFBLogin;
		_socialID = fbUserID;
		_loggedIn = true;
	}

	public void CloseSession()
	{
		_signinToken = null;
		_userID = null;
		_socialID = null;
		_loggedIn = false;
	}

	public void Post( AsyncCommand call )
	{
		if( call.background ) {
			_backgroundQueue.AddLast( call );
		}
		else
			_commandQueue.AddLast( call );
	}

	/// <summary>
	/// Pausing only stops new jobs from entering the running list; jobs already running keep
	/// executing each frame.
	/// </summary>
	public void Pause()
	{
		_dispatchCommands = false;
	}

	public void Resume()
	{
		_dispatchCommands = true;
	}

	public void ResetCommandQueue()
	{
		// Background commands still waiting in _backgroundQueue survive this, but background jobs
		// already running are dropped along with the foreground ones.
		_commandQueue.Clear();
		_runningJobs.Clear();
		// Reopens the foreground gate, since the cleared running job can no longer complete and
		// set it.
		_checkQueue = true;
	}

	public void RegisterNewUser (
		string	fbUserId = null, string fbAccessToken = null, string friend_id = null)
	{

		ChallengeCommand		cmd;

		// The access token alone picks the Facebook endpoint; the Facebook id and token are sent
		// only when both are given.
		if( fbAccessToken != null ) {
			cmd = new ChallengeCommand(HttpVerb.Post, "/account/register/facebook");
		}
		else {
			cmd = new ChallengeCommand (HttpVerb.Post, "/account/register/guest");
		}

		cmd.SetArg ("user_id", "__REGISTER__");
		cmd.SetArg ("uuid", GameManager.GetDeviceID ());

		if( friend_id != null ) {
			cmd.SetArg("friend_id", friend_id);
		}

		if (fbUserId != null && fbAccessToken != null) {
			cmd.SetArg ("fbUserId", fbUserId);
			cmd.SetArg ("fbUserToken", fbAccessToken);
		}

		// Send only queues the command, so the handlers attached below are in place before it is
		// processed.
		cmd.Send ();
		cmd.OnComplete += (obj) => {

			var jsonData = cmd.GetJsonObject ();

			Singleton<PlayerData>.Instance.Player.ParseFromJSON (jsonData);
			Singleton<PlayerData>.Instance.Player.SaveToPrefs (null);
			OnRegisterNewUserSuccess (jsonData, fbUserId);
		};

		cmd.OnFailure += OnSigninFailed;
	}

	public void LoginWithUserId(ulong userID, string nonce)
	{
		ChallengeCommand cmd = new ChallengeCommand (HttpVerb.Post, "/account/login/guest");

		cmd.SetArg ("user_id", userID);
		cmd.SetArg ("nonce", nonce);

		cmd.SetArg ("uuid", GameManager.GetDeviceID ());
		cmd.Send ();

		cmd.OnComplete += (obj) => {

			var jsonData = cmd.GetJsonObject ();

			Singleton<PlayerData>.Instance.Player.UpdateFromJSON (jsonData);
			Singleton<PlayerData>.Instance.Player.SaveToPrefs (null);

			OpenSession (jsonData, null, false, false);
			OnLoginSuccess (jsonData);
		};

		cmd.OnFailure += OnSigninFailed;

		// These run at call time, before any reply arrives; on success OpenSession overwrites the
		// social id.
		_socialID = null;
		_firstFBLogin = false;
	}

	public void LoginWithFB(string fbUserId, string fbUserToken, string friend_id)
	{
		ChallengeCommand cmd = new ChallengeCommand ( HttpVerb.Post, "/account/login/facebook");

		cmd.SetArg ("fbUserId", fbUserId);
		cmd.SetArg ("fbUserToken", fbUserToken);
		cmd.SetArg ("uuid", GameManager.GetDeviceID ());

		if( friend_id != null ) {
			cmd.SetArg ("friend_id", friend_id);
		}
		
		cmd.Send ();

		cmd.OnComplete += (obj) => {

			JsonObject data = cmd.GetJsonObject ();

			Singleton<PlayerData>.Instance.Player.ParseFromJSON (data);
			Singleton<PlayerData>.Instance.Player.SaveToPrefs (null);

			OpenSession (data, fbUserId, false, false);
			OnLoginSuccess (data);
		};

		cmd.OnFailure += OnSigninFailed;

		_socialID = null;
		_firstFBLogin = false;
	}

	public void LinkWithFB(string fbUserId, string fbUserToken, ulong user_id, string nonce, string friend_id)
	{
		ChallengeCommand cmd = new ChallengeCommand ( HttpVerb.Post, "/account/link/facebook");

		cmd.SetArg ("user_id", user_id);
		cmd.SetArg ("nonce", nonce);
		cmd.SetArg ("fbUserId", fbUserId);
		cmd.SetArg ("fbUserToken", fbUserToken);
		cmd.SetArg ("uuid", GameManager.GetDeviceID ());

		if( friend_id != null ) {
			cmd.SetArg ("friend_id", friend_id);
		}
		cmd.Send ();

		cmd.OnComplete += (obj) => {

			JsonObject data = cmd.GetJsonObject ();

			Singleton<PlayerData>.Instance.Player.ParseFromJSON(data);
			Singleton<PlayerData>.Instance.Player.SaveToPrefs(null);
			OpenSession (data, fbUserId, true, false);
			OnLoginSuccess (data);
		};

		cmd.OnFailure += OnSigninFailed;

		_firstFBLogin = false;
	}

	public void LinkUserProfile(string fbUserId, string fbAccessToken, string friend_id)
	{
		ChallengeCommand	cmd = new ChallengeCommand ( HttpVerb.Post, "/account/bind/facebook");

		cmd.SetArg ("fbUserId", fbUserId);
		cmd.SetArg ("fbUserToken", fbAccessToken);

		if( friend_id != null ) {
			cmd.SetArg ("friend_id", friend_id);
		}
		
		cmd.Send ();

		// Unlike the login paths, this handler does not call OpenSession. It sets the social id
		// and the first-Facebook flag directly and reports link analytics, counting the invite as
		// accepted when friend_id was given.
		cmd.OnComplete += ( obj ) => {

			Singleton<PlayerData>.Instance.Player.invitedByUser = friend_id;
			Singleton<PlayerData>.Instance.Player.fbUserID = fbUserId;
			Singleton<PlayerData>.Instance.Player.SaveToPrefs(null);

			_socialID = fbUserId;
			_firstFBLogin = true;
			ReportLinkAnalytics (cmd.GetJsonObject (), friend_id != null);

			if( LinkCallback != null ) {
				LinkCallback( cmd.Status, obj.Result );
			}

		};

		cmd.OnFailure += ( obj ) => {

			if( LinkCallback != null ) {
				LinkCallback( cmd.Status, null );
			}
		};

		// Runs right after queuing, so the flag reads false until the success handler sets it
		// true.
		_firstFBLogin = false;
	}

	void OnSigninFailed( AsyncCommand cmd )
	{
		if( SigninFailed != null ) {
			SigninFailed( cmd.Status );
		}
	}

	void OnRegisterNewUserSuccess( JsonObject  jsonData, string fbUserId )
	{
		// Example: a new user registering with a Facebook id gets firstFBLogin true, while a guest
		// registration or an existing user gets false.
		bool			newUser = jsonData.ParseBool( "new_user" );

		OpenSession(jsonData, fbUserId, newUser && fbUserId != null, newUser);

		ReportLoginAnalytics (jsonData);
		if( SigninSuccess != null ) {
			SigninSuccess();
		}
	}

	void ReportLoginAnalytics (JsonObject jsonData)
	{
		// Called after OpenSession, so _newUser reflects this reply. The login and link paths pass
		// newUser false, so only registration can reach the new-user branch.
		bool	platformChanged = jsonData.ParseBool( "new_platform" );
		bool	multidevice = jsonData.ParseBool( "multi_device" );

		Analytics.StartFirstSession (Singleton<PlayerData>.Instance.Player.userID);

		
		if( jsonData.ContainsKey( "gp" ) ) {
			Singleton<PlayerData>.Instance.gymPower.current = jsonData.ParseFloat( "gp" );
		} else {
			// Without a gp key, gym power falls back to 1.
			Singleton<PlayerData>.Instance.gymPower.current = 1;
		}

		Singleton<PlayerData>.Instance.Stats.ParseFromJSON( jsonData.GetObject( "stats" ) );

		if( _newUser ) {

			if( !string.IsNullOrEmpty( Singleton<PlayerData>.Instance.Player.fbUserID ) ) {
				Analytics.SendDesignEvent (Analytics.EventArea.NULL, "LOGIN:New", "FB");
			} else {
				Analytics.SendDesignEvent (Analytics.EventArea.NULL, "LOGIN:New", "Guest");
			}

			TapjoyUnity.Tapjoy.SetUserID( Singleton<PlayerData>.Instance.Player.userID.ToString() );
			TapjoyUnity.Tapjoy.SetUserCohortVariable( 1, PlatformUtils.CurrentPlatformName() );
			TapjoyUnity.Tapjoy.SetUserLevel( Mathf.FloorToInt( 100 ) );

			if( jsonData.ContainsKey( "starting_coins" ) ) {
				Analytics.Source ("coins", jsonData.ParseInt("starting_coins"), "NewUserStart", "StartingCoins");
			}

			if( jsonData.ContainsKey( "starting_gems" ) ) {
				Analytics.Source ("bucks", jsonData.ParseInt("starting_gems"), "NewUserStart", "StartingBucks");
			}
		}
		else {
			if(  !string.IsNullOrEmpty( Singleton<PlayerData>.Instance.Player.fbUserID ) ) {
				Analytics.SendDesignEvent (Analytics.EventArea.NULL, "LOGIN:Existing", "FB");
			} else {
				Analytics.SendDesignEvent (Analytics.EventArea.NULL, "LOGIN:Existing", "Guest");
			}

			// A platform change is reported in preference to multi-device, so the two never both
			// fire.
			if( platformChanged ) {
				Analytics.SendDesignEvent (Analytics.EventArea.NULL, "LOGIN", "Migration", "FBLog" + Analytics.GetLoginPlatform() );
			} else if( multidevice ) {
				Analytics.SendDesignEvent (Analytics.EventArea.NULL, "LOGIN", "MultiDevice", "FBMulti" + Analytics.GetLoginPlatform());
			}

			// In this method, ad registration is done only for existing users.
			AdsManager.RegisterUser();
		}
	}

	void ReportLinkAnalytics (JsonObject jsonData, bool acceptInvite)
	{
		bool	platformChanged = jsonData.ParseBool( "new_platform" );
		bool	multidevice = jsonData.ParseBool( "multi_device" );


		Analytics.SendDesignEvent (Analytics.EventArea.GP, "LOGIN", "Others", "FB" + Analytics.fbSigninArea);

		if( platformChanged ) {
			Analytics.SendDesignEvent (Analytics.EventArea.NULL, "LOGIN", "Migration", "FBLog" + Analytics.GetLoginPlatform() );
		} else if( multidevice ) {
			Analytics.SendDesignEvent (Analytics.EventArea.NULL, "LOGIN", "MultiDevice", "FBMulti" + Analytics.GetLoginPlatform());
		}

		if( acceptInvite ) {
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "FRIENDS", "InviteNew", "Accepted");
		}
	}

	void OnLoginSuccess( JsonObject data)
	{
		ReportLoginAnalytics (data);

		if( SigninSuccess != null ) {
			SigninSuccess();
		}
	}

	void NotifyError( int error )
	{
		if( ServerError != null ) {
			ServerError( error );
		}
	}

	void NotifyStarted( AsyncCommand call )
	{
		if( CommandStarted != null ) {
			CommandStarted( call );
		}
	}

	void NotifyCompletion( AsyncCommand call )
	{
		if( CommandCompletion != null ) {
			CommandCompletion( call );
		}
	}

	/// <summary>
	/// A silent failure always goes to OnFailure. A non-silent failure with Status 600, 500 or -100
	/// raises ServerError instead of OnFailure, and any other Status raises OnFailure. Exceptions
	/// thrown by handlers are logged, so Done still runs.
	/// </summary>
	void CompletedJob( AsyncCommand job )
	{
		UpdateServerTime( job.ServerTime );
		try {
			if( job.IsSuccess ) {
				job.dispatchSuccessEvent();
			} else {
				if( !job.silent ) {
					if( job.Status == 600 ) {
						// if challenge down
						NotifyError( job.Status );
					}
					else if( job.Status == 500 ) {
						// For this status, the code reported is ErrNo rather than Status.
						NotifyError( job.ErrNo );
					}
					else if( job.Status == -100) {

						int errorCode = job.ErrNo;
						// With a connection, the error reported is the job's ErrNo; without one,
						// it is -100.
						if( !Reachability.hasInternetConnection() ) {
							errorCode = -100;

							// if not background we keep trying to connect to the server
							if( !job.background ) {
								// Reset readies the job for another run, and putting it at the
								// head of the foreground queue makes it the next to start once the
								// gate reopens.
								job.Reset();
								_commandQueue.AddFirst( job );
							}
						}
						NotifyError( errorCode );
					} else {
						job.dispatchErrorEvent();
					}
				}
				else {
					job.dispatchErrorEvent();
				}
			}
		}
		catch(Exception e){
			Debug.LogException(e);
		}

		job.Done();
	}

	/// <summary>
	/// Background commands move into the running list in bulk each frame. A foreground command is
	/// taken only when _checkQueue allows, so at most one foreground command runs at a time. Jobs
	/// added this frame are executed in the same frame.
	/// </summary>
	IEnumerator ProcessCommandQueue()
	{
		while ( true ) {

			if( _dispatchCommands ) {

				// move jobs in background to the active jobs queue
				if (_backgroundQueue.Count > 0) {
					foreach (AsyncCommand cmd in _backgroundQueue) {


						cmd.Initialize( this );
						_runningJobs.Add (cmd);
					}
					_backgroundQueue.Clear ();
				}

				// get a job from the active queue
				if ( _checkQueue && _commandQueue.Count>0 ) {
					AsyncCommand job = _commandQueue.First.Value;
					_checkQueue = false;
					_commandQueue.RemoveFirst ();
					_runningJobs.Add (job);
					job.Initialize( this );
					NotifyStarted( job );
				}
			}

			// execute each job
			int i = _runningJobs.Count - 1;
			// Walking from the end lets RemoveAt drop a finished job without shifting the entries
			// still to be visited.
			while(i >= 0 ) {
				AsyncCommand job = _runningJobs[i];
				if( job != null ) {
					// False from Execute means the job has finished; true keeps it for the next
					// frame.
					if (!job.Execute ()) {
						_runningJobs.RemoveAt (i);
						CompletedJob (job);
						// Only foreground completions notify listeners and reopen the gate;
						// background completions leave it as it is.
						if( !job.background ) {
							NotifyCompletion( job );
							_checkQueue = true;
						}
					}
				} else {
					Debug.LogError("NULL JOB!!!!!");
					_runningJobs.RemoveAt(i);
				}
				i--;
			}

			yield return null;
		}
	}

	void UpdateServerTime( DateTime lastServerTime )
	{
		// MinValue is what an unset DateTime holds, so a command that brought back no server time
		// leaves the clock alone.
		if( _serverTime != null && lastServerTime != DateTime.MinValue ) {
			_serverTime.SetServerTime(lastServerTime);
		}
	}
}
