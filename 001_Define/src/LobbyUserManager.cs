/*
 * Holds one lazily created list of at most 39 lobby users parsed from a JSON array, read whole, in
 * pages of 10 or by position.
 */
using UnityEngine;
using System.Collections.Generic;
using Define.InfoRule;
using SimpleJSON;

public class LobbyUserManager
{
    const int TOP_USER_MAX_COUNT = 39;

    public LobbyUserManager() { }

    static LobbyUserManager _inst = null;
    public static LobbyUserManager Inst
    {
        get
        {
            if (_inst == null)
                _inst = new LobbyUserManager();
            return _inst;
        }
    }

    List<SimpleUserInfo> userList = new List<SimpleUserInfo>();

    public void Load(JSONNode N)
    {
        // Elements past the 39th are ignored, and idx records each user's position.
        int count = Mathf.Min(TOP_USER_MAX_COUNT, N.Count);
        userList.Clear();

        for (int i = 0; i < count; i++)
        {
            JSONNode node = N[i];

            SimpleUserInfo data = new SimpleUserInfo();
            data.idx = i;
            data.characterId = node["characterID"].Value;
            data.inviteCode = node["inviteCode"].Value;
            data.name = node["characterName"].Value;
            data.photo = node["characterThumb"].Value;
            data.level = node["characterLevel"].AsInt;
            data.vip = node["characterVipTier"].AsInt;
            data.viewEffectId = node["viewEffect"]["effect"].AsInt;
            data.vipExperienceLevel = node["characterVipExperienceLevel"].AsInt;

            userList.Add(data);
        }
    }

    public SimpleUserInfo[] GetListAll()
    {
        return userList.ToArray();
    }

    /// <summary>
    /// Page 1 covers indices 0..9, and page 4 covers 30..39, of which only 30..38 can exist. Pages
    /// past the end give an empty array.
    /// </summary>
    public SimpleUserInfo[] GetList(int page)//1페이지를 1로
    {
        List<SimpleUserInfo> result = new List<SimpleUserInfo>();

        int totalCount = userList.Count;
        int startIdx = (page - 1) * 10;
        int endIdx = 10 + startIdx;
        for (int i = startIdx; i < endIdx; i++)
        {
            if (i < totalCount)
            {
                result.Add(userList[i]);
            }
        }

        return result.ToArray();
    }

    public SimpleUserInfo Get(int idx)
    {
        int count = userList.Count;
        // Negative or past-the-end positions return null.
        if (idx < 0 || idx >= count)
        {
            return null;
        }

        return userList[idx];
    }
}
