/*
 * Fills one UI element with one field of a user profile, and Type picks the field for each
 * component. Update pushes a profile to active child components of a given Type, and ATTACH pushes
 * it to all of them. UpdateData caches the profile in User and calls a setter, which writes to
 * whichever UILabel, tk2dTextMesh, UISprite, UITexture or UIButton sits on the same object.
 * OnEnable redraws from that cache, and the click handlers send their requests with the ids it
 * holds, so UpdateData must have run before any of them acts.
 */
using UnityEngine;

using SimpleJSON;
using Define;
using System;

public class ProfileInfoAttacher : MonoBehaviour
{
    public Define.InfoRule.USERINFO_TYPE Type;
	/// <summary>
	/// Its meaning depends on Type. It is a string.Format template for plain text and a three-slot
	/// template for LOCATION_SEX_AGE. It is "edit" for MESSAGE and "lobby" for VIP_ICON. It is a
	/// slot id for INVENTORY and the full bar width for EXP_BAR on non-filled sprites.
	/// </summary>
	public string format;

    /// <summary>
    /// Last non-null profile given to UpdateData; OnEnable and every click handler read it.
    /// </summary>
    Define.InfoRule.UserProfile User;

    public static void Update(GameObject obj, Define.InfoRule.UserProfile user, Define.InfoRule.USERINFO_TYPE type)
    {
        // Also returns a component on obj itself and skips inactive children, which keep the
        // profile they cached earlier.
        ProfileInfoAttacher[] attachers = obj.GetComponentsInChildren<ProfileInfoAttacher>() as ProfileInfoAttacher[];

        for (int i = 0; i < attachers.Length; ++i)
        {
            if (attachers[i].Type == type)
            {
                attachers[i].UpdateData(user);
            }
        }
    }
    public static void ATTACH(GameObject obj, Define.InfoRule.UserProfile user)
    {
        ProfileInfoAttacher[] attachers = obj.GetComponentsInChildren<ProfileInfoAttacher>() as ProfileInfoAttacher[];

        foreach(ProfileInfoAttacher attacher in attachers)
        {
            attacher.UpdateData(user);
        }
        
    }

	// Use this for initialization
	void Start () {
        
	}

    void OnEnable()
    {
        // Skipped until Main exists; with nothing cached, UpdateData returns at once.
        if (Main.IsInstance() == true)
        {
            this.UpdateData(User);
        }
    }

