/*
 * A friend cell that fills its name, photo and VIP frame from LobbyUserManager, keyed by the click
 * parameter. It refreshes on Start and on each lobby-user update, and it can play a win animation
 * after a random delay.
 */
using UnityEngine;

public class COM_Cell_FriendPanel : ICOM_Cell
{
	public UISprite	sprVipFrame;
	public UISpriteAnimation effectWin;
	
	[HideInInspector] public bool IsStaticFriend = false;
	
	void Start ()
	{
		effectWin.enabled = false;
		_UpdateLobyUser();
	}
	
	public override void OnUpdateLobbyUser (Param param)
	{
		_UpdateLobyUser();
	}
	
	void _UpdateLobyUser()
	{
		// clickParam, set through SetClickDelegate, serves as the user id here.
		int	userId	= clickParam;
		var userInfo	= LobbyUserManager.Inst.Get(userId);
		
		if( userInfo != null )
		{
			// The photo and the name are reloaded only when the shown name differs from the user's
			// name.
			if( lblText != null && userInfo.name != lblText.text )
			{
				SetButtonImage( userInfo.photo );	// 프로필 이미지
				SetText( userInfo.name );
			}
			
			if( userInfo.viewEffectId > 0 )
			{
				// Random.Range(1, 20) on ints yields 1 to 19, so the delay runs from 0.25 to 4.75
				// seconds. Each refresh with viewEffectId above 0 schedules another play.
				Util.DelayAction(this, Random.Range(1, 20) / 4.0f, PlayWinEffect);
			}
			
			sprVipFrame.spriteName	= string.Format("user_vipring_{0:00}", userInfo.vip);
		}
	}
	
	void PlayWinEffect()
	{
		effectWin.enabled = true;
		effectWin.Play();
	}
};
