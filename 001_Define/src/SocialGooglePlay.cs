/*
 * Bridges a game-service manager to the game's event system: the results of init, login and logout
 * are all raised as an OnSocialGoogle trigger that carries a SocialGooglePlayData. Connect and
 * Disconnect both subscribe the same connect and disconnect handlers. Whichever handler fires
 * first unsubscribes both, so each call yields one login trigger, and IsLogin reflects the latest
 * outcome.
 */
using UnityEngine;
using Prime31;

/// <summary>
/// Trigger payload: key is init or login, result is the outcome, and N stays null in every trigger
/// raised here.
/// </summary>
public class SocialGooglePlayData
{
	public string key;
	public bool result;
	public SimpleJSON.JSONNode N;

	public SocialGooglePlayData(string key, bool result, SimpleJSON.JSONNode N = null)
	{
		this.key = key;
		this.result = result;
		this.N = N;
	}
}

public class SocialGooglePlay : GameBehaviour {

	private static SocialGooglePlay _inst = null;
	public static SocialGooglePlay Inst
	{
		get
		{
			if(_inst == null)
			{
				_inst = new GameObject().AddComponent<SocialGooglePlay>();
				_inst.gameObject.name = "SocialFacebook";
				GameObject.DontDestroyOnLoad(_inst.gameObject);
			}
			
			return _inst;
		}
	}

	void Start () {
	
	}

	public void Init()
	{
		Trigger("OnSocialGoogle", new SocialGooglePlayData("init", true));
	}

	public void Connect() 
	{
		UM_GameServiceManager.instance.Connect();

		UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;		
	}

	public void Disconnect() 
	{
		UM_GameServiceManager.instance.Disconnect();
		
		UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
	}

	private bool isLogin;
	public bool IsLogin()
	{
		return isLogin;
	}

	
	//--------------------------------------
	//  EVENTS
	//--------------------------------------
	
	private void OnPlayerConnected() {
		UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;

		// isLogin is set after the trigger, so a listener that calls IsLogin while handling this
		// event still sees the previous value.
		Trigger("OnSocialGoogle", new SocialGooglePlayData("login", true));
		
		isLogin = true;
	}
	
	private void OnPlayerDisconnected() {
		UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;

		Trigger("OnSocialGoogle", new SocialGooglePlayData("login", false));

		isLogin = false;
	}
}
