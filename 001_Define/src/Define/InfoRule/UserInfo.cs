/*
 * Client-side record of the signed-in character, filled from server JSON and kept between
 * responses. UpdateInfo refreshes profile, currency, level and VIP-trial fields.
 * UpdateInventoryAndLuckyBox refreshes the two item dictionaries, and AddInventory changes counts
 * locally. vip is the tier in effect, and vipOrigin is the tier the server reports outside a
 * trial. The trial methods move vip between vipOrigin and vipExperienceLevel, while bVipExperience
 * records which one applies.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

namespace Define.InfoRule
{
	public class UserInfo
	{
		public bool 						isNewAccount;
		public string						characterId;				// (필수) 캐릭터 일련번호
		public SEX_TYPE 					sexType			= SEX_TYPE.Other;
		public string						characterType;				// (필수) S : PREMIUM, N : NON PREMIUM
		public string						inviteCode;					// (필수)
		public string 						name;
		public string 						message;
		public string 						photo;
		public long 						chip;
		public long 						ticket;
		public int 							level;							// 게임 레벨
		public int 							exp;
		public float						expPercent;
		public int 							vip;
		public int 							point;
		public int							vipOrigin;
		public long 						vipExperienceTime;				// vip 체험 만료 시간
		public bool 						bVipExperience;					// vip 체험 여부
		public int 							vipExperienceLevel;				// vip 체험 레벨
		public bool 						bVipExperienceEmpirePopup;		// vip 체험 불가 팝업 여부
		public bool 						bVipExperiencePopup;			// vip 체험 팝업 여부
		public string						location;
        public int 							age;
		public long							likeCount;
		public long							tsFreechip;
		public int							isDailyChips;					// (필수) 0 : 수령 가능 , 1 : 수령 불가능
		public CharacterItem[]				characterItem;
		public Dictionary<int, int> 		inventory		= new Dictionary<int, int>();
		public Dictionary<int, int> 		luckyBox		= new Dictionary<int, int>();
		public int							currentItemId;					// 선물 받은 전시 아이템
		public long							currentItemStartTime;			// 전시 아이템 시작시각
		public long							currentAccess;					// 최근 접속 시간
		public long							lastAccess;
		public RecentGift[] 				recentGift;						// 최근 받은 선물
		public int 							luckyBoxTicketPrice;			// (필수) 럭키박스 티켓 가격
		public int							characterMessageBoxCount;		// (필수) 미확인 메시지 개수
		public int							characterInviteRequestCount;	// (필수) 새로운 친구 요청 개수
		/// <summary>
		/// Passes each field's current value as TryGet's fallback argument, so every scalar is
		/// refreshed in place from the message.
		/// </summary>
		public void UpdateInfo(JSONNode charInfo)
		{
			chip    = charInfo.TryGet<long>("characterChips", chip);
			exp     = charInfo.TryGet<int>("characterExp", exp);
			expPercent = charInfo.TryGet<float>("characterExpBar", expPercent);
			level   = charInfo.TryGet<int>("characterLevel", level);
			point   = charInfo.TryGet<int>("characterVipPnt", point);
			ticket  = charInfo.TryGet<long>("characterTicket", ticket);
			likeCount = charInfo.TryGet<long>("characterLike", likeCount);
            name    = charInfo.TryGet<string>("characterName", name);

			// Flags travel as ints. The current flag becomes 1 or 0 for the fallback, and only a
			// result of exactly 1 sets it true, so a server value of 2 clears it.
			int nValue = bVipExperience ? 1 : 0;
			nValue = charInfo.TryGet<int>("isVipExperience", nValue);
			bVipExperience = nValue == 1 ? true : false;

			vipExperienceLevel = charInfo.TryGet<int>("characterVipExperienceLevel", vipExperienceLevel);
			vipExperienceTime = charInfo.TryGet<long>("characterVipExperienceExpire", vipExperienceTime);

			nValue = bVipExperienceEmpirePopup ? 1 : 0;
			nValue = charInfo.TryGet<int>("characterVipExperienceExpirePopup", nValue);
			bVipExperienceEmpirePopup = nValue == 1 ? true : false;

			nValue = bVipExperiencePopup ? 1 : 0;
			nValue = charInfo.TryGet<int>("enableVipExperiencePopup", nValue);
			bVipExperiencePopup = nValue == 1 ? true : false;

			// Update character item
			JSONArray arrItem = charInfo["characterItem"].AsArray;
			// The item list is rebuilt rather than merged: one CharacterItem per JSON element
			// replaces the earlier array. Zero elements leave an empty, non-null array.
			characterItem	  = null;
			int index1		  = arrItem.Count;
			characterItem	  = new CharacterItem[index1];
			for (int i = 0; i < index1; i++)
			{
				characterItem[i]		= new CharacterItem();
				characterItem[i].id		= arrItem[i]["id"].AsInt;
				characterItem[i].type	= arrItem[i]["type"].AsInt;
				characterItem[i].expire = Util.toLong(arrItem[i]["expire"].Value);
			}

			// This runs after the trial flag and expiry were read above, so IsVipExperience judges
			// the new values. During an active trial the server tier goes only to vipOrigin, which
			// falls back to vip when the key is absent, and vip stays at the trial level.
			// Otherwise vip and vipOrigin both take the server tier.
			if (IsVipExperience())
				vipOrigin = charInfo.TryGet<int>("characterVipTier", vip);
			else
			{
				vip = charInfo.TryGet<int>("characterVipTier", vip);
				vipOrigin = vip;
			}
		}

		/// <summary>
		/// Each dictionary is cleared and refilled only when its key is present, so a list the
		/// message omits stays as it was. Dictionary.Add throws ArgumentException if one array
		/// repeats an itemId.
		/// </summary>
		public void UpdateInventoryAndLuckyBox(JSONNode charInfo)
		{
			if (charInfo.Contains("characterInventory"))
			{
				inventory.Clear();
				JSONArray arrItem = charInfo["characterInventory"].AsArray;
				for (int i = 0; i < arrItem.Count; i ++)
				{
					inventory.Add(arrItem[i]["itemId"].AsInt, arrItem[i]["itemCnt"].AsInt);
				}
			}

			if (charInfo.Contains("characterLuckyBox"))
			{
				luckyBox.Clear();
				JSONArray arrItem = charInfo["characterLuckyBox"].AsArray;
				for (int i = 0; i < arrItem.Count; i++)
				{
					luckyBox.Add(arrItem[i]["itemId"].AsInt, arrItem[i]["itemCnt"].AsInt);
				}
			}

			luckyBoxTicketPrice = charInfo.TryGet<int>("characterLuckyBoxTicketPrice", luckyBoxTicketPrice);
		}

		/// <summary>
		/// Adds to an existing count or inserts a new entry. With {5: 2}, AddInventory(5, 3) leaves
		/// {5: 5}. A negative count subtracts, and an entry that reaches zero stays stored.
		/// </summary>
		public void AddInventory(int itemId, int itemCnt)
		{
			if (inventory.ContainsKey(itemId))
			{
				inventory[itemId] += itemCnt;
			}
			else
			{
				inventory.Add(itemId, itemCnt);
			}
		}

		/// <summary>
		/// vipOrigin is left untouched, so VipExperienceTimeOut can restore it later.
		/// </summary>
		public void EnableVipExperience()
		{
			vip = vipExperienceLevel;
			bVipExperience = true;
			bVipExperiencePopup = false;
		}

		/// <summary>
		/// Reapplies the trial tier whenever the flag is set, without comparing the expiry time
		/// that IsVipExperience checks.
		/// </summary>
		public bool SetVipExperience()
		{
			if (bVipExperience)
				vip = vipExperienceLevel;

			return bVipExperience;
		}

		public void VipExperienceTimeOut()
		{
			vip = vipOrigin;
			bVipExperience = false;
		}

		/// <summary>
		/// True only while the flag is set and the expiry is strictly later than Main.Inst's server
		/// time; an expiry equal to now counts as ended.
		/// </summary>
		public bool IsVipExperience()
		{
			if (bVipExperience && vipExperienceTime - Main.Inst.serverTime.GetCurrentServerTime() > 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// True when an expiry time was recorded, the trial flag is off, and the expiry-popup flag
		/// is still unset.
		/// </summary>
		public bool IsOpenVipexperienceEmpire()
		{
			if (!bVipExperienceEmpirePopup && !bVipExperience && vipExperienceTime > 0)
				return true;
			else
				return false;
		}
	}
}
