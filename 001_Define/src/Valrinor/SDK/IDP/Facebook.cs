using System;
using Facebook.Unity;
using Valrinor.SDK.Editor;

namespace Valrinor.SDK.IDP
{
	// Facebook 연동: IntegratedIDProvider 가 이름("facebook")으로 찾아 호출한다.
	public class Facebook
	{
		public string accessToken { get { return FB.IsLoggedIn ? AccessToken.CurrentAccessToken.TokenString : null; } }

		public string userId { get { return FB.IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : null; } }

		public bool isAuthorized { get { return FB.IsLoggedIn; } }

		public void Initialize(Action<bool> callback)
		{
			if (FB.IsInitialized)
				callback(true);
			else
				FB.Init(() => callback(FB.IsInitialized));
		}

		public void Login(Action<bool> callback)
		{
			Initialize(initialized => {
				if (!initialized) { callback(false); return; }
				FB.LogInWithReadPermissions(NZSharedData.instance.facebook.permissions, result =>
					callback(string.IsNullOrEmpty(result.Error) && !result.Cancelled && FB.IsLoggedIn));
			});
		}

		public void Logout(Action<bool> callback)
		{
			FB.LogOut();
			callback(true);
		}

		public void Unregister(Action<bool> callback)
		{
			Logout(callback);
		}

		public void Refresh(Action<bool> callback)
		{
			callback(FB.IsLoggedIn);
		}
	}
}
