/*
 * Shows an invite-complete popup under the given parent or, when none is given, under the object
 * named "UI Root". It closes by reversing its scale tween and then destroying itself.
 */
using UnityEngine;

public class COM_PopupInviteFriend_Complete : GameBehaviour
{
	public UILabel labelMessage ;

	void Start()
	{
	}
	
	public void OnClick_Exit()
	{
		TweenScale tween = gameObject.GetComponentInChildren<TweenScale>() ;
		Util.TweenReverse(tween, delegate(){
			Destroy(gameObject) ;
		}) ;
	}
	
	public static void SHOW( GameObject parent = null )
	{
		if( parent == null )
		{
			parent = GameObject.Find("UI Root") ;
		}

		GameObject prefab	= AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/Prefab/Popup_Facebook_InviteComplete", "Popup_Facebook_InviteComplete", "Lobby_Common");
		GameObject window	= Util.Instantiate(prefab, parent);
		
		window.SetActive (true);
	}
}
