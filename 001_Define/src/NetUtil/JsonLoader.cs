/*
 * Converts server JSON, read as SimpleJSON JSONNode trees, into the game's user models. UserInfo
 * builds a new UserInfo for the logged-in player. Update_UserInfo patches the user already held by
 * UserMgr in place. UserProfile builds another character's profile. All three read the same
 * characterItem array layout. Missing keys mostly fall back to SimpleJSON's empty values (empty
 * string, 0, false) rather than failing, but characterSex goes through Enum.Parse.
 */
using UnityEngine;
using JsonFx.Json;
using SimpleJSON;

namespace NetUtil
{
    internal class JsonLoader
    {
        public static Define.InfoRule.UserInfo UserInfo(JSONNode N)
        {
            Define.InfoRule.UserInfo userInfo = new Define.InfoRule.UserInfo();

			// isNewAccount is true only for the exact string "true".
			userInfo.isNewAccount = N["isNewAccount"].Value == "true" ? true : false;
            userInfo.characterId = N["characterID"].Value;
            userInfo.name = N["characterName"].Value;
            userInfo.message = N["characterMessage"].Value;
            userInfo.inviteCode = N["inviteCode"].Value;
            userInfo.photo = N["characterThumb"].Value;
            userInfo.chip = Util.toLong(N["characterChips"]);
            userInfo.ticket = N["characterTicket"].AsInt;
            userInfo.level = N["characterLevel"].AsInt;
            userInfo.exp = N["characterExp"].AsInt;
            userInfo.expPercent = N["characterExpBar"].AsFloat;
            userInfo.vip = N["characterVipTier"].AsInt;
            userInfo.point = N["characterVipPnt"].AsInt;
            userInfo.location = N["characterLocation"].Value;
            // An empty characterSex maps to Undefined. Any other string must exactly match a
            // SEX_TYPE member name, or Enum.Parse throws and the whole parse fails.
            userInfo.sexType = N["characterSex"].Value == string.Empty ? Define.InfoRule.SEX_TYPE.Undefined : (Define.InfoRule.SEX_TYPE)System.Enum.Parse(typeof(Define.InfoRule.SEX_TYPE), N["characterSex"].Value); 
            userInfo.age = N["characterAge"].AsInt;
            userInfo.likeCount = N["characterLike"].AsInt;
            userInfo.tsFreechip = Util.toLong(N["getFreeChips"].Value);
            userInfo.isDailyChips = N["isDailyChips"].AsInt;

            // vipOrigin keeps the real tier. While isVipExperience is 1, vip is overwritten with
            // the experience level. For example, tier 2 with experience level 5 gives vip 5 and
            // vipOrigin 2.
            userInfo.vipOrigin = userInfo.vip;
            userInfo.bVipExperience = N["isVipExperience"].AsInt == 1 ? true : false;
            userInfo.vipExperienceLevel = N["characterVipExperienceLevel"].AsInt;
            if (userInfo.bVipExperience)
            {
                userInfo.vip = userInfo.vipExperienceLevel;
            }
            userInfo.vipExperienceTime = Util.toLong(N["characterVipExperienceExpire"].Value);
            userInfo.bVipExperienceEmpirePopup = N["characterVipExperienceExpirePopup"].AsInt == 1 ? true : false;
            userInfo.bVipExperiencePopup = N["enableVipExperiencePopup"].AsInt == 1 ? true : false;

            // Both arrays start null and stay null when the server list is missing or empty.
            // Readers must null-check them rather than expect a zero-length array.
            userInfo.characterItem = null;
            userInfo.recentGift = null;
            if (N["characterItem"].Count > 0)
            {// VIP Experience, Buff bonus
                JSONNode jsonItem = N["characterItem"];
                int itemCount = jsonItem.Count;
                userInfo.characterItem = new Define.InfoRule.CharacterItem[itemCount];

                for (int i = 0; i < itemCount; i++)
                {
                    userInfo.characterItem[i] = new Define.InfoRule.CharacterItem();
                    userInfo.characterItem[i].id = jsonItem[i]["id"].AsInt;
                    userInfo.characterItem[i].type = jsonItem[i]["type"].AsInt;
                    userInfo.characterItem[i].expire = Util.toLong(jsonItem[i]["expire"].Value);
                }
            }
            if (N["recentGiftList"].Count > 0)
            {// Recent gift
                JSONNode recent = N["recentGiftList"];
                int recentCount = recent.Count;
                userInfo.recentGift = new Define.InfoRule.RecentGift[recentCount];

                for (int i = 0; i < recentCount; i++)
                {// 최근 선물 
                    userInfo.recentGift[i] = new Define.InfoRule.RecentGift();
                    userInfo.recentGift[i].itemId = recent[i]["itemId"].AsInt;
					// Each recent gift reads its sender's id, name and thumb from the nested
					// characterInfo object.
					userInfo.recentGift[i].characterId = recent[i]["characterInfo"]["characterID"].Value;
					userInfo.recentGift[i].characterName = recent[i]["characterInfo"]["characterName"].Value;
					userInfo.recentGift[i].characterThumb = recent[i]["characterInfo"]["characterThumb"].Value;
                }
            }

            // These two run after the fields above are set, so anything they assign from N
            // replaces those values.
            userInfo.UpdateInfo(N);
            userInfo.UpdateInventoryAndLuckyBox(N);

            // TryParse leaves currentAccess and lastAccess at 0 when the value is missing or not a
            // number.
            long.TryParse(N["characterAcess"]["current"].Value, out userInfo.currentAccess);
            long.TryParse(N["characterAcess"]["last"].Value, out userInfo.lastAccess);


            userInfo.characterMessageBoxCount = N["characterMessageBoxCount"].AsInt;
            userInfo.characterInviteRequestCount = N["characterInviteRequestCount"].AsInt;
            return userInfo;
        }

