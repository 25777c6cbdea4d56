/*
 * A profile popup that shows one of four panels for a character: own info, another player's info,
 * edit, or gift history. The static SHOW is the entry point. It opens at most one window, loads
 * and caches the prefab asynchronously on first use, fills the profile cache for OtherInfo, then
 * instantiates the window and calls Init. Each Show_ method records the panel in type, swaps the
 * background, activates only its panel and moves the back-button registration onto that panel.
 * Buttons share a "profile_buttons" lock and a loading overlay, and network replies arrive in
 * OnReceiveNetwork, which calls Reload to rebuild the current panel.
 */
using UnityEngine;
using Define;
using Define.InfoRule;

public class ProfileController : GameBehaviour
{
	/// <summary>
	/// Prefab shared by every instance; null until SHOW's first asynchronous load completes, after
	/// which SHOW instantiates it directly.
	/// </summary>
	static GameObject prefab = null;

	[SerializeField]
	UISprite alphaBackground;

	[SerializeField]
	UILabel labelTitle;
	
	[SerializeField]
	UILabel labelTitleWithBack;

	[SerializeField]
	GameObject smallBackground;

	[SerializeField]
	GameObject largeBackground;

	[SerializeField]
	COM_ProfileMyInfo ComMyInfo;

	[SerializeField]
	COM_ProfileOtherInfo ComOtherInfo;

	[SerializeField]
	COM_ProfileEdit ComEdit;

	[SerializeField]
	COM_ProfileGiftHistory ComGiftHistory;

	/// <summary>
	/// Character whose profile is shown; Init replaces a null or empty id with the current user's
	/// id.
	/// </summary>
	string characterId;

	public enum Type
	{
		MyInfo,
		MyInfoOpen,
		OtherInfo,
		Edit,
		GiftHistory,
	}
	
	/// <summary>
	/// Panel currently shown, written by each Show_ method and read by Reload, OnClick_Close,
	/// OnClick_Back and Close.
	/// </summary>
	Type type;

	void SetBackground(Type type)
	{
		// Only MyInfo and OtherInfo use the large background; Edit, GiftHistory and MyInfoOpen
		// give is_small true.
		bool is_small = !(
			type == Type.MyInfo ||
			type == Type.OtherInfo);

		smallBackground.SetActive(is_small);
		largeBackground.SetActive(!is_small);

		if(is_small)
		{
			// The serialized title labels are overwritten with the ones under the active
			// background, so later Show_ methods write to the visible labels.
			labelTitle = transform.FindChild("Window/SmallBackground/Title/LabelTitle").gameObject.GetComponent<UILabel>();
			labelTitleWithBack = transform.FindChild("Window/SmallBackground/Title/LabelTitle_Back").gameObject.GetComponent<UILabel>();
		}
		else
		{
			labelTitle = transform.FindChild("Window/LargelBackground/Title/LabelTitle").gameObject.GetComponent<UILabel>();
			labelTitleWithBack = transform.FindChild("Window/LargelBackground/Title/LabelTitle_Back").gameObject.GetComponent<UILabel>();
		}
	}
	
	void Init(string characterId, Type type, bool popupWithOther = false)
	{
		this.characterId = string.IsNullOrEmpty( characterId ) ? Main.Inst.gameManager.UserMgr.Get().characterId : characterId;

		// This check runs after the null substitution, so an OtherInfo request with a null id also
		// ends up as MyInfo.
		if( this.characterId == Main.Inst.gameManager.UserMgr.Get().characterId &&
		    type == Type.OtherInfo)
		{
			type = Type.MyInfo;
		}

		SetBackground(type);

		// MyInfoOpen has no branch here; SHOW converts it to MyInfo before Init is called.
		if(type == Type.MyInfo)
		{
			Show_MyInfo();
		}
		else if(type == Type.OtherInfo)
		{
			Show_OtherInfo(false);
		}
		else if(type == Type.Edit)
		{
			Show_Edit();
		}
		else if(type == Type.GiftHistory)
		{
			Show_GiftHistory(false);
		}

		Color c = alphaBackground.color;
		// Alpha is 210/255 ≈ 0.82 when opened over another popup, otherwise 80/255 ≈ 0.31.
		c.a = (popupWithOther ? 210f : 80f) / 255f;
		alphaBackground.color = c;

		// Releases the shared button lock taken by the OnClick_ handlers.
		Helper.LockExecute.UNLOCK("profile_buttons");
	}

