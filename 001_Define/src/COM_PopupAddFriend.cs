/*
 * Runs the add-friend popup: it shows the player's own invite code, submits a typed friend code
 * through the friend manager under a two-second lock with a loading overlay, and handles the
 * inviterequest reply. Success clears the input and shows a success line. Error code 2 shows an
 * inline failure, while any other code closes this popup and opens a confirm dialog whose button
 * calls OnClick_AddFriends on the LobbyFriendsController found in the scene. Exit unregisters the
 * back button and destroys the object after the scale tween plays in reverse.
 */
using UnityEngine;
using SimpleJSON;

public class COM_PopupAddFriend : GameBehaviour
{
    public UILabel labelFriendCode;
    public UIInput inputFriendCode;
    public UISprite sprLine;
    public UILabel labelMessageError;

	void Start ()
    {
        BackButtonController.Inst.Register (this, OnClick_Exit);

        // The localized template receives the player's invite code as its first format argument.
        labelFriendCode.text = string.Format( ISingleton <  LanguageTable >.Inst.Get("addfriend:friendcode"),Main.GetInstance().gameManager.UserMgr.Get().inviteCode );
    }

    public void OnClick_InputCancel()
    {
        inputFriendCode.value = string.Empty;
    }

    public void OnClick_Submit()
    {
		// Empty input returns before the lock is taken, so an empty submit does not hold up the
		// next attempt.
		if (string.IsNullOrEmpty(inputFriendCode.value))
			return;

		// A false result from LOCK stops the submit before the overlay is attached or any request
		// is made.
		if(false == Helper.LockExecute.LOCK("addfriend", 2.0f))
		{
			return;
		}

        Helper.LoadingAttacher.ATTACH(null);

		// When Invite_Friend returns false the addfriend lock is released right away instead of
		// being held.
		if (false == Main.Inst.gameManager.FriendMgr.Invite_Friend(inputFriendCode.value.Trim()))
		{
			Helper.LockExecute.UNLOCK("addfriend");
		}
    }

    public void OnClick_Exit()
    {
        BackButtonController.Inst.Unregister (this);
		
		TweenScale ts = this.gameObject.GetComponentInChildren<TweenScale> ();

		Util.TweenReverse (ts, 
			() =>
			{
				GameObject.Destroy(this.gameObject);
			}
		);
    }

    public override void OnReceiveNetwork(Param param)
    {
        if (param.netData.key == "inviterequest")
        {
            // The overlay is removed for every inviterequest reply, including one with no body.
            Helper.LoadingAttacher.DEATTACH(null);
            if (param.netData.N != null)
            {
                bool isSuccess = param.netData.N["result"].AsBool;

                if (isSuccess)
                {
                    // Drops the cached profile of the added character, keyed by the characterID in
                    // the reply.
                    UserProfileCacheManager.Inst.Remove(param.netData.N["characterID"].Value);

                    this.sprLine.gameObject.SetActive(false);
                    this.labelMessageError.gameObject.SetActive(true);
                    labelMessageError.text = ISingleton<LanguageTable>.Inst.Get("addfriend:success_add");
                    inputFriendCode.value = string.Empty;
                }   
                else
                {
                    this.sprLine.gameObject.SetActive(false);
                    this.labelMessageError.gameObject.SetActive(true);

                    // Codes 1, 3, 4, 5 and 6 get their own messages and any other code shows the
                    // raw number, e.g. code 9 reads Unknown Error (code: 9).
                    int errorCode = param.netData.N["errorCode"].AsInt;
                    if(errorCode == 2)
                    {
                        labelMessageError.text = ISingleton <  LanguageTable >.Inst.Get("addfriend:fail_add");
                    }
                    else
                    {
                        string msg = "Unknown Error (code: " + errorCode + ")";
                        if(errorCode == 1)
                        {
							msg = ISingleton <  LanguageTable >.Inst.Get("popup:err_friend_limit02");//OUTGAME_ERROR_FRIEND_COUNT_MAX_BOTH_SLOT
                        }
                        else if(errorCode == 3)
                        {
                            msg = ISingleton <  LanguageTable >.Inst.Get("popup:err_request_limit02");//OUTGAME_ERROR_SEND_FRIEND_REQUEST_MAX_SLOT
                        }
                        else if(errorCode == 4)
                        {
                            msg = ISingleton <  LanguageTable >.Inst.Get("addfriend:already_add");//OUTGAME_ERROR_ALREADY_FRIEND
                        }
						else if(errorCode == 5)
						{
							msg = ISingleton <  LanguageTable >.Inst.Get("popup:err_request_limit01");//OUTGAME_ERROR_SEND_FRIEND_REQUEST_PER_DAY_MAX
						}
						else if(errorCode == 6)
						{
							msg = ISingleton <  LanguageTable >.Inst.Get("popup:err_request_limit03");//OUTGAME_ERROR_RECV_FRIEND_REQUSET_PER_DAY_MAX
						}
                        PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false, true)
                        {
                            strTitle = ISingleton <  LanguageTable >.Inst.Get("popup:title_confirm"),
                            strDescription = msg,
                            callbackConfirm = () =>
                            {
                                GameObject.FindObjectOfType<LobbyFriendsController>().OnClick_AddFriends();
                            }
                        });
                        // The popup closes itself right after opening the confirm dialog, so only
                        // code 2 keeps it open for another try.
                        OnClick_Exit();
                    }
                }
            }
        }
    }

	/// <summary>
	/// Loads the prefab synchronously from the Lobby_Common bundle and spawns it active under
	/// parent.
	/// </summary>
	public static void SHOW(GameObject parent)
	{
        GameObject item = Util.Instantiate(AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/Prefab/Popup_Friend_AddFriend", "Popup_Friend_AddFriend", "Lobby_Common"), parent);
		item.SetActive(true);
	}
}