    public void UpdateData(Define.InfoRule.UserProfile user)
    {
        // A null profile leaves both the cache and the shown value unchanged.
        if (user == null)
        {
            return;
        }
        User = user;
        switch(Type)
        {
            case Define.InfoRule.USERINFO_TYPE.NAME:
                SetText(user.name);
                break;
  
            case Define.InfoRule.USERINFO_TYPE.CHIP:
                    SetText(Define.UIRule.TransValueToString.ToMoney(user.chip));
                break;

            case Define.InfoRule.USERINFO_TYPE.TICKET:
                    SetText(Define.UIRule.TransValueToString.ToMoney(user.ticket));
                break;

            case Define.InfoRule.USERINFO_TYPE.CHIP_FULL:
                    SetText(user.chip.ToString());
                break;

            case Define.InfoRule.USERINFO_TYPE.TICKET_FULL:
                    SetText(user.ticket.ToString());
                break;

            case Define.InfoRule.USERINFO_TYPE.PHOTO:
                    SetPhoto(user);
                break;

            case Define.InfoRule.USERINFO_TYPE.LEVEL:
                SetText(user.level.ToString());
                break;

            case Define.InfoRule.USERINFO_TYPE.EXP_BAR:
                // expAmount is read as a percentage: 45 becomes 0.45 for the bar.
                SetProcessBar(user.expAmount * 0.01f);
                break;

            case Define.InfoRule.USERINFO_TYPE.VIP:
                SetText( user.vip.ToString());
                break;

            case Define.InfoRule.USERINFO_TYPE.VIP_FRAME:
                SetVipTier(user.vip);
                break;

            case Define.InfoRule.USERINFO_TYPE.VIP_POINT:
                SetText(Define.UIRule.TransValueToString.ToPoint(user.point));
                break;

            case Define.InfoRule.USERINFO_TYPE.VIP_ICON:
                    SetVipTierIcon(user.vip);
                break;

            case Define.InfoRule.USERINFO_TYPE.VIP_BUTTON:
                SetVipTierButton(user.vip);
                break;

            case Define.InfoRule.USERINFO_TYPE.MESSAGE:
                    SetGreetingMessage(user.message);
                break;

            case Define.InfoRule.USERINFO_TYPE.LOCATION:
                // An empty location shows "-", as does an age of 0 below.
                SetText( user.location == string.Empty ? "-" : user.location);
                break;

            case Define.InfoRule.USERINFO_TYPE.SEX:
                    // sexType is a SEX_TYPE, so this calls the SetText overload that turns it into
                    // a translated word.
                    SetText(user.sexType);
                break;

            case Define.InfoRule.USERINFO_TYPE.AGE:
                    SetText(user.age == 0 ? "-" : user.age.ToString() );
                break;

            case Define.InfoRule.USERINFO_TYPE.LIKECOUNT:
                    SetText(Define.UIRule.TransValueToString.ToMoney(user.likeCount));
                break;

            case Define.InfoRule.USERINFO_TYPE.LIKEREMAINTIME:
                    SetLikeTimeText(user.remainLikeAgainTime);
                break;

            case Define.InfoRule.USERINFO_TYPE.INVITECODE:
                    SetText(user.inviteCode);
                break;

            case Define.InfoRule.USERINFO_TYPE.SLOT_JOIN:
                SetSlotJoin(user.lastPlayTableInfo);
                break;

            // Both slot fields read slotId from lastPlayTableInfo, where 0 means no last table and
            // gives empty text.
            case Define.InfoRule.USERINFO_TYPE.SLOT_TITLE:
                SetSlotTitle(user.lastPlayTableInfo.slotId);
                break;

            case Define.InfoRule.USERINFO_TYPE.SLOT_MINBET:
                SetSlotMinBet(user.lastPlayTableInfo.slotId);
                break;

            case Define.InfoRule.USERINFO_TYPE.ADDREMOVE_FRIEND:
                SetAddRemoveFriend();
                break;

            case Define.InfoRule.USERINFO_TYPE.LOCATION_SEX_AGE:
                SetLocationSexAge(user);
                break;

            case Define.InfoRule.USERINFO_TYPE.INVENTORY:
                SetInventory(user);
                break;
        }
    }

    /// <summary>
    /// A button on the object gets a state and click handler; without one, a label on it gets the
    /// add or remove caption.
    /// </summary>
    void SetAddRemoveFriend()
    {
        UIButton button = gameObject.GetComponent<UIButton>();
        UILabel label = gameObject.GetComponent<UILabel>();

        if (button != null)
        {
            // A pending request disables the button but leaves any earlier onClick assigned, which
            // is why the click handlers check enabled.
            if (User.inTheRequest)
            {
                button.enabled = false;
                button.SetState(UIButtonColor.State.Disabled, true);
            }
            else if (User.isFriend)
            {
                // Assigning onClick replaces the previous delegate, so repeated updates never
                // stack handlers.
                UIEventListener.Get(button.gameObject).onClick = OnClick_RemoveFriend;
                button.enabled = true;
                button.SetState(UIButtonColor.State.Normal, true);
            }
            else
            {
                UIEventListener.Get(button.gameObject).onClick = OnClick_AddFriend;
                button.enabled = true;
                button.SetState(UIButtonColor.State.Normal, true);
            }
        }
        else if( label != null )
        {
            // The label form ignores inTheRequest and shows only add or remove.
            if( User.isFriend )
            {
                label.text = ISingleton<LanguageTable>.Inst.Get("profile:removefriend");
            }
            else
            {
                label.text = ISingleton<LanguageTable>.Inst.Get("profile:addfriend");
            }
        }
    }

    void SetSlotTitle(int slotId)
    {
        if (slotId == 0)
        {
            SetText(string.Empty);
            return;
        }

        // The id is padded to four digits: slot 7 looks up "slot:title_0007".
        SetText(ISingleton<LanguageTable>.Inst.Get(string.Format("slot:title_{0:0000}", slotId)));
    }

    void SetSlotMinBet(int slotId)
    {
        if (slotId == 0)
        {
            SetText(string.Empty);
            return;
        }

        Define.InfoRule.LobbyAllSlot info = ISingleton<LobbyAllSlotManager>.Inst.Get(slotId);
        // A slot missing from the lobby slot list also gives empty text.
        if (info == null)
        {
            SetText(string.Empty);
            return;
        }

        SetText(Define.UIRule.TransValueToString.ToMoney(info.minBet));
    }

