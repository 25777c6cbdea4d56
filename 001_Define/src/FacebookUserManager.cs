/*
 * Keeps a lazily created single instance holding a list of Facebook friend records that can be
 * cleared and appended to.
 */
using UnityEngine;
using Define;
using InfoRule = Define.InfoRule;
using System.Collections.Generic;

public class FacebookUserManager
{
	public FacebookUserManager()
	{
		
	}

	private static FacebookUserManager _inst = null;
	/// <summary>
	/// The instance is created on first access.
	/// </summary>
	public static FacebookUserManager Inst
	{
		get
		{
			if(_inst == null)
			{
				_inst = new FacebookUserManager();
			}
			
			return _inst;
		}
	}

	private List<InfoRule.FacebookUserInfo> friendsList = new List<InfoRule.FacebookUserInfo>();

	public void ResetFriendList()
	{
		friendsList.Clear();
	}

	/// <summary>
	/// Duplicates are not checked.
	/// </summary>
	public void AddFriend(InfoRule.FacebookUserInfo data)
	{
		friendsList.Add(data);
	}
}
