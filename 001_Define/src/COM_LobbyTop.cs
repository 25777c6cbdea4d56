/*
 * The lobby top bar. It routes button clicks to the mailbox, mission, leaderboard, settings and
 * lucky-slot windows, and it keeps the new-mail and new-mission icons in line with network
 * responses. The mailbox popup prefab loads asynchronously from the lobby-common asset bundle and
 * is instantiated under the lobby main object. After login or lobby entrance, the mail icon
 * follows the user's stored message-box count and the mission icon follows whether any mission row
 * has event_type 3. After a message-list or receive-messages response, the mail icon follows the
 * returned array's length instead.
 */
using UnityEngine;
using SimpleJSON;

public class COM_LobbyTop : GameBehaviour
{
	public UISprite IconNewMail;
	public UISprite IconNewMission;
	
	GameObject	messageWndPrefab;
	COM_PopupMessage		popupMessageController;
	COM_Leaderboard 		leaderboard;
		
	void Start()
	{
	}
	
	public void OnClick_Mailbox()
	{
		Debug.Log("OnClick_Mailbox");
		// With no prefab held in the field, each click loads the prefab from the bundle and shows
		// it in the callback; otherwise the held prefab is used at once.
		if (messageWndPrefab == null) {
			AssetBundleManager.getAssetAsync<GameObject>(this, "AssetBundles/Lobby_Common/UI/Popup/Popup_Message", "Popup_Message", Define.AssetBundle.LobbyCommon, (GameObject prefab) => {
				ShowPopupMessage(prefab);
			});
		} else {
			ShowPopupMessage(messageWndPrefab);
		}
	}

	void ShowPopupMessage (GameObject prefab)
	{
		Util.Instantiate(prefab, SceneLobbyV2.Inst.LobbyMain.gameObject);
	}
	
	public void OnClick_Achivement()
	{
		Debug.Log("OnClick_Achivement");
		PopupComingSoonController.OPEN("ACHIVEMENT");
	}
	
	public void OnClick_LeaderBoard()
	{
		COM_Leaderboard.Show();
	}
	
	public void OnClick_Mission()
	{
		COM_PopupMission.Show();
	}
	
	public void OnClick_Setting()
	{
		PopupOption.OPEN();
	}
	
	public  override void OnLoadScene (Param param)
	{
		Debug.Log("새로운 편지 있는지 체크 필요");
	}
	
	public override void OnReceiveNetwork(Param param)
	{
		// On these responses the count comes from the cached user data rather than from the
		// response body.
		if( param.netData.key == NETCMD.AuthLogin || param.netData.key == NETCMD.LobbyEntrance)
		{
			int		messageCount		= Main.Inst.gameManager.UserMgr.Get().characterMessageBoxCount;
			
			IconNewMail.gameObject.SetActive(messageCount > 0 ? true : false);
			IconNewMission.gameObject.SetActive(Exist_EventMission());
		}
		else if( param.netData.key == NETCMD.GetMessageList
		     	|| param.netData.key == "receivemessages")
		{
			// Reads characterInfo.characterMessageBox from the response; an empty array hides the
			// mail icon.
			JSONArray	arr			= param.netData.N["characterInfo"]["characterMessageBox"].AsArray;
			int			messageCount = arr.Count;
			
			IconNewMail.gameObject.SetActive(messageCount > 0 ? true : false);
		}
	}
	
	public void OnClick_Logo()
	{
		LobbyWindowController.OPEN(LOBBY_WINDOW.LuckySlot);
	}
	
	private bool	Exist_EventMission()
	{
		// Returns true as soon as any mission row has event_type 3, and false for an empty table.
		var	missionDB	= ISingleton<DBManager>.Inst.GetTable("mission").MappingArray<DB_Mission>();
		foreach( DB_Mission item in missionDB )
		{
			if( item.event_type == 3 )
				return true;
		}
		return false;
	}
};
