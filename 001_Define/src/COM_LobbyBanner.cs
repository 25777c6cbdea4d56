/*
 * Fills one lobby slot banner from a banner record and the slot catalogue. LoadSlot stores the
 * record and attaches the texture at large or small size. _LoadSlot then sets the title, badges,
 * VIP icons, countdown, minimum bet, level limit and lock panels, and wires the banner's button,
 * click parameter and drag scroll view. Update then counts the event time down locally and redraws
 * the label once per second.
 */
using UnityEngine;
using Define;
using InfoRule = Define.InfoRule;

public class COM_LobbyBanner : MonoBehaviour
{
	public int SlotId;
	public UITexture 	TextureBanner;
	public UISprite		IconEvent;
	public UISprite		IconBand;
	public UISprite		IconVip;
	public UILabel		LabelTitle;					//타이틀 
	public UILabel		LabelTimer;					//이벤트 남은시간 
	
	public UILabel		LabelMinBet;				//배너하단 최소배팅금액 
	public UILabel		LabelLimitLevel;			//배너하단 일정레벨이상 제한 
	public UISprite		IconLockVip;				//배너하단 일정vip이상 제한(vip이미지 표시) 
		
	public GameObject	InfoPanel;					//정보 표시 노드 
	public GameObject	LockPanel;					//잠금 표시 노드 
	public GameObject	UnlockPanel;				//비활성화 표시 노드 

	/// <summary>
	/// LoadSlot must set this before _LoadSlot runs, because _LoadSlot reads its event, band and
	/// end-time fields.
	/// </summary>
	private InfoRule.SlotBannerInfo bannerInfo;
	
	/// <summary>
	/// Seconds left in the banner event. _LoadSlot seeds it from server time and Update counts it
	/// down; at 0 or below the countdown stops.
	/// </summary>
	private float	eventTime;
		
	void Start()
	{

	}
	
	void Update()
	{		
		if (eventTime > 0 && LabelTimer != null)
		{
			// Comparing the truncated seconds before and after the decrement rebuilds the text
			// only when the whole second changes; for example, 3600.2 falling to 3599.9 changes
			// 3600 to 3599 and redraws.
			int prevSec = (int)eventTime;
			eventTime -= Time.deltaTime;
			int nextSec = (int)eventTime;
			if (prevSec != nextSec)
			{
		        // More than 86400 seconds (one day) left shows white; a day or less shows orange.
		        LabelTimer.color = eventTime > 24*60*60 ? //24시간
					Util.Color(255, 255, 255, 255) : Util.Color(255, 144, 0, 255);
				
				LabelTimer.text = Util.SecToString_24H((int)eventTime, Common.TimeDisplayType.HourMinSec );
			}
		}
	}
	
	void OnEnable()
	{
	}
	
	public void UpdateTexture()
	{		
	}
	
	public void LoadSlot( InfoRule.SlotBannerInfo bannerInfo )
	{
		// Uses the size stored in the banner record itself.
		LoadSlot(bannerInfo, bannerInfo.bannerSize) ;	
	}
	
	public void LoadSlot( InfoRule.SlotBannerInfo bannerInfo, InfoRule.SlotBannerInfo.BannerSize bannerSize )
	{
		this.bannerInfo = bannerInfo ;
		SlotId = bannerInfo.slotId;

		if (bannerSize == InfoRule.SlotBannerInfo.BannerSize.Big)
		{
			TextureCacheManager.Inst.Attach(TextureBanner, bannerInfo.image, Constant.SlotImageLargeSize) ;
		}

		else
		{
			TextureCacheManager.Inst.Attach(TextureBanner, bannerInfo.image, Constant.SlotImageSmallSize) ;
		}
		
		_LoadSlot() ;
	}
		
