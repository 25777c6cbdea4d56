/*
 * The base class for lobby cells. It holds the shared widgets and the cell and click settings, and
 * it draws the band, event, new and lock states on them. A list owner sets the cell type with
 * SetCellType and wires the click with SetClickDelegate. Derived cells read clickParam as their
 * own id; for example, FriendPanel treats it as a user id and SlotMachine as a slot id.
 * OnClick_Button passes clickType and clickParam to the callback unless SetLock locked the cell,
 * and it allows one accepted click per second across every cell through a shared lock key.
 * SetButtonImage draws on texButton when that widget exists and falls back to sprButton otherwise;
 * SetLock also prefers texButton. Derived cells may override SetButtonImage, as FreeChip does to
 * change the height.
 */
using UnityEngine;

public class ICOM_Cell : GameBehaviour
{
	public enum CellType
	{
		SlotMachine_2x1	= 0,
		SlotMachine_2x2,
		Button_1x1,
		Button_2x1,
		FreeChip_2x1,
		Friend_1x1,
		FriendPhoto_1x1,
	};
	
	public enum ClickType
	{
		SlotMachine	= 0,
		AllSlot,
		FreeChip,
		SlotsTournament,
		RewardCenter,
		LeaderBoard,
		FriendButton,
		FriendFrame,
	};
	
	public enum BandType
	{
		None = 0,
		Event,
		Hot,
		New,
		Today,
	};
	
	public enum EventType
	{
		None	= 0,
		Win		= 1,
		Exp		= 2,
		Free	= 3,
	};
	
	public UISprite	sprButton;
	public UITexture texButton;
	public UISprite	sprBand;
	public UISprite	sprNew;
	public UISprite	sprEvent;
	public UILabel	lblText;
	public UILabel	lblLock;
	public UILabel  lblCountdown;
	
	public UISprite sprSpinner;
	
	/// <summary>
	/// Only SlotMachine_2x2 changes behaviour here, where SetEvent also writes the countdown label.
	/// </summary>
	protected CellType		cellType;
	protected ClickType		clickType;
	protected int			clickParam;
	
	/// <summary>
	/// Set only through SetClickDelegate; while null, clicks are ignored.
	/// </summary>
	System.Action<ClickType, int>	onCallbackClick;
	BandType				bandType;
	
	/// <summary>
	/// Mirrors the last SetLock result and blocks OnClick_Button while true.
	/// </summary>
	bool					isLockButton = false;
	
	public void OnClick_Button()
	{
		if( isLockButton == true )
			return;

		if( onCallbackClick != null )
		{
			// The key is the same string for every cell, so a click on any cell blocks clicks on
			// all cells for 1.0 second.
			if( Helper.LockExecute.LOCK("icom_cell_button", 1.0f) == false )
			{
				return;
			}

			onCallbackClick(clickType, clickParam);
		}
	}
	
	public void SetCellType(CellType celltype)
	{
		cellType		= celltype;
	}
	
	public virtual void SetButtonImage(string name)
	{
		if( texButton != null )
		{
			texButton.gameObject.SetActive(true);
			// slot list 사진이 한곳에서는 작게갔다가 몇초후에 커지는 뭐 그런 이슈가 생김.
			Util.DelayAction(Main.GetInstance(), 0.1f, () => {
				if( sprSpinner != null )
					sprSpinner.gameObject.SetActive(false);	// 이거는 단순히 FileMgr에서 사용하여 떠있는 것
				
				TextureCacheManager.Inst.Attach(texButton, name, 280, 280);
			});
		}
		else if( sprButton != null )
		{
			// For the sprite path, an empty name hides the sprite instead of clearing it.
			if( name != string.Empty )
			{
				sprButton.spriteName = name;
				
				if( sprSpinner != null )
					sprSpinner.gameObject.SetActive(false);
			}
			else
			{
				sprButton.gameObject.SetActive(false);
			}
		}
	}
	
	public void SetBand(BandType bandType)
	{
		if( sprBand == null )
			return;
		// The band is stored before drawing because SetLock reads it later; call SetBand before
		// SetLock for the band to take effect.
		this.bandType	= bandType;
		
		if( bandType == BandType.Event )
		{
			sprBand.spriteName	= "band_event";
			sprBand.gameObject.SetActive(true);
		}
		else if( bandType == BandType.Hot )
		{
			sprBand.spriteName	= "band_hot";
			sprBand.gameObject.SetActive(true);
		}
		else if( bandType == BandType.New )
		{
			sprBand.spriteName = "band_new";
			sprBand.gameObject.SetActive(true);
		}
		else if( bandType == BandType.Today )
		{
			sprBand.spriteName = "band_today";
			sprBand.gameObject.SetActive(true);
		}
		else
		{
			sprBand.gameObject.SetActive(false);
		}
	}
	
	public void SetEvent(EventType eventType, int endTime)
	{
		if( sprEvent == null )
			return;
		
		if( eventType == EventType.Win )
		{
			sprEvent.spriteName	= "event_icon_win";
			sprEvent.gameObject.SetActive(true);
		}
		else if( eventType == EventType.Free )
		{
			sprEvent.spriteName	= "event_icon_free";
			sprEvent.gameObject.SetActive(true);
		}
		else if( eventType == EventType.Exp )
		{
			sprEvent.spriteName	= "event_icon_exp";
			sprEvent.gameObject.SetActive(true);
		}
		else
		{
			sprEvent.gameObject.SetActive(false);
		}
		
		// endTime is formatted with Util.SecToString_24H, as other countdowns here are.
		if( cellType == CellType.SlotMachine_2x2 && lblCountdown != null )
			lblCountdown.text = Util.SecToString_24H(endTime);
	}
	
	public void SetNewIcon(bool bShow)
	{
		if( sprNew != null )
			sprNew.gameObject.SetActive(bShow);
	}
	
	public void SetText(string text)
	{
		if( lblText == null )
			return;
		
		lblText.text	= text;
	}
	
	public void SetLock(bool bLock, string locktext = "")
	{
		if( lblLock == null )
			return;

		// Event and Today bands override any lock, so those cells always stay clickable.
		if (bandType == BandType.Event || bandType == BandType.Today)
			bLock = false;
		
		if( bLock == false )
		{
			lblLock.gameObject.SetActive(false);
			// This assumes lblText exists whenever lblLock does, since only lblLock is
			// null-checked.
			lblText.gameObject.SetActive(true);
			
			if( texButton != null )
				texButton.gameObject.GetComponent<UIButton>().enabled = true;
			else if( sprButton != null )
				sprButton.gameObject.GetComponent<UIButton>().enabled = true;
		}
		else
		{
			lblLock.text = locktext;
			
			lblLock.gameObject.SetActive(true);
			lblText.gameObject.SetActive(false);
			
			if( texButton != null )
				texButton.gameObject.GetComponent<UIButton>().enabled = false;
			else if( sprButton != null )
				sprButton.gameObject.GetComponent<UIButton>().enabled = false;
		}
		
		isLockButton = bLock;
	}
	
	public void SetClickDelegate(System.Action<ClickType, int> click, ClickType type, int param)
	{
		onCallbackClick			= click;
		clickType				= type;
		clickParam				= param;
	}
};