    void SetSlotJoin(Define.InfoRule.SlotTableInfo tableInfo)
    {
        UIButton button = gameObject.GetComponent<UIButton>();

        // The button is disabled when there is no last table, for a friendOnly table when the
        // player is not a friend, and for any inviteOnly table. Only other tables enable it and
        // wire OnClick_SlotJoin. Without a UIButton, nothing changes.
        if (button != null)
        {
            if (tableInfo.slotId == 0)
            {
                button.enabled = false;
                button.SetState(UIButtonColor.State.Disabled, true);
            }
            else
            {
                if (tableInfo.tableType == "friendOnly" && User.isFriend == false)
                {
                    button.enabled = false;
                    button.SetState(UIButtonColor.State.Disabled, true);
                }
                else if (tableInfo.tableType == "inviteOnly")
                {
                    button.enabled = false;
                    button.SetState(UIButtonColor.State.Disabled, true);
                }
                else
                {
                    button.enabled = true;
                    button.SetState(UIButtonColor.State.Normal, true);
                    UIEventListener.Get(button.gameObject).onClick = OnClick_SlotJoin;
                }
            }

            return;
        }
    }

    void SetLikeTimeText(long remainLikeAgainTime)
    {
        UILabel label = gameObject.GetComponent<UILabel>();
        UIButton button = gameObject.GetComponent<UIButton>();

        // Time left before another like, taken against the server clock and floored at 0; a
        // difference of 61 shows ceil(61/60) = 2 minutes in the label below.
        float remainSec = Mathf.Max(0.0f, remainLikeAgainTime - Main.GetInstance().serverTime.GetCurrentServerTime());
        
        // At zero the button is enabled or the label reads "Like"; a button on the same object
        // takes priority over a label.
        if (remainSec == 0.0f)
        {
            if (button != null)
            {
                button.enabled = true;
                button.SetState(UIButtonColor.State.Normal, true);
            }
            else if (label != null)
            {
                label.text = "Like";
            }
        }
        else
        {
            if (button != null)
            {
                button.enabled = false;
                button.SetState(UIButtonColor.State.Disabled, true);
            }
            else if (label != null)
            {
                int min = (int)Mathf.Ceil(remainSec / 60.0f);
                label.text = string.Format(ISingleton<LanguageTable>.Inst.Get("profile:button004"), min);
            }
        }
    }

    /// <summary>
    /// Male and Female get their own translated words; every other value, None included, gets the
    /// "other" entry.
    /// </summary>
    void SetText(Define.InfoRule.SEX_TYPE type)
    {
        if (type == Define.InfoRule.SEX_TYPE.Male)
        {
            SetText(ISingleton<LanguageTable>.Inst.Get("Profile:male"));
        }
        else if (type == Define.InfoRule.SEX_TYPE.Female)
        {
            SetText(ISingleton<LanguageTable>.Inst.Get("Profile:female"));
        }
        else
        {
            SetText(ISingleton<LanguageTable>.Inst.Get("Profile:other"));
        }
    }

    /// <summary>
    /// When format is set it wraps the text first, so "Lv.{0}" with "12" gives "Lv.12". The result
    /// goes to both a UILabel and a tk2dTextMesh if both are present.
    /// </summary>
    void SetText(string text)
    {
        UILabel label = gameObject.GetComponent<UILabel>();
        tk2dTextMesh meshText = gameObject.GetComponent<tk2dTextMesh>();

		if( string.IsNullOrEmpty( format ) == false )
		{
			text = string.Format( format, text );
		}

        if (label != null)
        {
            label.text = text;
        }
        if (meshText != null)
        {
            meshText.text = text;
        }
    }

    /// <summary>
    /// Does not use format as a template. The text is wrapped in NGUI color tags, one color for the
    /// empty-message text and another for a real message.
    /// </summary>
    void SetGreetingMessage(string text)
    {
        UILabel label = gameObject.GetComponent<UILabel>();
        tk2dTextMesh meshText = gameObject.GetComponent<tk2dTextMesh>();

        if (text == string.Empty)
        {
            // format "edit" selects the profile:message entry; anything else selects
            // profile:nomessage.
            if (string.IsNullOrEmpty(format) == false && format == "edit")
            {
                text = string.Format("[474065]{0}[-]", ISingleton<LanguageTable>.Inst.Get("profile:message"));
            }
            else
            {
                text = string.Format("[474065]{0}[-]", ISingleton<LanguageTable>.Inst.Get("profile:nomessage"));
            }
        }
        else
        {
            text = "[8179BD]" + text + "[-]";
        }

        if (label != null)
        {
            label.text = text;
        }
        if (meshText != null)
        {
            meshText.text = text;
        }
    }
    
