/*
 * Lazily created singleton that survives scene loads and opens the support page, with the local
 * player's id sent as the subject query value.
 */
using UnityEngine;

using Valrinor.SDK;
using JsonFx.Json;

public class ZendeskController : MonoBehaviour {

	static ZendeskController _inst = null;
	/// <summary>
	/// The first access creates a GameObject marked DontDestroyOnLoad, so the same instance is then
	/// reused across scenes.
	/// </summary>
	public	static	ZendeskController Inst {
		get {
			if (_inst == null)
			{
				GameObject instnace = new GameObject();
				DontDestroyOnLoad(instnace);
				instnace.name = "ZendeskController";
				_inst = instnace.AddComponent<ZendeskController>();
			}
			return _inst;
		}
	}


	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
	}

	public	void	Init()
	{
	}

	public void ShowHelpCenter()
	{		
		string memNo = WWW.EscapeURL(((NZPlayer)NZLocalPlayer.currentPlayer).playerId);
		// EscapeURL encodes spaces as '+', and those are then swapped for %20, so "a b" becomes
		// "a%20b".
		memNo = memNo.Replace("+", "%20");

		Application.OpenURL(AppConfig.GetSupportUrl() + "?subject=" + memNo);
	}

}
