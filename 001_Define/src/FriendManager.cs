/*
 * Keeps the player's friend profiles in a list searched linearly by characterId. Set updates a
 * stored profile and drops it from UserProfileCacheManager; Invite_Friend and GetMaxFriend read
 * the friend limit from the vip_tier table for the current user's vipOrigin level.
 */
using UnityEngine;
using System.Collections.Generic;
using Define;
using UIRule = Define.UIRule;
using InfoRule = Define.InfoRule;

public class FriendManager
{ 
	private List<InfoRule.UserProfile> listFriend = new List<InfoRule.UserProfile>();
	
	public FriendManager()
	{
		
	}

	public void Init()
	{
		
	}

	public void Reset()
	{
		listFriend.Clear();
	}

	public bool IsFriend(string characterId)
	{
		return Get(characterId) == null ? false : true;
	}

	public int Count()
	{
		return listFriend.Count;
	}

	/// <summary>
	/// Returns true without checking duplicates or the friend limit.
	/// </summary>
	public bool Add(InfoRule.UserProfile data)
	{
		listFriend.Add(data);
		
		return true;
	}

	/// <summary>
	/// Returns the first profile with a matching id, or null.
	/// </summary>
	public InfoRule.UserProfile Get(string characterId)
	{
		foreach(var tmp in listFriend)
		{
			if(tmp.characterId == characterId)
			{
				return tmp;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Updates the stored entry from profile via Util.CloneObject; returns false when the id is not
	/// in the list.
	/// </summary>
	public bool Set(InfoRule.UserProfile profile)
	{
		foreach(var tmp in listFriend)
		{
			if(tmp.characterId == profile.characterId)
			{
				Util.CloneObject<InfoRule.UserProfile>(profile, tmp);
				UserProfileCacheManager.Inst.Remove(profile.characterId);

				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns the live list, so changes made by the caller affect this manager.
	/// </summary>
	public List<InfoRule.UserProfile> GetList()
	{
		return listFriend;
	}

	/// <summary>
	/// At or above the limit, removes the loading overlay, shows an error popup with a different
	/// text for VIP level 10 and up, and returns false without sending; e.g. friends_num 50 with 50
	/// friends is blocked.
	/// </summary>
	public bool Invite_Friend (string inviteCode, string characterId = null)
	{
		int lv = Main.Inst.gameManager.UserMgr.Get().vipOrigin;
		DB_VipTier vipTierItem = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier> (DBTools.VipTier2ID (lv)); 
		if(listFriend.Count >= vipTierItem.friends_num)
		{
			Helper.LoadingAttacher.DEATTACH();

			string description = lv < 10 ? ISingleton<LanguageTable>.Inst.Get("popup:err_friend_limit") : ISingleton<LanguageTable>.Inst.Get("popup:err_friend_limit02");

			PopupSelect.OPEN(new PopupSelect.PopupSelectParam(UIRule.SELECT_TYPE.CONFIRM, false, true)
			{
				strTitle = ISingleton<LanguageTable>.Inst.Get("popup:err_title"), 
				strDescription = description,
			});
			return false;
		}
		
		NetSender.Inst.Request_FriendRequest(inviteCode, characterId);

		return true;
	}

	/// <summary>
	/// Same vip_tier lookup as Invite_Friend.
	/// </summary>
	public int GetMaxFriend()
	{
		int lv = Main.Inst.gameManager.UserMgr.Get().vipOrigin;
		DB_VipTier vipTierItem = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier> (DBTools.VipTier2ID (lv)); 

		return vipTierItem.friends_num;
	}
}
