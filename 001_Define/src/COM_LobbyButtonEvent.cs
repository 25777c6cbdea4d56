/*
 * Handles presses on a slot banner. Entering a slot checks the id, the slot lock and a "joinslot"
 * execution lock, then shows loading, dims the banner and requests the join. A slotjoin reply with
 * no data releases the lock, hides the loading overlay and restores the banner colour.
 */
using UnityEngine;

public class COM_LobbyButtonEvent : GameBehaviour
{
	public int paramInt ;
	
	private Color colorPress = new Color(0.7f, 0.7f, 0.7f, 1f) ;
	
	public void OnClick_EnterSlot()
	{
		// COM_LobbyBanner sets paramInt to the slot id; 0 or less means no slot is bound.
		if( paramInt <= 0 ) return ;
		
		int slotId = paramInt ;
		
		if( LobbyAllSlotManager.Inst.IsLock( slotId ) )
		{
			return ;
		}
		
		// The named lock blocks repeated join requests until a failed reply unlocks it.
		if( !Helper.LockExecute.LOCK("joinslot") )
		{
			return ;
		}

		Helper.LoadingAttacher.ATTACH(null) ;
		_SetBannerColor(colorPress) ;
		Trigger("OnPlayAudio", AUDIO_TYPE.BTN);
		NetSender.Inst.Request_SlotJoin(slotId) ;
	}
	
	public void OnClick_Press()
	{
		_SetBannerColor(colorPress) ;
	}
	
	public void OnClick_Release()
	{
		_SetBannerColor(Util.Color(255, 255, 255, 255)) ;
	}
	
	public override void OnReceiveNetwork( Param param )
	{
		if( param.netData.key == "slotjoin" )
		{
			if( param.netData.N == null )
			{
				Helper.LockExecute.UNLOCK("joinslot") ;
				Helper.LoadingAttacher.DEATTACH(null) ;	
				_SetBannerColor(Util.Color(255, 255, 255, 255)) ;
			}
		}
	}
	
	private void _SetBannerColor(Color color)
	{
		// Sets the colour on both the texture and the button's default colour.
		UITexture texture = GetComponent<UITexture>() ;
		if( texture != null )
		{
			texture.color = color;
		}
		
		UIButton button = GetComponent<UIButton>() ;
		if( button != null )
		{
			button.defaultColor = color ;
		}
	}

}
