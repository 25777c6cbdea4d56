/*
 * Tracks daily mission and achievement progress sent by the server, and decides which reward
 * popups fit a given game situation. NetworkPacketProcessing is the entry point. The first
 * non-empty array of each kind builds the progress table for that kind, and later arrays update
 * it. An entry that newly turns gotten while its popup flag is not set queues a notice through
 * noticePopupManager. Definitions come from the "mission" and "achivement" DB tables and are
 * cached per id. The constructor fixes which mission and achievement types each Situation checks,
 * and GetProperList uses those maps to filter scheduled popups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class MissionAchievementManager
{
	/// <summary>
	/// Game moments at which scheduled popups are filtered; the constructor maps each one to the
	/// mission and achievement types that may surface then.
	/// </summary>
	public enum Situation
	{
		LikeAnim,
		GiftAnim,
		FreeChip,
		Spin,
		Scatter,
		SocialAction,
		WinEffect,
		LuckyBox,
		VIPTierUp,
		Lobby,
		AcceptFriendRequest,
		LevelUp,
		MissionComplete,
	}
	
	private Dictionary<Situation, MissionType[]> missionCheckDic;
	private Dictionary<Situation, AchievementType[]> achievementCheckDic;
	
	public MissionAchievementManager()
	{
		missionCheckDic = new Dictionary<Situation, MissionType[]>()
		{
			{ Situation.LikeAnim,  new MissionType[] { MissionType.Like } },			
			{ Situation.GiftAnim,  new MissionType[] { MissionType.Gift } },		
			{ Situation.FreeChip,  new MissionType[] { MissionType.FreeChip } },
			{ 
				Situation.Spin,  
				new MissionType[] 
				{ 
					MissionType.SlotSpin, 
					MissionType.MaxBet, 
					MissionType.Line9Bet, 
					MissionType.Line25Bet, 
					MissionType.BetChip,
					MissionType.WinMoney 
				} 
			},			
			{ Situation.Scatter,  new MissionType[] { MissionType.Scatter } },		
			{ Situation.SocialAction,  new MissionType[] { MissionType.SocialGauge} },		
			{ Situation.WinEffect,  new MissionType[] { MissionType.Win, MissionType.BigWin} },
			{ Situation.MissionComplete, new MissionType[] { MissionType.DailyMissionClear } },
		};
		
		achievementCheckDic = new Dictionary<Situation, AchievementType[]>()
		{
			{ Situation.LevelUp,  new AchievementType[] { AchievementType.Level } },			
			{ Situation.LikeAnim,  new AchievementType[] { AchievementType.RecieveLike } },			
			{ Situation.GiftAnim,  new AchievementType[] { AchievementType.RecieveGift } },		
			{ 
				Situation.Spin,  
				new AchievementType[] 
				{ 
					AchievementType.Spin, 
					AchievementType.BetChip,
					AchievementType.RecieveGift,
					AchievementType.RecieveLike,
				} 
			},		
			{ 
				Situation.WinEffect,  
				new AchievementType[] 
				{
					AchievementType.Win, 
					AchievementType.WinMoney,
					AchievementType.BigWin,
					AchievementType.MoreMoneyThan,
					AchievementType.JackPot,
				} 
			},
			
			{ Situation.LuckyBox,  new AchievementType[] { AchievementType.LuckyBox } },
			{ Situation.VIPTierUp,  new AchievementType[] { AchievementType.VipTierUp } },
			{ Situation.AcceptFriendRequest,  new AchievementType[] { AchievementType.MakeAFriend } },
		};
		
		missionInfos = new Dictionary<int, DB_Mission>();
		achievementInfos = new Dictionary<int, DB_Achievement>();
		
		List<MissionType> missionList = new List<MissionType>();
		
		// Walks every MissionType value from 1 up to 15, because Cnt is 16, so the Lobby checks
		// all missions.
		for(int i = (int)MissionType.None + 1 ; i < (int)MissionType.Cnt ; ++i)
		{
			// 9 has no named member: Line25Bet is 8 and BetChip is 10.
			if(i == 9)
				continue;
				
			missionList.Add((MissionType)i);
		}
		
		missionCheckDic.Add(Situation.Lobby,  missionList.ToArray());

		List<AchievementType> achivementList = new List<AchievementType>();

		for(int i = (int)AchievementType.None + 1 ; i < (int)AchievementType.Cnt ; ++i)
		{
			// 13 has no named member, sitting between RecieveGift at 12 and JackPot at 14;
			// IsIgnoreType also treats 13 as ignored.
			if(i == 13)
				continue;

			achivementList.Add((AchievementType)i);
		}

		achievementCheckDic.Add(Situation.Lobby,  achivementList.ToArray());
	}
	
	/// <summary>
	/// Returns the map's own array, not a copy, or null when the Situation has no mission entry, as
	/// for LevelUp.
	/// </summary>
	public MissionType[] GetMissionTypes(Situation type)
	{
		if(missionCheckDic.ContainsKey(type))
		{
			return missionCheckDic[type];
		}
		return null;
	}
	
	/// <summary>
	/// Returns null when the Situation has no achievement entry, as for FreeChip or Scatter.
	/// </summary>
	public AchievementType[] GetAchievementTypes(Situation type)
	{
		
		if(achievementCheckDic.ContainsKey(type))
		{
			return achievementCheckDic[type];
		}
		
		return null;
	}
	
	/// <summary>
	/// Members are compared as ints with PopupParam.type in GetProperList, so the explicit numbers
	/// matter; 13 and 16 have no member.
	/// </summary>
	public enum AchievementType
	{
		None = 0,
		DailySpin,
		MakeAFriend,
		Level,
		Spin,
		BetChip,
		Win,
		WinMoney,
		LuckyBox,
		BigWin,
		MoreMoneyThan,
		RecieveLike,
		RecieveGift,
		JackPot	= 14,
		VipTierUp		= 15,
		FacebookLogin	= 17,
		Cnt,
	}
	
	public enum MissionType
	{
		None = 0,
		Like,
		Gift,
		FreeChip,
		SlotSpin,
		DailyMissionClear,
		MaxBet,
		Line9Bet,
		Line25Bet,
		BetChip = 10,
		Win,
		BigWin,
		WinMoney,
		Scatter,
		SocialGauge,
		Cnt,
	}
	
	/// <summary>
	/// Per-id caches of DB rows; a missing row is never stored, so it is queried again on each
	/// lookup.
	/// </summary>
	private Dictionary<int, DB_Mission> missionInfos;
	private Dictionary<int, DB_Achievement> achievementInfos;
	
	/// <summary>
	/// Serves from the cache, else maps the row from the mission table and caches it; returns null
	/// when the table has no row for id.
	/// </summary>
	private DB_Mission GetMissionInfo(int id)
	{
		DB_Mission missionInfo = new DB_Mission();
		if(!missionInfos.TryGetValue(id, out missionInfo))
		{			
			missionInfo = ISingleton<DBManager>.Inst.GetTable("mission").Mapping<DB_Mission>(id);
			if(missionInfo == null)
			{
				return null;
			}
			
			missionInfos.Add(id, missionInfo);	
		}

		return missionInfo;
	}
	
	private DB_Achievement GetAchievementInfo(int id)
	{
		DB_Achievement achievementInfo = new DB_Achievement();
		if(!achievementInfos.TryGetValue(id, out achievementInfo))
		{			
			achievementInfo = ISingleton<DBManager>.Inst.GetTable("achivement").Mapping<DB_Achievement>(id);
			
			if(achievementInfo == null)
			{
				return null;
			}
			
			achievementInfos.Add(id, achievementInfo);	
		}
		
		return achievementInfo;
	}
	
	/// <summary>
	/// Mission progress by id; stays null until the first non-empty mission array, and that null is
	/// what sends UpdateMissionData to InitMission.
	/// </summary>
	private Dictionary<int, ProgressInfo> dicMission;
	
	/// <summary>
	/// Builds the mission table from scratch, keeping only ids with a DB row; Add throws if an id
	/// appears twice in arr.
	/// </summary>
	private void InitMission(JSONArray arr)
	{
		dicMission = new Dictionary<int, ProgressInfo>();
		
		
		for(int i = 0 ; i < arr.Count ; ++i)
		{
			int id = arr[i]["id"].AsInt;
			DB_Mission info = GetMissionInfo(id);
			
			if(info == null)
			{
				continue;
			}
			
			// Missions take requireNum from the server, unlike achievements, which take it from
			// the DB row.
			ProgressInfo progressInfo = new ProgressInfo(id, 
														 arr[i]["progressNum"].AsInt,
														 arr[i]["requireNum"].AsInt,
														 arr[i]["get"].Value == "Y",
														 arr[i]["popup"].Value == "Y");
			dicMission.Add(id, progressInfo);
			
			// Gotten but not yet popped up: queue the reward notice once at load.
			if(progressInfo.isGet && !progressInfo.isPopup)
			{
				Main.Inst.noticePopupManager.Request(
					NoticePopupManager.Type.MissionAndAchievement,
					new NoticePopup.MissionAchievementData(Category.Mission, id, (uint)progressInfo.requireNum)
				);
			}
		}
	}
	
	private void UpdateMissionData(JSONArray arr)
	{
		// The first packet initializes instead of updating, so no transition check runs on it.
		if(dicMission == null)
		{
			InitMission(arr);
			return;
		}
		
		for (int i = 0; i < arr.Count; ++i)
		{
			if(!arr[i].Contains("id"))
			{
				continue;
			}
			
			int id = arr[i]["id"].AsInt;
			bool isGet = (arr[i]["get"].Value == "Y");
			bool isPopup = (arr[i]["popup"].Value == "Y");
			// uint.Parse throws on a missing, negative or non-numeric value, aborting the rest of
			// the array.
			uint requireNum = uint.Parse(arr[i]["requireNum"].Value);
			
			DB_Mission info = GetMissionInfo(id);
			if(info == null)
			{
				continue;
			}
			
			int type = info.type;
			
			// An id unseen so far gets a placeholder with isGet false, so an entry that arrives
			// already gotten still triggers the notice below.
			if(!dicMission.ContainsKey(id))
			{
				dicMission.Add(id, new ProgressInfo(){ isGet = false });
			}

			// Fires only when isGet changes from false to true while popup is not Y; a second
			// identical packet finds isGet already true and queues nothing.
			if(!dicMission[id].isGet && isGet && !isPopup)
			{
				Main.Inst.noticePopupManager.Request(
					NoticePopupManager.Type.MissionAndAchievement, 
					new NoticePopup.MissionAchievementData(Category.Mission, id, requireNum)
				);			
			}
			
			// The whole struct is replaced rather than edited in place.
			dicMission[id] = new ProgressInfo(id, 
											  arr[i]["progressNum"].AsInt, 
											  arr[i]["requireNum"].AsInt, 
											  isGet,
											  isPopup
											 );
		}
	}
	
	/// <summary>
	/// Seeds every achievement in the DB table with zero progress, grouped by type and sorted by
	/// id, then overlays the server's rows.
	/// </summary>
	private void InitAchievements(JSONArray arr)
	{
		// Created before the table check, so a missing table still leaves a non-null, empty map
		// and later packets take the update path.
		dicAchievement = new Dictionary<int, SortedList<int, ProgressInfo>>();
		DBTable table = ISingleton<DBManager>.Inst.GetTable("achivement");
		
		if(table == null) 
		{
			return;
		}
		
		DB_Achievement[] achievements = table.MappingArray<DB_Achievement>();
		
		for(int i = 0 ; i < achievements.Length ; ++i)
		{
			if(!dicAchievement.ContainsKey(achievements[i].type))
			{
				dicAchievement.Add(achievements[i].type, new SortedList<int, ProgressInfo>());
			}
			
			dicAchievement[achievements[i].type].Add(achievements[i].id, new ProgressInfo(achievements[i].id, 0, achievements[i].require_num, false, false));
		}
		
		for(int i = 0 ; i < arr.Count ; ++i)
		{
			int id = arr[i]["id"].AsInt;
			DB_Achievement info = GetAchievementInfo(id);
			
			if(info == null)
			{
				continue;
			}
			
			if(!dicAchievement.ContainsKey(info.type))
			{
				dicAchievement.Add(info.type, new SortedList<int, ProgressInfo>());
			}
			
			ProgressInfo progressInfo = new ProgressInfo(id, 
														 arr[i]["progressNum"].AsInt,
														 info.require_num,
														 arr[i]["get"].Value == "Y",
														 arr[i]["popup"].Value == "Y");

			// The indexer overwrites the seeded entry; Add here would throw for ids already
			// seeded.
			dicAchievement[info.type][id] = progressInfo;
			
			// Same load-time notice rule as missions, using the DB require_num.
			if(progressInfo.isGet && !progressInfo.isPopup)
			{
				Main.Inst.noticePopupManager.Request(
					NoticePopupManager.Type.MissionAndAchievement,
					new NoticePopup.MissionAchievementData(Category.Achievement, id, (uint)info.require_num)
				);
			}
		} 
	}
	
	private void UpdateAchievementData(JSONArray arr)
	{
		if(dicAchievement == null)
		{
			InitAchievements(arr);
			return;
		}
		
		for (int i = 0; i < arr.Count; ++i)
		{
			int id = arr[i]["id"].AsInt;
			bool isGet = (arr[i]["get"].Value == "Y");
			bool isPopup = (arr[i]["popup"].Value == "Y");
			
			DB_Achievement info = GetAchievementInfo(id);
			
			if(info == null)
			{
				continue;
			}
			
			if(!dicAchievement.ContainsKey(info.type))
			{
				dicAchievement.Add(info.type, new SortedList<int, ProgressInfo>());	
			}
			
			if(!dicAchievement[info.type].ContainsKey(id))
			{
				dicAchievement[info.type].Add(id, new ProgressInfo(){ isGet = false });
			}
			
			if(!dicAchievement[info.type][id].isGet && isGet && !isPopup)
			{
				Main.Inst.noticePopupManager.Request(
					NoticePopupManager.Type.MissionAndAchievement,
					new NoticePopup.MissionAchievementData(Category.Achievement, id, (uint)info.require_num)
				);			
			}
			
			dicAchievement[info.type][id] = new ProgressInfo(id, 
											  				  arr[i]["progressNum"].AsInt,			  				
											  				  info.require_num,
											  				  arr[i]["get"].Value == "Y",
											  				  arr[i]["popup"].Value == "Y");
		}
	}
	
	public struct ProgressInfo
	{
		public int id;
		public bool isGet;
		public int requireNum;
		public int progressNum;
		public bool isPopup;
		
		public ProgressInfo(int id, int progressNum, int requireNum, bool isGet, bool isPopup)
		{
			this.id = id;
			this.progressNum = progressNum;
			this.requireNum = requireNum;
			this.isGet = isGet;				
			this.isPopup = isPopup;
		}
	}

	/// <summary>
	/// Splits missions by the DB vip_tier: true returns tier 0, false any other tier. Each row is
	/// mapped again, bypassing the cache; order follows Dictionary enumeration, and the list is
	/// empty before the first mission packet.
	/// </summary>
	public List<MissionAchievementManager.ProgressInfo> GetMissionList(bool isGeneral)
	{
		List<MissionAchievementManager.ProgressInfo> list = new List<MissionAchievementManager.ProgressInfo>();
		
		if( dicMission != null)
		{
			Dictionary<int, MissionAchievementManager.ProgressInfo>.Enumerator en = dicMission.GetEnumerator();
			
			while(en.MoveNext())
			{
				int viptier =	ISingleton<DBManager>.Inst.GetTable("mission").Mapping<DB_Mission>(en.Current.Key).vip_tier;
				
				if(isGeneral && viptier == 0)
				{
					list.Add(en.Current.Value);
				}
				else if(!isGeneral && viptier != 0)
				{
					list.Add(en.Current.Value);
				}
			}
		}
		return list;
	}
	
	/// <summary>
	/// Hands out the live map, not a copy: type to id-sorted progress; null until the first
	/// achievement packet.
	/// </summary>
	public Dictionary<int, SortedList<int, MissionAchievementManager.ProgressInfo>> GetAchievementList()
	{
		return dicAchievement;
	}
	
	/// <summary>
	/// Missions are never ignored; achievement type 13, which has no AchievementType member, or a
	/// negative type is.
	/// </summary>
	public bool IsIgnoreType(bool isMission, int type)
	{
		if(isMission)
		{
			return false;
		}
		else
		{
			if(type == 13 || type < 0)
			{
				return true;
			}
		}
		return false;
	}

	public int GetMissionRequireNum(int id)
	{
		if(dicMission == null || !dicMission.ContainsKey(id))
			return 1;

		return dicMission[id].requireNum;
	}
	
	public enum Category
	{
		Mission,
		Achievement,
	}

    /// <summary>
    /// Payload carried in PopupScheduler.InitData.Param; GetProperList casts every Param to this
    /// type, so a different object there throws.
    /// </summary>
    public class PopupParam
    {
		public Category category;
		public int missionId;
		public int type;

		public PopupParam(Category category, int missionId, int type)
        {
			this.category = category;
			this.missionId = missionId;
			this.type = type;
        }
    }
	
	private Dictionary<int, SortedList<int, ProgressInfo>> dicAchievement;
	
	/// <summary>
	/// Picks the entries of list that the Situation cares about: missions before achievements,
	/// grouped in type-array order, list order within a type. For WinEffect, mission Win then
	/// BigWin popups come first, then achievement Win, WinMoney, BigWin, MoreMoneyThan and JackPot.
	/// The input list is left unchanged.
	/// </summary>
	public List<PopupScheduler.InitData> GetProperList(Situation type, List<PopupScheduler.InitData> list)
	{
		List<PopupScheduler.InitData> localList = new List<PopupScheduler.InitData>();

		if(missionCheckDic.ContainsKey(type))
		{
			MissionType[] types = missionCheckDic[type];
			
			for(int i = 0 ; i < types.Length ; ++i)
			{
                for (int j = 0; j < list.Count; ++j)
                {
					PopupParam param = (PopupParam)list[j].Param;

					if(param.category == Category.Mission && param.type == (int)types[i] && !localList.Contains(list[j]))
                    {

                        localList.Add(list[j]);
                    }
                }
			}
		}	
		
		if(achievementCheckDic.ContainsKey(type))
		{
			AchievementType[]	typeList = achievementCheckDic[type];
			
			for(int i = 0 ; i < typeList.Length ; ++i)
			{
                for (int j = 0; j < list.Count; ++j)
                {
					PopupParam param = (PopupParam)list[j].Param;
					
                    if (param.category == Category.Achievement && param.type == (int)typeList[i] && !localList.Contains(list[j]))
					{
                        localList.Add(list[j]);
                    }
                }
            }
		}
		
		return localList;
	}
	
	/// <summary>
	/// Either array may be absent or empty, and an empty one neither initializes nor updates its
	/// table.
	/// </summary>
	public void NetworkPacketProcessing(JSONNode node)
	{
		JSONArray commonMissionArray = node["characterMission"].AsArray;
		
		if(commonMissionArray != null && commonMissionArray.Count > 0)
		{
			UpdateMissionData(commonMissionArray);
		}
		
		JSONArray achievementArray = node["characterArchivement"].AsArray;
		
		if(achievementArray != null && achievementArray.Count > 0)
		{
			UpdateAchievementData(achievementArray);
		}
	}
}
