/*
 * Keeps up to five other players in numbered slots, each null when free, and drives their UI
 * panels through Main.Inst.uiManager. Init must run first: it creates slots 0 to 4 and reloads the
 * locally saved ban list. UpdateOtherUsers reconciles the slots with the server's current id list,
 * freeing players who have left and adding or refreshing the rest. UpdateOthersEffect plays each
 * occupant's effect. Banned players keep their slot but are shown with a default picture.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class OthersManager
{
	private Dictionary<int, Define.InfoRule.UserProfile> dicUsers;
	private int count;

	public OthersManager()
	{
		dicUsers = new Dictionary<int, Define.InfoRule.UserProfile>();
	}
	
	/// <summary>
	/// Ban list kept both as the saved '|'-joined string and as a list used for lookups; the two
	/// are updated together.
	/// </summary>
	private string strBanList = string.Empty;
	private List<string> banList = new List<string>();
	
	public void Init()
	{
		if(dicUsers == null)
		{
			dicUsers = new Dictionary<int, Define.InfoRule.UserProfile>();
		}
		
		dicUsers.Clear();		
		
		// Five slots keyed 0 to 4, all empty; UpdateOthersEffect indexes these keys directly.
		for(int i = 0 ; i < 5 ; ++i)
		{
			Define.InfoRule.UserProfile data = null;
			dicUsers.Add(i, data);
		}
		
		count = 0;
		
		banList.Clear();
		strBanList = EncryptedPlayerPrefs.GetString("banList");

		if(!string.IsNullOrEmpty(strBanList))
		{
			string[] strArr = strBanList.Split('|');
			banList.AddRange(strArr);
		}
	}
	
	public bool IsBanUser(string charId)
	{
		return banList.Contains(charId);
	}
	
	// append to inner list and save data
	public void AddBanUser(string charId)
	{
		if(banList.Contains(charId))
			return;
			
		// Appends with a separator and saves at once; from an empty string, adding a stores "|a".
		strBanList = strBanList + "|" + charId;
		banList.Add(charId);
		EncryptedPlayerPrefs.SetString("banList", strBanList);
	}
	
	public void RemoveBanUser(string charId)
	{
		int index = strBanList.IndexOf(charId);
		
		if(!banList.Contains(charId) || index == -1)
			return;
		
		banList.Remove(charId);
		
		// Rebuilt from the list rather than cut from the string, then any doubled separator is
		// collapsed before saving.
		strBanList = string.Join("|", banList.ToArray());
		strBanList = strBanList.Replace("||", "|");
		EncryptedPlayerPrefs.SetString("banList", strBanList);
	}
	
	public string GetProfilePicture(string charId, string pic, Define.InfoRule.SEX_TYPE gender = Define.InfoRule.SEX_TYPE.Other)
	{
		string filterPath = pic;
		// Banned or picture-less users get the default picture for their gender; Male and Other
		// both get the male one.
		if(Main.Inst.gameManager.OthersMgr.IsBanUser(charId) || string.IsNullOrEmpty(filterPath))
		{
			filterPath = gender == Define.InfoRule.SEX_TYPE.Female ? Define.Constant.DefaultFemaleProfilePic : Define.Constant.DefaultMaleProfilePic;
		}
		return filterPath;
	}	
	
	public void AddOtherUser(Define.InfoRule.UserProfile info)
	{
		// Nothing is stored when all five slots are taken or the id is empty.
		int blinkUser = GetBlinkUser();
		
		if(blinkUser == -1)
		{
			Debug.Log("Can't add Other User : Max User Data");
			return;
		}
		
		if(string.IsNullOrEmpty(info.characterId))
		{
			return;
		}
		
		dicUsers[blinkUser] = info;
		
		count++;
	}
	
	public void UpdateOtherUsers(List<string> listOthers, List<Define.InfoRule.UserProfile> listOtherProfiles)
	{
		List<int> outDic = new List<int>();
		
		// Collects the slots to free first and clears them in a second loop, so the dictionary is
		// not changed while being enumerated.
		foreach(KeyValuePair<int, Define.InfoRule.UserProfile> kv in dicUsers)
		{
			if(kv.Value == null)
			{}
			else if(!listOthers.Contains(kv.Value.characterId))
			{
				outDic.Add(kv.Key);
			}
		}
		
		// 다른동지들중 아직 포즈취하고 있는넘들 아웃할 예정들
		foreach(int out_id in outDic)
		{
			dicUsers[out_id] = null;
			Main.Inst.uiManager.RemoveOtherUser(out_id);
			count--;
		}
		
		// 이제 있는자들에게 각각의 반복문 수행
		foreach(Define.InfoRule.UserProfile p in listOtherProfiles)
		{
			UpdateOtherUser(p);
		}
	}
	
	private void UpdateOtherUser(Define.InfoRule.UserProfile info)
	{
		int index = FindUser(info.characterId);
		
		// An unknown id takes a free slot; its UI is not refreshed here.
		if(index == -1)
		{
			AddOtherUser(info);
			return;
		}
		
			dicUsers[index] = info;
			
		OtherPlayer other = Main.Inst.uiManager.GetOtherUI(index);
		
		string photo = Main.Inst.gameManager.OthersMgr.GetProfilePicture(info.characterId, info.photo, info.sexType);
		int vip = info.vip;
		// A vipExperienceLevel of 99 displays as VIP 5.
		if (info.vipExperienceLevel == 99)
			vip = 5;
		
		other.SetPlayerData(info.level, vip, info.name, photo);
	}

	/// <summary>
	/// For each occupied slot, plays the effect from the array entry with the same characterID, or
	/// effect 0 when none matches.
	/// </summary>
	public void UpdateOthersEffect(JSONArray NArray)
	{
		int totalCount = dicUsers.Count;
		int effectCount = NArray.Count;
		bool isFind = false;
		
		for(int i = 0 ; i < totalCount ; ++i)
		{
			if(dicUsers[i] == null) continue;
			
			isFind = false;
			
			for(int k = 0 ; k < effectCount ; ++k)
			{
				if(dicUsers[i].characterId == NArray[k]["characterID"].Value)
				{
					isFind = true;
					UpdateOthersEffect(NArray[k]["characterID"].Value, NArray[k]["effect"].AsInt);
					break;
				}
			}
			
			if(!isFind)
			{
				UpdateOthersEffect(dicUsers[i].characterId, 0);
			}
		}		
	}
	
	// main process
	private void UpdateOthersEffect(string characterId, int effectType)
	{
		int userID = FindUser(characterId);

		if (userID == -1)
		{
			// no found
			return;
		}
		
		OtherPlayer other = Main.Inst.uiManager.GetOtherUI(userID);

		other.PlayEffect(effectType);
	}
	
	/// <summary>
	/// Returns the slot key of the first occupant with this id, or -1.
	/// </summary>
	public int FindUser(string p)
	{
		foreach( KeyValuePair<int, Define.InfoRule.UserProfile> data in dicUsers)
		{
			if(data.Value == null)
			{	
			}
			else if(data.Value.characterId == p)
			{
				return data.Key;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Returns the first free slot key, or -1 when all are taken.
	/// </summary>
	public int GetBlinkUser()
	{
		foreach( KeyValuePair<int, Define.InfoRule.UserProfile> kv in dicUsers)
		{
			if(kv.Value == null)
			{
				return kv.Key;
			}
		}
		return -1;
	}
	
	public Define.InfoRule.UserProfile GetUserInfo(int id)
	{
		if(dicUsers.ContainsKey(id))
		{
			return dicUsers[id];
		}
		return null;
	}
	
	public int GetCount()
	{
		return count;
	}
	
	public List<string> GetOtherUserIdList()
	{
		List<string> others = new List<string>();
		foreach( KeyValuePair<int, Define.InfoRule.UserProfile> kv in dicUsers)
		{
			if(kv.Value != null)
			{
				others.Add(kv.Value.characterId);
			}
		}
		
		return others;
	}

	public void AllSocialWin() 
	{
	}
	
	
	
}