    void SetLocationSexAge(Define.InfoRule.UserProfile user)
    {
        UILabel label = gameObject.GetComponent<UILabel>();
        tk2dTextMesh meshText = gameObject.GetComponent<tk2dTextMesh>();

        // format must hold {0}, {1} and {2} for location, sex and age; without it the element is
        // left untouched.
        if (string.IsNullOrEmpty(format))
        {
            return;
        }

        string text;
        // With all three unset, the line shows the three placeholder words in one color. Otherwise
        // each missing part gets its own placeholder and each given part gets the value color, and
        // the whole string is wrapped once more.
        if (user.location == string.Empty && user.sexType == Define.InfoRule.SEX_TYPE.None && user.age == 0)
        {
            text = "[474065]" + string.Format(format, ISingleton<LanguageTable>.Inst.Get("profile:location"), ISingleton<LanguageTable>.Inst.Get("profile:sex"), ISingleton<LanguageTable>.Inst.Get("profile:age")) + "[-]";
        }
        else
        {
            text = string.Format(format, 
                (user.location == string.Empty ? "[474065]" + ISingleton<LanguageTable>.Inst.Get("profile:location") + "[-]" : "[9589BD]" + user.location + "[-]"),
                (ISingleton<LanguageTable>.Inst.Get(user.sexType) == string.Empty ? "[474065]" + ISingleton<LanguageTable>.Inst.Get("profile:sex") + "[-]" : "[9589BD]" + ISingleton<LanguageTable>.Inst.Get(user.sexType) + "[-]"),
                (user.age == 0 ? "[474065]" + ISingleton<LanguageTable>.Inst.Get("profile:age") + "[-]" : "[9589BD]" + user.age.ToString() + "[-]")
                );

            text = "[9589BD]" + text + "[-]";
        }

        if (label != null)
        {
            label.text = text;
        }
        if (meshText != null)
        {
            meshText.text = text;
        }
    }

    void SetInventory(Define.InfoRule.UserProfile user)
    {
        // format holds the slot id as an integer, and int.Parse throws on anything else. A slot
        // absent from the inventory is passed with a count of 0, and the object needs an
        // InventorySlot component.
        int slotId = int.Parse(format);
        bool inventory = user.inventory.ContainsKey(slotId);
        gameObject.GetComponent<Lobby.LuckyBox.InventorySlot>().Init(slotId, inventory, inventory ? user.inventory[slotId] : 0, 0);
    }

    void SetTexture(Texture2D texture)
    {
        UITexture tex = gameObject.GetComponent<UITexture>();

        if (tex != null)
        {
            tex.mainTexture = texture;
        }
    }
    void SetPhoto(Define.InfoRule.UserProfile user)
    {
        UITexture tex = gameObject.GetComponent<UITexture>();
        if (tex != null)
        {
            // The URL is built from the character id, the photo field and the sex type; the cache
            // manager loads it into the texture at 280 x 280 with bilinear filtering.
            string photoUrl = Main.Inst.gameManager.OthersMgr.GetProfilePicture(user.characterId, user.photo, user.sexType);
            TextureCacheManager.Inst.Attach(tex, photoUrl, 280, 280, FilterMode.Bilinear);
        }
    }
    void SetVipTier(int vip)
    {
        // Tier 99 uses the tier 5 ring, "user_vipring_05", while tier 3 gives "user_vipring_03".
        if (vip == 99)
        {
            vip = 5;
        }

        UISprite sprite = gameObject.GetComponent<UISprite>();

        // UISprite test
        if( sprite != null)
        {
            sprite.spriteName = string.Format("user_vipring_{0:00}", vip);
        }
    }

