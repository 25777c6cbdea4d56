/*
 * Drives a VIP tier panel built on NGUI, with a grid of ten tier cards, a horizontally scrolling
 * detail strip, and a trial tier coded as vip value 99. Init must run first: it finds child
 * objects by path, wires the left and right buttons, and builds the detail items. It adds an
 * eleventh item when the user's vip value is 99. SetData then shows the current points and one of
 * three headers: the next tier's emblem and the points still needed, a max-tier message, or the
 * trial header. Touching a tier card swaps the grid for the detail strip and scrolls it to that
 * tier, while a coroutine counts down the trial's remaining server time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Define;

public class VipPanel : MonoBehaviour
{
	/// <summary>
	/// Only Start and OnEnable load this emblem, and only when the name is non-empty, so SetData
	/// must set it before the panel is enabled for the new image to appear.
	/// </summary>
	private string nextTierTexName = string.Empty;
	
	// next vip tier		다음 티어의 정보
	private UITexture spNextTier;
	private UILabel	  lbNextTier;
	private UILabel   lbNextLabel;
	private UILabel	  lbNextMaximum;
	// 	my current vip tier		현재 나의 티어 
	private UILabel   lbCurrentTier;
	
	private GameObject tiers;
	private GameObject detail;
	
	// vip detail item
	public GameObject detailItem;
	private UIWrapContent wrapContent;
	private UIScrollView scrollView;
	private ColliderCheckerForNGUI lChecker;
	private ColliderCheckerForNGUI rChecker;

	#region vip experience

	GameObject goCurrentTier;
	GameObject goNextTier;

	GameObject VipExperience;
	GameObject VipExperTierTop;
	GameObject VipExperDetailTop;
	UILabel VipExperEndTimer;

	/// <summary>
	/// True when the user's vip value is 99. It decides whether the detail strip gets an eleventh
	/// item and whether SetDetail starts the countdown.
	/// </summary>
	bool bVipExperience = false;
	
	#endregion
	
	//	----------------------------------------------
	//						Init
	void Start()
	{
		if( nextTierTexName != string.Empty )
		{
			AssetBundleManager.getAssetAsync<Texture2D>( this, "AssetBundles/Game_Common/Texture/Vip/" + nextTierTexName, nextTierTexName, "Game_Common",
			                                            delegate (Texture2D texture) {
				spNextTier.mainTexture	= texture;
				spNextTier.enabled = true;
			}, false);
		}
		
		DB_VipTier[] dbVipTier = ISingleton<DBManager>.Inst.GetTable("vip_tier").MappingArray<DB_VipTier>();

		// Cards are found by the paths Tiers/Tier1 to Tiers/Tier10, and each card's key is its
		// tier number as a string, which OnTouchVipTier parses back to an int.
		for (int i=1; i<=10; i++)
		{
			Transform tier = gameObject.transform.Find("Tiers/Tier"+i);
			UILabel lbTier = tier.Find("Label").GetComponent<UILabel>();
			UILabel lbVipRequirePoint = tier.Find("RequirePoint/Label").GetComponent<UILabel>();

			lbTier.text = string.Format(ISingleton<LanguageTable>.Inst.Get("vip:tier"), i);
			lbVipRequirePoint.text = string.Format(ISingleton<LanguageTable>.Inst.Get("store:pts"), Main.Inst.gameManager.GetRequirePoint(i));

			//  tiers image
			UITexture texIcon = tier.Find("VipIcon").GetComponent<UITexture>();
			
			string texVipName = string.Format("common_emblem_vip{0}", i );
			// Each callback captures the texIcon declared inside this loop pass, so every emblem
			// lands on its own card even though the load finishes later.
			AssetBundleManager.getAssetAsync<Texture2D>( this, "AssetBundles/Game_Common/Texture/Vip/" + texVipName, texVipName, "Game_Common", delegate (Texture2D texture) {
				texIcon.mainTexture = texture;
				texIcon.enabled = true;
			}, false);

			ColliderCheckerForNGUI ColChecker = tier.GetComponent<ColliderCheckerForNGUI>();
			ColChecker.FuncOnTouchList = OnTouchVipTier;
			ColChecker.SetKey("" + i);
		}
	}
	
	void OnEnable()
	{
		if( nextTierTexName != string.Empty )
		{
			AssetBundleManager.getAssetAsync<Texture2D>( this, "AssetBundles/Game_Common/Texture/Vip/" + nextTierTexName, nextTierTexName, "Game_Common",
			                                            delegate (Texture2D texture) {
				spNextTier.mainTexture	= texture;
				spNextTier.enabled = true;
			}, false);
		}
	}
	
	public void Init()
	{
		goCurrentTier = gameObject.transform.Find("CurrentTier").gameObject;
		goNextTier = gameObject.transform.Find("NextTier").gameObject;


		VipExperience = gameObject.transform.Find("VipExperience").gameObject;
		VipExperTierTop = VipExperience.transform.Find("TierTop").gameObject;
		VipExperDetailTop = VipExperience.transform.Find("DetailTop").gameObject;
		VipExperEndTimer = VipExperDetailTop.transform.Find("VipExperience/Timer").GetComponent<UILabel>();

		spNextTier = goNextTier.transform.Find("Tier").GetComponent<UITexture>();
		lbNextTier = goNextTier.transform.Find("Value").GetComponent<UILabel>();
		lbNextLabel = goNextTier.transform.Find("Label").GetComponent<UILabel>();
		lbNextMaximum = goNextTier.transform.Find("MaxTier").GetComponent<UILabel>();

		lbCurrentTier = goCurrentTier.transform.Find("Value").GetComponent<UILabel>();

		tiers = gameObject.transform.Find("Tiers").gameObject;
		detail = gameObject.transform.Find("DetailScroll").gameObject;
		detailItem = detail.transform.Find("Detail").gameObject;
		wrapContent = detail.transform.Find("Scroll View/UIWrap Content").GetComponent<UIWrapContent>();
		scrollView = detail.transform.Find("Scroll View").GetComponent<UIScrollView>();
		
		detail.SetActive(false);
		
		lChecker = detail.transform.Find("LeftRightBtn/Left").GetComponent<ColliderCheckerForNGUI>();
		rChecker = detail.transform.Find("LeftRightBtn/Right").GetComponent<ColliderCheckerForNGUI>();


		lChecker.FuncOnTouch = OnClick_MoveLeft;
		rChecker.FuncOnTouch = OnClick_MoveRight;

		bVipExperience = false;
		// A vip value of 99 marks the trial tier rather than a real tier above 10.
		int beforeTier = Main.Inst.gameManager.UserMgr.Get ().vip;
		
		if(beforeTier == 99)
		{
			bVipExperience = true;
		}

		SetDetailScrollDatas ();
	}

	void SetDetailScrollDatas()
	{
		// Items 0 to 9 become tiers 1 to 10, and in trial mode index 10 becomes tier 99.
		int itemCount = 10;

		if (bVipExperience == true)
		{
			itemCount = 11;
		}

		for (int i=0; i<itemCount; i++)
		{
			GameObject detailObj = (GameObject)GameObject.Instantiate( detailItem );
			Util.InitGameObject( detailObj.transform, wrapContent.transform );
			// Zero padding makes the names vip01 to vip11, so SortAlphabetically orders them by
			// number; without it, vip10 would sort before vip2.
			detailObj.name = string.Format( "vip{0:00}", i+1 );

			VipDetailController vipDetail = detailObj.GetComponent<VipDetailController>();

			if (i == 10) {
					vipDetail.SetDetail (99);
			} else {
					vipDetail.SetDetail (i + 1);
			}
		}

		wrapContent.SortAlphabetically();
		// The template is hidden after cloning, so only the clones appear in the strip.
		detailItem.SetActive( false );
	}
	
	//	----------------------------------------------
	//						Interface
	
	public void SetData()
	{
		int beforeTier = Main.Inst.gameManager.UserMgr.Get ().vip;

		// 현재 나의 point
		lbCurrentTier.text = string.Format(ISingleton<LanguageTable>.Inst.Get("common:pts"), Define.UIRule.TransValueToString.ToPoint( Main.GetInstance().gameManager.UserMgr.Get().point ) );

		//	다음 레벨업 이미지 가져오기
		nextTierTexName = string.Empty;
			
		// 마지막 티어가 아닐 경우 
		if( beforeTier < 10)
		{
			goCurrentTier.SetActive(true);
			goNextTier.SetActive(true);

			// 다음 티어의 이미지를 보여준다.

			DB_VipTier nxtVipTierData = ISingleton<DBManager>.Inst.GetTable ("vip_tier").Mapping<DB_VipTier> (DBTools.VipTier2ID (beforeTier + 1));
			// The emblem name comes from the next row's tier field; for example, a user at tier 3
			// looks up tier 4 and gets common_emblem_vip4.
			nextTierTexName = string.Format ("common_emblem_vip{0}", nxtVipTierData.tier);

			//	다음 Tire 까지 남은 Point
			lbNextTier.text = string.Format (ISingleton<LanguageTable>.Inst.Get ("vip:ptstogo"), Define.UIRule.TransValueToString.ToPoint (Main.Inst.gameManager.GetRequireNextPoint ()));


			VipExperience.SetActive(false);
			lbNextMaximum.gameObject.SetActive(false);

		}
		// 마지막 티어이며 다음 티어가 없다
		else if( beforeTier == 10 )
		{
			goCurrentTier.SetActive(true);
			goNextTier.SetActive(true);

			// At the top tier, the emblem, value and label are hidden and replaced by the max-tier
			// message.
			spNextTier.gameObject.SetActive(false);
			lbNextTier.gameObject.SetActive(false);
			lbNextLabel.gameObject.SetActive(false);
			lbNextMaximum.gameObject.SetActive(true);

			lbNextMaximum.text = ISingleton<LanguageTable>.Inst.Get("store:youmaxtier");
			VipExperience.SetActive(false);
		}
		// VIP 체험하기 티어일때( 다음 단계 없음)
		else if(beforeTier == 99)
		{
			// Trial users see neither the current nor the next block, only the trial header, whose
			// info button opens detail item 99.
			goCurrentTier.SetActive(false);
			goNextTier.SetActive(false);
			VipExperience.SetActive(true);
			VipExperTierTop.SetActive(true);
			VipExperDetailTop.SetActive(false);

			ColliderCheckerForNGUI infoChecker = VipExperTierTop.transform.Find("InfoBtn").GetComponent<ColliderCheckerForNGUI>();
			infoChecker.FuncOnTouch = OnTouchVipExperience;

			bVipExperience = true;
		}

		// Every SetData call returns the panel to the card grid.
		tiers.SetActive( true );
		detail.SetActive( false );
	}

	//	----------------------------------------------
	//						Event

	public void OnTouchVipTier( string key )
	{
		detail.SetActive( true );
		tiers.SetActive( false );
		// The key is "1" to "10" from a card, or "99" from the trial info button.
		SetDetail ( int.Parse( key ) );
	}

	public void OnTouchVipExperience()
	{
		OnTouchVipTier(99.ToString());
	}
	
	void SetDetail( int vipTier )
	{
			
		// In trial mode, the trial header switches to its detail version and the countdown starts
		// each time a detail opens.
		if (bVipExperience == true) {
			VipExperTierTop.SetActive (false);
			VipExperDetailTop.SetActive (true);

			StartCoroutine (VipExperienceTimer ());
		}

		//	position
		wrapContent.SortAlphabetically();
		scrollView.ResetPosition();
		float maxClipXPos = scrollView.panel.baseClipRegion.z;
		float itemWidth = wrapContent.itemSize;
		
		// Items sit one itemSize apart, so tier n is n-1 widths right of the first item, and tier
		// 99 maps to slot 11. For example, tier 4 with itemSize 300 moves the view by -900 in x,
		// and Max keeps it from moving right.
		int scrollMoveValue = vipTier;

		if (vipTier == 99) {
				scrollMoveValue = 11;	
		} 

		float moveScrollValue = Mathf.Max( 0.0f, itemWidth*(scrollMoveValue-1) );
		scrollView.MoveRelative( new Vector3( -moveScrollValue, 0.0f, 0.0f ) );
	}

	public void SetActive( bool active )
	{
		gameObject.SetActive( active );
		if( !active )
		{
			StopCoroutine(VipExperienceTimer());
		}
	}

	IEnumerator VipExperienceTimer()
	{
		// One second is added to the stored end time. For example, with an end of 1000 and a
		// server time of 940, remainTime is 61. The loop refreshes each second and exits when
		// nothing remains, leaving the last text shown.
		long aliveTime = Main.Inst.gameManager.UserMgr.Get().vipExperienceTime + 1;
		long remainTime = aliveTime - Main.Inst.serverTime.GetCurrentServerTime();
		
		while(remainTime > 0)
		{
			VipExperEndTimer.text = Util.SecToString_Hour((int)remainTime, Define.Common.TimeDisplayType.HourMinSec);
			yield return new WaitForSeconds(1.0f);
			remainTime = aliveTime - Main.Inst.serverTime.GetCurrentServerTime();
		}
	}

	public void OnClick_MoveLeft()
	{		
		// Adding one item width shifts the content right to reveal the previous item. SpringPanel
		// animates the move with strength 8, and after 0.1 seconds centerOnChild recenters on the
		// nearest item.
		Vector3 position = scrollView.gameObject.transform.localPosition + new Vector3(wrapContent.itemSize, 0, 0);
		SpringPanel.Begin(scrollView.gameObject, position, 8f);
		Util.DelayAction(this, 0.1f, ()=> {
			scrollView.centerOnChild.Recenter();
		});

	}

	public void OnClick_MoveRight()
	{
		// This mirrors the left move, subtracting one item width to reveal the next item before
		// recentering.
		Vector3 position = scrollView.gameObject.transform.localPosition - new Vector3(wrapContent.itemSize, 0, 0);
		SpringPanel.Begin(scrollView.gameObject, position, 8f);
		Util.DelayAction(this, 0.1f, ()=> {
			scrollView.centerOnChild.Recenter();
		});

	}

}