	public void _LoadSlot() //슬롯 배너 표시 
	{
		// Slot data and lock state come from LobbyAllSlotManager, keyed by the SlotId that
		// LoadSlot just copied from the record.
		InfoRule.LobbyAllSlot info = LobbyAllSlotManager.Inst.Get( SlotId ) ;
		bool isLock = LobbyAllSlotManager.Inst.IsLock( SlotId ) ;
		
		if( LabelTitle != null )
		{
			LabelTitle.text = LobbyAllSlotManager.Inst.GetSlotNameForBanner(info.id);
		}
		
		if (IconEvent != null)
		{
			switch (bannerInfo.eventType)
			{
				case InfoRule.SlotBannerInfo.EventType.bet:
					IconEvent.spriteName = "banner_badge_betX2";
					break;
				case InfoRule.SlotBannerInfo.EventType.exp:
					IconEvent.spriteName = "banner_badge_expX2";
					break;
				case InfoRule.SlotBannerInfo.EventType.win:
					IconEvent.spriteName = "banner_badge_winX2";
					break;
			}

			// With event type none, no case matches, so the old sprite name stays but the icon is
			// hidden.
			IconEvent.gameObject.SetActive(bannerInfo.eventType == InfoRule.SlotBannerInfo.EventType.none ? false : true) ;
			IconEvent.MakePixelPerfect();
		}

		if( IconBand != null )
		{
			switch (bannerInfo.bandType)
			{
				case InfoRule.SlotBannerInfo.BandType._event:
					IconBand.spriteName =  "banner_tag_event";
					break;
				case InfoRule.SlotBannerInfo.BandType._hot:
					IconBand.spriteName = "banner_tag_hot";
					break;
				case InfoRule.SlotBannerInfo.BandType._new:
					IconBand.spriteName = "banner_tag_new";
					break;
				case InfoRule.SlotBannerInfo.BandType._today:
					IconBand.spriteName = "banner_tag_today";
					break;
			}

			IconBand.gameObject.SetActive(bannerInfo.bandType == InfoRule.SlotBannerInfo.BandType._normal ? false : true) ;
			IconBand.MakePixelPerfect();
		}

		if( IconVip != null )
		{
			bool hasVip = info.isVip ;
			if( hasVip )
			{
				IconVip.gameObject.SetActive( true ) ;
				// When the VIP icon shows, the tag badge sits at x 163 instead of 152.
				if( IconBand != null ) IconBand.transform.localPosition = new Vector3(163, -46, 0) ;
			}
			else
			{
				IconVip.gameObject.SetActive( false ) ;
				if( IconBand != null ) IconBand.transform.localPosition = new Vector3(152, -46, 0) ;
			}
		}
		
		if( LabelTimer != null ) 
		{
			// An end timestamp of 0 means the banner has no timed event.
			if (bannerInfo.endEventTS == 0)
			{
				LabelTimer.gameObject.SetActive(false) ;
			}
			else
			{
				// Remaining seconds are the end timestamp minus current server time, clamped at 0.
				// For example, end 1000 and now 400 give 600, which is shown and stored for Update
				// to count down.
				int diff = UnityEngine.Mathf.Max(0, (int)(bannerInfo.endEventTS - Main.Inst.serverTime.GetCurrentServerTime())) ;
		        LabelTimer.color = diff > 24*60*60 ? Util.Color(255, 255, 255, 255) : Util.Color(255, 144, 0, 255);
				LabelTimer.text = Util.SecToString_24H(diff, Common.TimeDisplayType.HourMinSec );
				
				eventTime = diff;
			}
		}
		
		if( LabelMinBet != null )
		{
			LabelMinBet.text = info.minBet.ToString() ;
		}
		
		if( LabelLimitLevel != null )
		{
			LabelLimitLevel.text = "LV" + info.limitLevel.ToString() ;
		}
		
		if( IconLockVip != null )
		{
			// The VIP lock emblem shows only for VIP slots with a positive VIP limit; for example,
			// limit 3 gives common_emblem_vip3. It then hides the tag badge even if it was enabled
			// above.
			if( info.isVip && info.limitVip > 0 )
			{
				IconLockVip.spriteName = string.Format("common_emblem_vip{0}", info.limitVip);
				IconLockVip.gameObject.SetActive(true) ;
				
				// IconVIP와 IconBand가 겹치므로 큰 이미지에서는 IconBand를 꺼준다
				if ( IconBand != null )
				{
					IconBand.gameObject.SetActive(false) ;
				}
			}
			else
			{
				IconLockVip.gameObject.SetActive(false) ;
			}
		}

		if( LockPanel != null && UnlockPanel != null )
		{
			if( isLock )
			{
				LockPanel.SetActive(true) ;
				UnlockPanel.SetActive(false) ;
			}
			else
			{
				LockPanel.SetActive(false) ;
				UnlockPanel.SetActive(true) ;
			}			
		}
		
		// The button components live on the banner texture's object. The click handler receives
		// the slot id, and the button is disabled while the slot is locked.
		UIButton btn = TextureBanner.gameObject.GetComponent<UIButton>() ;
		COM_LobbyButtonEvent evt = TextureBanner.gameObject.GetComponent<COM_LobbyButtonEvent>() ;
		
		if( evt != null )
		{	
			evt.paramInt = SlotId ;
		}
		
		if (btn!= null)
			btn.enabled = isLock ? false : true;
		
		// Drag for LobbyBannerController
		UIDragScrollView uidrag = TextureBanner.gameObject.GetComponent<UIDragScrollView>() ;
		// Lets drags on the banner scroll the shared banner scroll view.
		if( uidrag != null )
		{
			uidrag.scrollView = LobbyBannerController.Inst.ScrollView ;
		}
	}
	
}
