/*
 * Shows the pending friend request popup. Start registers the back button, shows loading and
 * requests the invite list. The getinvitelist response calls Init, which after half a second adds
 * one row per request, toggles the empty label and repositions the grid. Exiting unregisters the
 * back button, purges the request manager and destroys the popup after the scale tween reverses.
 */
using UnityEngine;
using System.Collections.Generic;

public class COM_PopupFriendRequests : GameBehaviour
{
	public UIScrollView scrollView ;
	public UIGrid Grid ;
	public UILabel labelNoRequest ;
	
	public GameObject PrefabRowDummy ;
	public GameObject PrefabRow ;
	
	void Start()
	{
		BackButtonController.Inst.Register( this, OnClick_Exit ) ;
		
		Helper.LoadingAttacher.ATTACH( this.gameObject ) ;
		
		NetSender.Inst.Request_FriendInviteList() ;
	}
	
	void Init()
	{
		int idx = 0 ;
		Dictionary<string, Define.InfoRule.UserProfile> list = Main.GetInstance().gameManager.FriendReqMgr.GetList() ;
		
		// Rows are built after a 0.5 s delay from the list fetched just before.
		Util.DelayAction(this, 0.5f, () =>
		{
			Helper.LoadingAttacher.DEATTACH( this.gameObject ) ;
			
			foreach( KeyValuePair<string, Define.InfoRule.UserProfile> entry in list )
			{
		  		// Post-increment names rows Row0000, Row0001 and so on, in the dictionary's
		  		// enumeration order.
		  		AddFriend(idx++, entry.Value) ;
			}
			
			labelNoRequest.gameObject.SetActive(list.Count == 0 ? true : false) ;
			
			Grid.Reposition() ;
			scrollView.ResetPosition() ;
		});
	}
	
	private void AddFriend( int idx, Define.InfoRule.UserProfile fr )
	{
		// A null profile gets the dummy row prefab and skips loading profile data.
		GameObject target = Util.Instantiate(fr == null ? PrefabRowDummy : PrefabRow , Grid.gameObject);
		target.transform.localPosition = new Vector3(0, 0, 0);
		target.name = string.Format("Row{0:0000}", idx);
		target.SetActive(true);
		
		if( fr != null )
		{
			COM_FriendListSlot slot = target.GetComponent<COM_FriendListSlot>() ;
			slot.FriendSlot.Load(fr) ;
		}
	}
	
	public void OnClick_Exit()
	{
		BackButtonController.Inst.Unregister( this ) ;
		
		Main.GetInstance().gameManager.FriendReqMgr.Purge() ;
			
		TweenScale tween = gameObject.GetComponentInChildren<TweenScale>() ;
		Util.TweenReverse(tween, delegate(){
			Destroy(gameObject) ;
		}) ;
	}
	
	public override void OnReceiveNetwork( Param param )
	{
		if( param.netData.key == "getinvitelist" )
		{
			Init() ;
		}
	}
	
	public static void SHOW( GameObject parent )
	{
		GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/Prefab/Popup_Friend_Requests", "Popup_Friend_Requests", "Lobby_Common");
		GameObject reqWindow = Util.Instantiate(prefab, parent);

		reqWindow.SetActive(true) ;
	}
}