	void Reload()
	{
		// Removing the cached profile first makes the panel fetch fresh data; Reload also passes
		// isReload true to the OtherInfo and GiftHistory panels.
		UserProfileCacheManager.Inst.Remove( characterId );

		SetBackground(type);
		
		if(type == Type.MyInfo)
		{
			Show_MyInfo();
		}
		else if(type == Type.OtherInfo)
		{
			Show_OtherInfo(true);
		}
		else if(type == Type.Edit)
		{
			Show_Edit();
		}
		else if(type == Type.GiftHistory)
		{
			Show_GiftHistory(true);
		}
	}

	/// <summary>
	/// Clears all four back-button registrations so none still points at a panel of the destroyed
	/// window.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		BackButtonController.Inst.Unregister(ComMyInfo);
		BackButtonController.Inst.Unregister(ComOtherInfo);
		BackButtonController.Inst.Unregister(ComEdit);
		BackButtonController.Inst.Unregister(ComGiftHistory);
	}

	void Show_MyInfo()
	{
		type = Type.MyInfo;
		SetBackground(type);
		
		ComMyInfo.gameObject.SetActive(true);
		ComOtherInfo.gameObject.SetActive(false);
		ComEdit.gameObject.SetActive(false);
		ComGiftHistory.gameObject.SetActive(false);
		
		labelTitle.gameObject.SetActive(true);
		labelTitleWithBack.gameObject.SetActive(false);
		labelTitle.text = LanguageTable.Inst.Get( "profile:title" );

		// Clearing all four before registering the active panel leaves exactly one back-button
		// entry for this window, whichever panel was shown before.
		BackButtonController.Inst.Unregister( ComMyInfo );
		BackButtonController.Inst.Unregister( ComOtherInfo );
		BackButtonController.Inst.Unregister( ComEdit );
		BackButtonController.Inst.Unregister( ComGiftHistory );

		BackButtonController.Inst.Register( ComMyInfo, OnClick_Close, true );

		Helper.LockExecute.UNLOCK("profile_buttons");
	}
	
	void Show_OtherInfo(bool isReload = false)
	{
		type = Type.OtherInfo;
		SetBackground(type);

		ComMyInfo.gameObject.SetActive(false);
		ComOtherInfo.gameObject.SetActive(true);
		ComEdit.gameObject.SetActive(false);
		ComGiftHistory.gameObject.SetActive(false);
		
		labelTitle.gameObject.SetActive(true);
		labelTitleWithBack.gameObject.SetActive(false);
		labelTitle.text = LanguageTable.Inst.Get( "profile:title" );

		// Unlike the other Show_ methods, the lock is released only when the panel's Init invokes
		// this callback, so buttons stay locked while it loads.
		ComOtherInfo.Init(characterId, isReload, () =>
		                  {
			Helper.LockExecute.UNLOCK("profile_buttons");
		});

		BackButtonController.Inst.Unregister( ComMyInfo );
		BackButtonController.Inst.Unregister( ComOtherInfo );
		BackButtonController.Inst.Unregister( ComEdit );
		BackButtonController.Inst.Unregister( ComGiftHistory );

		BackButtonController.Inst.Register( ComOtherInfo, OnClick_Close, true );
	}

	void Show_Edit()
	{
		type = Type.Edit;
		SetBackground(type);

		ComMyInfo.gameObject.SetActive(false);
		ComOtherInfo.gameObject.SetActive(false);
		ComEdit.gameObject.SetActive(true);
		ComGiftHistory.gameObject.SetActive(false);
		
		labelTitle.gameObject.SetActive(false);
		labelTitleWithBack.gameObject.SetActive(true);
		labelTitleWithBack.text = LanguageTable.Inst.Get( "profile:title2" );
		
		BackButtonController.Inst.Unregister( ComMyInfo );
		BackButtonController.Inst.Unregister( ComOtherInfo );
		BackButtonController.Inst.Unregister( ComEdit );
		BackButtonController.Inst.Unregister( ComGiftHistory );

		BackButtonController.Inst.Register( ComEdit, OnClick_Close, true );
		
		Helper.LockExecute.UNLOCK("profile_buttons");
	}

	void Show_GiftHistory(bool isReload = false)
	{
		type = Type.GiftHistory;
		SetBackground(type);
		
		ComMyInfo.gameObject.SetActive(false);
		ComOtherInfo.gameObject.SetActive(false);
		ComEdit.gameObject.SetActive(false);
		ComGiftHistory.gameObject.SetActive(true);
		
		labelTitle.gameObject.SetActive(false);
		labelTitleWithBack.gameObject.SetActive(true);
		labelTitleWithBack.text = LanguageTable.Inst.Get( "profile:title3" );
		
		ComGiftHistory.Init(characterId, isReload);

		BackButtonController.Inst.Unregister( ComMyInfo );
		BackButtonController.Inst.Unregister( ComOtherInfo );
		BackButtonController.Inst.Unregister( ComEdit );
		BackButtonController.Inst.Unregister( ComGiftHistory );

		BackButtonController.Inst.Register( ComGiftHistory, OnClick_Close, true );
		
		Helper.LockExecute.UNLOCK("profile_buttons");
	}

	/// <summary>
	/// The info views close the window; Edit and GiftHistory step back to an info view instead.
	/// </summary>
	public void OnClick_Close()
	{
		if(type == Type.MyInfo || 
		   type == Type.OtherInfo)
		{
			Close();
		}
		else
		{
			OnClick_Back();
		}
	}

	void Close()
	{
		TweenScale tween = gameObject.GetComponentInChildren<TweenScale>();
		// In Edit the closing tween starts only from Save's callback, so the window is destroyed
		// after the save completes.
		if(type == Type.Edit)
		{
			//Wait while saving.
			ComEdit.Save(()=>
			{
				Util.TweenReverse(tween, ()=>
				{
					Destroy(gameObject);
				});
			});
		}
		else
		{
			Util.TweenReverse(tween, ()=>
			{
				Destroy(gameObject);
			});
		}
	}

	public void OnClick_Back()
	{
		// Edit saves, then returns to own info; GiftHistory returns to own or other info depending
		// on whose id is shown.
		if(type == Type.Edit)
		{
			ComEdit.Save(()=>
			{
				Show_MyInfo();
			});
		}
		else if(characterId == Main.Inst.gameManager.UserMgr.Get().characterId)
		{
			Show_MyInfo();
		}
		else
		{
			Show_OtherInfo();
		}
	}

	public void OnClick_GiftHistory()
	{
		Util.DelayAction(this, 0f, ()=>
		{
			Show_GiftHistory();
		});
	}

	public void OnClick_EditProfile()
	{
		Util.DelayAction(this, 0f, Show_Edit);
	}

	public void OnClick_Like()
	{
		// Returns silently while another profile action holds the lock. The lock is released after
		// the "setlike" reply, when Reload runs a Show_ method.
		if(!Helper.LockExecute.LOCK("profile_buttons")) return;

		Helper.LoadingAttacher.ATTACH( );
		NetSender.Inst.Request_SetLike( characterId );
	}

	public void OnClick_Join()
	{
		if(!Helper.LockExecute.LOCK("profile_buttons")) return;
		Helper.LoadingAttacher.ATTACH( );


		// A null profile means nothing to join, so the lock and overlay are released at once.
		UserProfile profile = ComOtherInfo.GetProfile();
		if(profile != null)
		{
			LobbyAllSlotManager.LOCK_REASON lock_reason = LobbyAllSlotManager.LOCK_REASON.UNKNOWN;
			// The slot of the profile's last played table decides whether joining is allowed;
			// lock_reason picks the error message.
			bool is_lock = LobbyAllSlotManager.Inst.IsLock(profile.lastPlayTableInfo.slotId, out lock_reason);

			if(is_lock == false)
			{
				NetSender.Inst.Request_SlotJoinTo(profile.lastPlayTableInfo.slotId, profile.lastPlayTableInfo.tableId);
			}
			else
			{
				//Close popup.
				OnClick_Close();

				//And show error window later.
				Util.DelayAction(Main.Inst, 0.25f, ()=>
				{
					Helper.LoadingAttacher.DEATTACH();
					string description = ( lock_reason == LobbyAllSlotManager.LOCK_REASON.VIP ) ?
						LanguageTable.Inst.Get( "popup:err_vip_limit", "Default Message: Limited Vip" ) :
						LanguageTable.Inst.Get( "popup:err_level_limit", "Default Message: Limited Level" );
					
					// The confirm callback reopens the profile with this local copy after
					// OnClick_Close has already started destroying this window.
					string _characterId = characterId;
					
					var param = new PopupSelect.PopupSelectParam( Define.UIRule.SELECT_TYPE.CONFIRM, false, true ){
						strTitle = LanguageTable.Inst.Get( "popup:title_confirm" ),
						strDescription = description,	
						callbackConfirm = () => {
							
							// Unlocked before SHOW so the reopened window's buttons respond; SHOW
							// does nothing if a ProfileController still exists.
							Helper.LockExecute.UNLOCK("profile_buttons");
							
							//Re-open below window.
							SHOW( ProfileController.Type.OtherInfo, _characterId );
						}
					};
					PopupSelect.OPEN( param );
				});
			}
		}
		else
		{
			Helper.LockExecute.UNLOCK("profile_buttons");
			Helper.LoadingAttacher.DEATTACH( );
		}
	}

	public void OnClick_AddFriend()
	{
		if(!Helper.LockExecute.LOCK("profile_buttons")) return;
		Helper.LoadingAttacher.ATTACH( );

		//Get Invite Code.
		UserProfileCacheManager.Inst.Load(characterId, (UserProfile profile)=>
		               {
			if( profile != null )
			{
				if(!Main.Inst.gameManager.FriendMgr.Invite_Friend( profile.inviteCode, characterId ))
				{
					Helper.LockExecute.UNLOCK("profile_buttons");
					Helper.LoadingAttacher.DEATTACH( );
					
				}
			}
			else
			{
				Helper.LockExecute.UNLOCK("profile_buttons");
				Helper.LoadingAttacher.DEATTACH( );
			}
		}, false);
	}

	public void OnClick_RemoveFriend()
	{
		if(!Helper.LockExecute.LOCK("profile_buttons")) return;
		Helper.LoadingAttacher.ATTACH( );

		NetSender.Inst.Request_FriendRemove( characterId );
	}

	public override void OnCloseProfile (Param param)
	{
		Close();
	}

	public override void OnReceiveNetwork (Param param)
	{
		// Every handled reply removes the overlay, then Reload rebuilds the current panel, whose
		// Show_ method releases the button lock.
		if(param.netData.key == "setlike")
		{
			Helper.LoadingAttacher.DEATTACH( );
			Reload();
		}
		else if(param.netData.key == "inviterequest")
		{
			Helper.LoadingAttacher.DEATTACH( );
			
			// A failed invite is mapped to a message key by errorCode; for example, 4 gives
			// "addfriend:already_add". Codes outside 1–6 keep the fallback text. The popup's
			// confirm also calls Reload, so the lock is released either way.
			bool result = param.netData.N[ "result" ].AsBool;
			int errorCode = param.netData.N[ "errorCode" ].AsInt;

			//If success then finished.
			if(result)
			{
				Reload();
			}
			//Else show popup.
			else
			{					
				string title = LanguageTable.Inst.Get("popup:err_title");
				string description = "Uknown";
				
				if( errorCode == 1 )
				{
					description = LanguageTable.Inst.Get("popup:err_friend_limit02");
				}
				else if( errorCode == 2 )
				{
					description = LanguageTable.Inst.Get("addfriend:fail_add");
				}
				else if( errorCode == 3 )
				{
					description = LanguageTable.Inst.Get("popup:err_request_limit02");
				}
				else if( errorCode == 4 )
				{
					description = LanguageTable.Inst.Get("addfriend:already_add");
				}
				else if( errorCode == 5 )
				{
					description = LanguageTable.Inst.Get("popup:err_request_limit01");
				}
				else if( errorCode == 6 )
				{
					description = LanguageTable.Inst.Get("popup:err_request_limit03");
				}

				var param2 = new PopupSelect.PopupSelectParam( Define.UIRule.SELECT_TYPE.CONFIRM, false, true ){
					strTitle = title,
					strDescription = description,	
					callbackConfirm = Reload
				};
				PopupSelect.OPEN( param2 );
			}
		}
		else if(param.netData.key == "removefriend")
		{
			Helper.LoadingAttacher.DEATTACH( );
			
			Reload();
		}
	}

	public static void SHOW(Type type, string characterId = null, bool popupWithOther = false, GameObject parent = null)
	{
		// Only one profile window may exist; a second call while one is open does nothing.
		if(FindObjectOfType<ProfileController>() != null) return;

		if(type == Type.OtherInfo && 
		   characterId == Main.Inst.gameManager.UserMgr.Get().characterId)
		{
			type = Type.MyInfo;
		}

		// For MyInfo this method only attaches the overlay and requests the user's profile; it
		// builds no window on this path. MyInfoOpen is the type that builds the own-info window:
		// it detaches that overlay and continues as MyInfo.
		if(type == Type.MyInfo)
		{
			Helper.LoadingAttacher.ATTACH();
			//Must load always.
			NetSender.Inst.Request_Profile( Main.Inst.gameManager.UserMgr.Get().characterId );
		}
		else
		{
			if( type == Type.MyInfoOpen )
			{
				Helper.LoadingAttacher.DEATTACH();
				type = Type.MyInfo;
			}

			if(parent == null)
			{
				parent = GameObject.Find("UI Root");
			}

			if(prefab == null)
			{
				Helper.LoadingAttacher.ATTACH();
				AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, "AssetBundles/Game_Common/Prefab/Prefab_Profile", "Prefab_Profile", "Game_Common", (GameObject _prefab)=>
				{
					prefab = _prefab;
					if(type == Type.OtherInfo)
					{
						UserProfileCacheManager.Inst.Load(characterId, (UserProfile profile)=>
						                                  {
							Helper.LoadingAttacher.DEATTACH();
							GameObject obj = Util.Instantiate(_prefab, parent);
							obj.GetComponent<ProfileController>().Init(characterId, type, popupWithOther);
							obj.SetActive(true);
						}, false);
					}
					else
					{
						Helper.LoadingAttacher.DEATTACH();
						GameObject _obj = Util.Instantiate(_prefab, parent);
						_obj.GetComponent<ProfileController>().Init(characterId, type, popupWithOther);
						_obj.SetActive(true);
					}
				}, false);
			}
			else
			{
				//Must load always.
				if(type == Type.OtherInfo)
				{
					Helper.LoadingAttacher.ATTACH();
					UserProfileCacheManager.Inst.Load(characterId, (UserProfile profile)=>
					{
						Helper.LoadingAttacher.DEATTACH();
						GameObject obj = Util.Instantiate(prefab, parent);
						obj.GetComponent<ProfileController>().Init(characterId, type, popupWithOther);
						obj.SetActive(true);
					}, false);
				}
				else
				{
					// MyInfo, Edit and GiftHistory with a cached prefab are instantiated
					// immediately, with no overlay.
					GameObject obj = Util.Instantiate(prefab, parent);
					obj.GetComponent<ProfileController>().Init(characterId, type, popupWithOther);
					obj.SetActive(true);
				}
			}
		}
	}
}
