/*
 * Holds inspector-set test accounts; when UseFakeAccount is on, callers read the credentials of
 * the AccountData entry chosen by AccountIndex.
 */
using UnityEngine;

public class FakeAccount : MonoBehaviour 
{
    public bool AlwaysResetAccount = false;
    public bool UseFakeAccount = false;
    /// <summary>
    /// 보통 18000번대만 사용
    /// 19000번대는 애플심(in-app) 갯수로 사용중
    /// </summary>
    public FakeAccountData[] AccountData;
    
    /// <summary>
    /// The getters use this directly as an array index, so it must point at a valid entry before
    /// any of them is called; the default of -1 throws.
    /// </summary>
    public int AccountIndex = -1;
    
	public bool IsFake()
	{
		return UseFakeAccount;
	} 

	public string GetGuestKey()
	{
        return AccountData[AccountIndex].GuestKey;
	}
	
	public string GetAccessToken()
	{
        return AccountData[AccountIndex].AccessToken;
	}
	
	public string GetCharacterId()
	{
        return AccountData[AccountIndex].CharacterId;
	}
	
	public string GetInviteCode()
	{
        return AccountData[AccountIndex].InviteCode;
    }

    [System.Serializable]
    public class FakeAccountData
    {
        public string GuestKey;
        public string AccessToken;
        public string CharacterId;
        public string InviteCode;
    }
}