        public static void Update_UserInfo(JSONNode N)
        {
            // Patches the user already held by UserMgr, so that user must exist before this is
            // called. characterItem is replaced only when the key is present. A present but empty
            // list clears it to null, and an absent key leaves the current items untouched.
            Define.InfoRule.UserInfo userInfo = Main.GetInstance().gameManager.UserMgr.User;
            if (N.Contains("characterItem"))
            {
                userInfo.characterItem = null;
                if (N["characterItem"].Count > 0)
                {// VIP Experience, Buff bonus
                    JSONNode jsonItem = N["characterItem"];
                    int itemCount = jsonItem.Count;
                    userInfo.characterItem = new Define.InfoRule.CharacterItem[itemCount];

                    for (int i = 0; i < itemCount; i++)
                    {
                        userInfo.characterItem[i] = new Define.InfoRule.CharacterItem();
                        userInfo.characterItem[i].id = jsonItem[i]["id"].AsInt;
                        userInfo.characterItem[i].type = jsonItem[i]["type"].AsInt;
                        userInfo.characterItem[i].expire = Util.toLong(jsonItem[i]["expire"].Value);
                    }
                }
            }
            userInfo.UpdateInventoryAndLuckyBox(N);
        }

        public static Define.InfoRule.UserProfile UserProfile(JSONNode N)
        {
            Define.InfoRule.UserProfile profile = new Define.InfoRule.UserProfile();
            {
                profile.lastPlayTableInfo = new Define.InfoRule.SlotTableInfo();

                profile.characterId = N["characterID"].Value;
                profile.name = N["characterName"].Value;
                profile.chip = Util.toLong(N["characterChips"]);
                profile.ticket = N["characterTicket"].AsInt;
                profile.message = N["characterMessage"].Value;
                profile.photo = N["characterThumb"].Value;
                profile.level = N["characterLevel"].AsInt;
                profile.exp = N["characterExp"].AsInt;
                profile.expAmount = N["characterExpBar"].AsFloat;
                profile.vip = N["characterVipTier"].AsInt;
                profile.point = N["characterVipPnt"].AsInt;
                profile.location = N["characterLocation"].Value;
                profile.sexType = N["characterSex"].Value == string.Empty ? Define.InfoRule.SEX_TYPE.Undefined : (Define.InfoRule.SEX_TYPE)System.Enum.Parse(typeof(Define.InfoRule.SEX_TYPE), N["characterSex"].Value);
                profile.age = N["characterAge"].AsInt;
                profile.likeCount = N["characterLike"].AsInt;
                profile.remainLikeAgainTime = Util.toLong(N["remainLikeAgainTime"].Value);
                profile.isFriend = N["isFriend"].AsBool;
                profile.inTheRequest = N["inTheRequest"].AsBool;
                profile.inviteCode = N["inviteCode"].Value;
                profile.characterActivityTime = N["characterActivityTime"].AsInt;

                {
                    // The table info object is created up front. A missing lastPlayTableInfo
                    // therefore yields slotId 0 and empty strings rather than null.
                    JSONNode jsonTableInfo = N["lastPlayTableInfo"];
                    profile.lastPlayTableInfo.slotId = jsonTableInfo["slotId"].AsInt;
                    profile.lastPlayTableInfo.tableId = jsonTableInfo["tableId"].Value;
                    profile.lastPlayTableInfo.tableType = jsonTableInfo["tableType"].Value;
                }

                {
                    // Unlike UserInfo, any experience level above 0 overrides vip here, with no
                    // isVipExperience check, and the original tier is not kept.
                    int tempVip = N["characterVipExperienceLevel"].AsInt;
                    if (tempVip > 0)
                    {
                        profile.vip = tempVip;
                        profile.vipExperienceLevel = tempVip;
                    }
                }

                profile.characterItem = null;
                profile.recentGift = null;
                if (N["characterItem"].Count > 0)
                {// VIP Experience, Buff bonus
                    JSONNode jsonItem = N["characterItem"];
                    int itemCount = jsonItem.Count;
                    profile.characterItem = new Define.InfoRule.CharacterItem[itemCount];

                    for (int i = 0; i < itemCount; i++)
                    {
                        profile.characterItem[i] = new Define.InfoRule.CharacterItem();
                        profile.characterItem[i].id = jsonItem[i]["id"].AsInt;
                        profile.characterItem[i].type = jsonItem[i]["type"].AsInt;
                        profile.characterItem[i].expire = Util.toLong(jsonItem[i]["expire"].Value);
                    }
                }
                if (N["recentGiftList"].Count > 0)
                {// Recent gift
                    JSONNode recent = N["recentGiftList"];
                    int recentCount = recent.Count;
                    profile.recentGift = new Define.InfoRule.RecentGift[recentCount];

                    for (int i = 0; i < recentCount; i++)
                    {// 최근 선물
                        profile.recentGift[i] = new Define.InfoRule.RecentGift();
                        profile.recentGift[i].itemId = recent[i]["itemId"].AsInt;
						profile.recentGift[i].characterId = recent[i]["characterInfo"]["characterID"].Value;
						profile.recentGift[i].characterName = recent[i]["characterInfo"]["characterName"].Value;
						profile.recentGift[i].characterThumb = recent[i]["characterInfo"]["characterThumb"].Value;
                    }
                }
                // Inventory is cleared and refilled from itemId/itemCnt pairs only when the list
                // is non-empty. Otherwise it keeps whatever the new profile was constructed with.
                if (N["characterInventory"].Count > 0)
                {
                    profile.inventory.Clear();
                    JSONArray inventoryArrayNode = N["characterInventory"].AsArray;
                    for (int i = 0; i < inventoryArrayNode.Count; i++)
                        profile.inventory.Add(inventoryArrayNode[i]["itemId"].AsInt, inventoryArrayNode[i]["itemCnt"].AsInt);
                }
            }
            return profile;
        }
    }
}
