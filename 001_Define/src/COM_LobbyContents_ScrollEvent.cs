/*
 * Loads more lobby users when the friend scroll view reaches its bottom. It appends them as
 * non-static cells and resizes the content widget to the new scroll bounds.
 */
using UnityEngine;
using Define;
using InfoRule = Define.InfoRule;

public class COM_LobbyContents_ScrollEvent : UIScrollViewEx_Event
{
	public COM_LobbyContents LobbyContents;
	
		
	public override void OnMostBottom()
	{
	    Debug.Log("COM_LobbyContents_ScrollEvent.OnMostBottom");
		//리퀘스트는 일단 3번까지만(로비polling도메소드=~Request)
		if( COM_LobbyContents.FriendRequestCount >= 2 )
		{
			return ;
		}

		COM_LobbyContents.FriendRequestCount++;
		
		int reqNth = COM_LobbyContents.FriendRequestCount +1 ;
		InfoRule.SimpleUserInfo[] users = LobbyUserManager.Inst.GetList( reqNth ) ;
		
		foreach(InfoRule.SimpleUserInfo info in users)
		{
			LobbyContents.AppendFriend(info, false);
		}
		
		UpdateScrollBounds();
	}

	public void Callback_RequestDone()
	{
		UpdateScrollBounds();
	}

	private void UpdateScrollBounds()
	{
		gameObject.GetComponent<UIScrollViewEx>().UpdateBounds();
		
		// Height is the bounds height divided by the content's x scale, so it is in the widget's
		// unscaled units.
		LobbyContents.GetComponent<UIWidget>().height = (int)(gameObject.GetComponent<UIScrollViewEx>().bounds.size.y / LobbyContents.transform.localScale.x);
	}

}
