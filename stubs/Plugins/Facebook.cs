// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service: it answers as a signed-in local test user with
// no friends. FB.Init calls back at once (signed in again when a sign-in was kept on the device); a log-in succeeds with that user's token; the Graph API answers /me and an empty
// /me/friends; a share dialog answers cancelled. Results come back at once, through the caller's delegate.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
	}

	class Result : IGraphResult, IShareResult, ILoginResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
	}

	public static class FB
	{
		// The local test user the stand-in signs in as.
		const string TestUserId = "100000000000001";
		const string TestUserName = "Local Test User";
		const string SavedUser = "FacebookStandIn.user";

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			// the sign-in stays on the device between starts, as the SDK keeps it
			if (UnityEngine.PlayerPrefs.HasKey(SavedUser)) AccessToken.CurrentAccessToken = new AccessToken("local-test-token-" + TestUserId, TestUserId);
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			AccessToken.CurrentAccessToken = new AccessToken("local-test-token-" + TestUserId, TestUserId);
			UnityEngine.PlayerPrefs.SetString(SavedUser, TestUserId);
			string raw = "{\"user_id\":\"" + TestUserId + "\",\"access_token\":\"" + AccessToken.CurrentAccessToken.TokenString + "\"}";
			if (callback != null) callback(new Result { RawResult = raw, AccessToken = AccessToken.CurrentAccessToken });
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; UnityEngine.PlayerPrefs.DeleteKey(SavedUser); }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Result result = new Result();
			string path = (query ?? "").Split('?')[0].TrimEnd('/');
			if (!IsLoggedIn)
				result.Error = "not logged in";
			else if (path == "/me/friends" || path == "me/friends")
				result.RawResult = "{\"data\":[]}";
			else if (path == "/me" || path == "me")
				result.RawResult = "{\"id\":\"" + TestUserId + "\",\"name\":\"" + TestUserName + "\"}";
			else
				result.Error = "unsupported query: " + query;
			if (callback != null) callback(result);
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			if (callback != null) callback(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
		}
	}
}
