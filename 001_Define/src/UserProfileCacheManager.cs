/*
 * Caches player profiles by character id for ten seconds of real time and answers profile requests
 * through callbacks. Load serves a fresh entry through DelayAction with zero delay. Otherwise it
 * queues the callback and sends a profile request. When the "userprofile" reply arrives,
 * OnReceiveNetwork stores it and runs and removes every queued callback for that id. A reply
 * without a usable id sends null to all pending callbacks. Inst creates its own GameObject on
 * first use.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class UserProfileCacheManager : GameBehaviour
{
	float CacheLifeTime = 10;

	Dictionary<string, ProfileCache> ProfileList = new Dictionary<string, ProfileCache>();
	List<CallbackCache> CallbackList = new List<CallbackCache>();

	class ProfileCache
	{
		public float realtimeSinceStartup;
		public Define.InfoRule.UserProfile info;

		public ProfileCache(float realtimeSinceStartup, Define.InfoRule.UserProfile info)
		{
			this.realtimeSinceStartup = realtimeSinceStartup;
			this.info = info;
		}
	}

	class CallbackCache
	{
		public string characterId;
		public Action<Define.InfoRule.UserProfile> callback;

		public CallbackCache(string characterId, Action<Define.InfoRule.UserProfile> callback)
		{
			this.characterId = characterId;
			this.callback = callback;
		}
	}

	static UserProfileCacheManager _Inst = null;

	public static UserProfileCacheManager Inst
	{
		get
		{
			if (_Inst == null)
			{
				_Inst = new GameObject { name = "UserProfileCacheManager" }.AddComponent<UserProfileCacheManager>();
			}
			return _Inst;
		}
	}

	public UserProfileCacheManager()
	{
	}

	/// <summary>
	/// characterId에 해당하는 유저의 프로파일 정보를 얻는다.
	/// 캐쉬 사용 여부는 forceRequestToServer 옵션에서 설정 가능
	/// </summary>
	/// <param name="characterId">캐릭터ID</param>
	/// <param name="callback">Profile을 파라메터로 받음, null보낼 수 있으므로 예외처리 필요</param>
	/// <param name="forceRequestToServer">서버에 강제 요청 여부</param>
	public void Load(string characterId, Action<Define.InfoRule.UserProfile> callback, bool forceRequestToServer = false)
	{
		ProfileCache profile = null;

		// For example, a profile stored at 100.0 seconds is served from cache at 109.9 but
		// requested again from 110.0 on, or at any time when forceRequestToServer is set.
		if (ProfileList.TryGetValue(characterId, out profile) && !forceRequestToServer && Time.realtimeSinceStartup < profile.realtimeSinceStartup + CacheLifeTime)
		{
			Util.DelayAction(this, 0, delegate {
				callback(profile.info);
			});
			return;
		}

		// Repeated Loads for the same id before a reply each queue a callback and each send a
		// request. The first matching reply answers all of them.
		CallbackList.Add(new CallbackCache(characterId, callback));
		NetSender.Inst.Request_Profile(characterId);
	}

	public void Remove(string characterId)
	{
		if(characterId == null) return;

		if (ProfileList.ContainsKey(characterId))
		{
			ProfileList.Remove(characterId);
		}
	}


	public override void OnReceiveNetwork(Param param)
	{
		if( param.netData.key ==  "userprofile")
		{
			if(param.netData.N != null && param.netData.N["characterID"] != null && param.netData.N["characterID"].Value != "null")
			{
				string characterId = param.netData.N["characterID"].Value;
				JSONNode node = param.netData.N["characterInfo"];
				Define.InfoRule.UserProfile info = NetUtil.JsonLoader.UserProfile(node);

				if (!ProfileList.ContainsKey(characterId))
				{
					ProfileList.Add(characterId, new ProfileCache(Time.realtimeSinceStartup, info));
				}
				else
				{
					ProfileList[characterId] = new ProfileCache(Time.realtimeSinceStartup, info);
				}

				// Iterating backwards lets entries be removed without skipping the next one. A
				// throwing callback is logged so the rest still run.
				for (int i = CallbackList.Count - 1; i >= 0; i--)
				{
					if (CallbackList[i].characterId == characterId)
					{
						try
						{
							CallbackList[i].callback(info);
						}
						catch (Exception e)
						{
							Debug.LogWarning(e);
						}
						CallbackList.Remove (CallbackList[i]);
					}
				}
				
			} else {
				// 받은 정보가 없다. 다 null로 처리
				for (int i = CallbackList.Count - 1; i >= 0; i--)
				{
					try {
						CallbackList[i].callback(null);
					} catch (Exception e) {
						Debug.LogError(e);
					}
				}
				// Every pending callback, for any id, is answered with null and the queue is
				// emptied.
				CallbackList.Clear ();
			}
		}
	}
}