    void SetVipTierIcon(int vip)
    {
		UISprite sprite = gameObject.GetComponent<UISprite>();
		UITexture tex = gameObject.GetComponent<UITexture>();

        // A sprite gets "common_emblem_vip" plus the tier, with no special case for 99, and the
        // object is activated.
        if (sprite != null)
        {
            gameObject.SetActive(true);
            sprite.spriteName = string.Format("common_emblem_vip{0}", vip);
            sprite.enabled = true;

        }
        else
        { // UITexture, Lobby's Vip Button test
			string iconName = string.Empty;
			// For a texture, tier 0 with format "lobby" uses the "_moreinfo" variant and tier 99
			// uses the experience emblem.
			if (format == "lobby" && vip == 0)
			{
				iconName = string.Format("common_emblem_vip{0}_moreinfo", vip);
			}
			else if (vip == 99)
			{
				iconName = "common_emblem_vip_experience";
			}
			else
			{
				iconName = string.Format("common_emblem_vip{0}", vip);
			}
			// The texture loads from the Game_Common asset bundle asynchronously; the UITexture is
			// assigned and enabled only when the callback runs.
			AssetBundleManager.getAssetAsync<Texture2D>(this, "AssetBundles/Game_Common/Texture/Vip/" + iconName, iconName, "Game_Common", (Texture2D texture) =>
			{
				tex.mainTexture = texture;
				tex.enabled = true;
			});
        }
    }
    
    void SetVipTierButton(int vip)
    {
        UISprite sprite = gameObject.GetComponent<UISprite>();

        // UISprite test
        if (sprite != null)
        {
            // Tier 2 gives "button_VIP_02".
            sprite.spriteName = string.Format("button_VIP_{0:00}", vip);
        }
    }

    /// <summary>
    /// Works like the single-value form below but first takes the ratio curV / maxV.
    /// </summary>
    void SetProcessBar(float curV, float maxV)
    {
        UISprite sprite = gameObject.GetComponent<UISprite>();

        // UISprite test
        if (sprite != null)
        {
            float v = curV / maxV;
            
            if (sprite.type == UIBasicSprite.Type.Filled)
            {
                sprite.fillAmount = v;
            }
            else
            {
				if (v == 0.0f)
				{
					sprite.enabled = false;
				}
				else
				{
					sprite.width = Mathf.RoundToInt(v * global::Util.toFloat(format));
				}
            }
        }
    }

	/// <summary>
	/// amount is a 0..1 fill. Filled sprites take it as fillAmount, and an amount of 0 hides any
	/// other sprite. Other sprites get width round(amount * Util.toFloat(format)), so 0.45 against
	/// a width of 200 gives 90.
	/// </summary>
	void SetProcessBar(float amount)
	{
		UISprite sprite = gameObject.GetComponent<UISprite>();

		// UISprite test
		if( sprite != null )
		{
			float v = amount;
            
			if( sprite.type == UIBasicSprite.Type.Filled )
			{
				sprite.fillAmount = v;
			}
			else
			{
				if( v == 0.0f )
				{
					sprite.enabled = false;
				}
				else
				{
					sprite.enabled = true;
					sprite.width = Mathf.RoundToInt( v * global::Util.toFloat( format ) );
				}
			}
		}
	}

    /// <summary>
    /// NGUI calls this on click. Only BTN_PROFILE and PHOTO components respond: they log the
    /// "userprofile" first action and open the other-user profile for the cached character id.
    /// </summary>
    public void OnClick()
    {
        if (Type == Define.InfoRule.USERINFO_TYPE.BTN_PROFILE || Type == Define.InfoRule.USERINFO_TYPE.PHOTO)
        {
            TrackLogManager.Inst.FirstAction("userprofile");
            ProfileController.SHOW(ProfileController.Type.OtherInfo, this.User.characterId, false);
        }
    }

    public void OnClick_AddFriend(GameObject obj)
    {
        UIButton b = obj.GetComponent<UIButton>();
        // Blocks clicks on a button that was disabled while its handler stayed assigned.
        if (b == null || b.enabled == false)
        {
            return;
        }

        Main.Inst.gameManager.FriendMgr.Invite_Friend(this.User.inviteCode, this.User.characterId);
    }

    public void OnClick_RemoveFriend(GameObject obj)
    {
        UIButton b = obj.GetComponent<UIButton>();
        if (b == null || b.enabled == false)
        {
            return;
        }

        NetSender.Inst.Request_FriendRemove(this.User.characterId);
    }

    public void OnClick_SlotJoin(GameObject obj)
    {
        UIButton b = obj.GetComponent<UIButton>();
        if (b == null || b.enabled == false)
        {
            return;
        }

        // A root loading overlay goes up before the join request and pauses the back button until
        // DEATTACH(null) removes it.
        Helper.LoadingAttacher.ATTACH(null);
        NetSender.Inst.Request_SlotJoinTo(this.User.lastPlayTableInfo.slotId, this.User.lastPlayTableInfo.tableId);
    }
}
