/*
 * Tracks pending incoming friend requests keyed by characterId, each with a player decision. Purge
 * sends all ACCEPT and IGNORE decisions in one server request and drops them locally, but only if
 * accepting would not push the friend count past the VIP limit; otherwise it shows an error and
 * keeps everything pending.
 */
using UnityEngine;
using System.Collections.Generic;
using Define;
using UIRule = Define.UIRule;
using InfoRule = Define.InfoRule;
using System;
using System.Linq;

public class FriendRequestManager
{
	public enum STATE
	{
		NONE,
		IGNORE,
		ACCEPT,
	}
	
	private Dictionary<string, InfoRule.UserProfile> listFriend = new Dictionary<string, InfoRule.UserProfile>();
	private Dictionary<string, STATE> listStatus = new Dictionary<string, STATE>();
	
	public FriendRequestManager()
	{
		
	}

	public void Init()
	{
		
	}

	public void Reset()
	{
		listFriend.Clear();
		listStatus.Clear();
	}

	/// <summary>
	/// Dictionary.Add throws if the id is already pending.
	/// </summary>
	public bool Add(InfoRule.UserProfile data)
	{
		listFriend.Add (data.characterId, data);
		listStatus.Add (data.characterId, STATE.NONE);
		
		return true;
	}

	public Dictionary<string, InfoRule.UserProfile> GetList()
	{
		return listFriend;
	}

	public int GetListCount()
	{
		return listFriend.Count;
	}

	/// <summary>
	/// Indexer assignment, so an unknown id gets a status without a profile.
	/// </summary>
	public void SetState(string characterId, STATE state)
	{
		listStatus [characterId] = state;
	}

	public void Purge()
	{
		// Keys are collected first because the dictionaries cannot be changed while listStatus is
		// being enumerated; NONE entries stay pending.
		List<string> acceptArray = new List<string> ();
		List<string> ignoreArray = new List<string> ();
		
		foreach(var data in listStatus)
		{
			if (data.Value != STATE.NONE) 
			{
				if (data.Value == STATE.ACCEPT) 
				{
					acceptArray.Add(data.Key);
				}
				else if (data.Value == STATE.IGNORE) 
				{
					ignoreArray.Add(data.Key);
				}
			}
		}
		
		if (acceptArray.Count > 0 || ignoreArray.Count > 0) 
		{
			//수락 시 현재 친구수 + 수락친구수(acceptArray.Count) > friend_num(maxFriendNum) 이면 수락처리 안함
			//현재 친구수 = Main.Inst.gameManager.FriendMgr.Count()
			int friendCountAfterAccept = Main.Inst.gameManager.FriendMgr.Count () + acceptArray.Count;
			int maxFriendNum = Main.Inst.gameManager.FriendMgr.GetMaxFriend();
			
			// Example: 48 friends plus 3 accepts gives 51, over a limit of 50, so nothing is sent
			// and all decisions, ignores included, stay for a later try.
			if (friendCountAfterAccept <= maxFriendNum)
			{
				NetSender.Inst.Request_FriendAcceptIgnore(acceptArray.ToArray(), ignoreArray.ToArray());
				foreach (string key in acceptArray.Concat(ignoreArray))
				{
					listFriend.Remove(key);
					listStatus.Remove(key);
				}
			}
			else // 최대 친구 수 초과 방지용
			{
				PopupSelect.OPEN (new PopupSelect.PopupSelectParam (UIRule.SELECT_TYPE.CONFIRM, false, true) {
					strTitle = ISingleton<LanguageTable>.Inst.Get ("popup:err_title"), 
					strDescription = ISingleton<LanguageTable>.Inst.Get ("popup:err_friend_limit02"),
				});
			}
		}
	}
}
